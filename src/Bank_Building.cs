/*
 * Runs a bank target that robbers crack and loot. On init it picks as its pawn shop the nearest
 * object tagged "TARGET" that is not a CNR_Building, moves the glow cone there and finds the
 * shop's dollar icon mesh. When a non-accomplice robber reaches the bank, ReachBuilding picks a
 * particle effect by the leader's distance to the pawn shop and starts robbingTimer. While a disk
 * animator is set and the bank is uncracked, it also plays the robbing sound and triggers the
 * linked alarm buildings. CNR_Update scrolls the icon texture as the timer runs down, and
 * TakeOutTime shortens the remaining time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bank_Building : CNR_Building {
	public Material altMat;
	public Transform m_particle;
	public Transform m_minParticle;
	public Transform m_medParticle;
	public Transform m_maxParticle;
	public SetAudioClip robbingSound;
	public List<Security_Building> alarmBuildings = new List<Security_Building>();
	public GameObject glowCone;
	public AnimationClip glowUpAnim, glowDownAnim;
	public Material dollarIconMat;

	protected bool bHasLoot = true;	

	private float robbingTimer = 0;
	private bool bIsCracked = false;
	private Transform particleSystem = null;
	private GameObject pawnShop = null;
	private GameObject ambientGlow = null;
	private MeshRenderer dollarIconMesh = null;

	protected override void 				CNR_Init											()
	{
		base.CNR_Init();
		interestValue = 1;
		GameObject[] targets = GameObject.FindGameObjectsWithTag("TARGET");
		// min is only read after pawnShop has been set, so the first candidate always wins and its
		// initial value never matters.
		float min = 0;
		foreach (GameObject target in targets) {
			if (target.GetComponent<CNR_Building>()) continue;
			// Squared distance is enough to pick the nearest target and avoids a square root.
			float dist = (target.transform.position - transform.position).sqrMagnitude;
			if (pawnShop == null || dist < min) {
				pawnShop = target;
				min = dist;
			}
		}
		if (pawnShop) {
			if (glowCone != null) {
				glowCone.transform.position = pawnShop.transform.position;
				CreateAmbientGlow();
			}
			MeshRenderer[] renderers = pawnShop.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer mesh in renderers) {
				if (mesh.name.Contains("Dollar_Icon")) {
					if (dollarIconMat) { mesh.material = dollarIconMat; }
					dollarIconMesh = mesh;
					dollarIconMesh.material.mainTextureOffset = new Vector2(0, 0);
					break;
				}
			}
		}
		// The icon stays hidden until StartExecution enables it.
		if (dollarIconMesh) dollarIconMesh.enabled = false;
	}

	protected override void					CNR_Update											()
	{
		if (robbingTimer > 0) {
			// GetWaitTime(null) returns the base wait duration. For example, waitDuration 4 and
			// robbingTimer 1 give timerProgress 0.25 and an offset of 0.375, so the offset runs
			// from 0 at the start to 0.5 at the end.
			float timerProgress = Mathf.Clamp(robbingTimer/GetWaitTime(null),0,1);
			float progress = (1-timerProgress)*0.5f;
			if (dollarIconMesh) dollarIconMesh.material.mainTextureOffset = new Vector2(0, progress);
			robbingTimer -= CNR_GameManager.PausedDeltaTime;
			// The robbing sound stops on the frame the timer crosses zero.
			if (robbingTimer <= 0 && robbingSound) GameManager.StopSound(robbingSound.name);
		}
		base.CNR_Update();
	}

	private void				TriggerAlarm									(CNR_Object infiltratorIn)
	{	
		// The game manager is told the bank is cracked only the first time.
		if (!bIsCracked) {
			GetGameManager().SetBankCracked(true);
			bIsCracked = true;
		}

		foreach (Security_Building alarmBldg in alarmBuildings) {
			// Destroyed alarm buildings are skipped by this check.
			if (alarmBldg) {
				alarmBldg.TriggerAlarm(infiltratorIn.GetComponent<Robber>());
			}
		}
	}

	public void Disarm(Security_Building alarmBldg) {
		alarmBuildings.Remove(alarmBldg);
	}

	public override void			EnterBuilding									(CNR_Object actorIn)
	{
		Robber actor = actorIn.gameObject.GetComponent<Robber>();
		// Accomplices and non-robbers are ignored, as they are in ReachBuilding.
		if (!actor || actor.IsAccomplice) return;
		// Loot can be taken once; nothing in this class sets bHasLoot back to true.
		if(bHasLoot)
		{
			actorIn.ModifyInterest(interestValue);
			actorIn.Interact(this);
			waitTimer = 0;

			bHasLoot = false;
			if (robbingSound) GameManager.StopSound(robbingSound.name);
			PlayMySound();
			
			// With waitDuration at zero, later GetWaitTime calls for this bank return 0.
			waitDuration = 0;

			actorIn.gameObject.GetComponent<Robber>().HideItemType(BaseItem.ITEM_TYPE.TOOL, gameObject);
			if(glowCone) glowCone.animation.Play(glowDownAnim.name);
		}
	}

	public void AddAlarm(Security_Building alarm) {
		// Duplicates are rejected here; CleanAlarms removes any that reach the public list another
		// way.
		if(!alarmBuildings.Contains(alarm)) alarmBuildings.Add(alarm);
	}
	
	public void RemoveAlarm(Security_Building alarm) {
		alarmBuildings.Remove(alarm);
	}

	public void CleanAlarms() {
		// Collects the indices of null, inactive or duplicated entries, keeping the last copy of
		// each duplicate; indices come out ascending, so removing from the back keeps the earlier
		// ones valid. For example, [A, B, A] records index 0 and leaves [B, A].
		List<int> removeAlarms = new List<int>();
		for (int i = 0; i < alarmBuildings.Count; ++i) {
			if (alarmBuildings[i] == null || !alarmBuildings[i].gameObject.activeSelf) {
				removeAlarms.Add(i);
			} else {
				for (int j = i + 1; j < alarmBuildings.Count; ++j) {
					if (alarmBuildings[j] == alarmBuildings[i]) {
						removeAlarms.Add(i);
						break;
					}
				}
			}
		}
		for (int k = removeAlarms.Count-1; k >= 0; --k) {
			alarmBuildings.RemoveAt(removeAlarms[k]);
		}
	}

	public override void			ReachBuilding									(CNR_Object intruderIn, NavNode node)
	{
		Robber actor = intruderIn.GetComponent<Robber>();
		if (!actor || actor.IsAccomplice) return;
		
		if(!actor.IsAccomplice)
		{
			// The effect is chosen by the leader's distance to the pawn shop, not the arriving
			// robber's: up to 4 units gives min, over 4 gives medium, over 8 gives max. For
			// example, a distance of 6 picks m_medParticle; without a pawn shop, m_particle is
			// used.
			particleSystem = m_minParticle;
			if (pawnShop != null) {
				float dist = Vector3.Distance(pawnShop.transform.position, Robber.m_leader.transform.position);
				if (dist > 4.0f) particleSystem = m_medParticle;
				if (dist > 8.0f) particleSystem = m_maxParticle;
				if (particleSystem) particleSystem.position = pawnShop.transform.position;
			} else {
				particleSystem = m_particle;
			}
			if (particleSystem) {
				particleSystem.gameObject.SetActive(true);
			}
			if (glowCone != null && ! bIsCracked) {
				glowCone.animation.Play(glowUpAnim.name);
				if (ambientGlow) ambientGlow.animation.Play(glowDownAnim.name);
			}
			// The timer is set outside the cracked check, so it restarts on every qualifying
			// arrival.
			robbingTimer = GetWaitTime(actor);
		}

		// This block runs once per bank, because TriggerAlarm sets bIsCracked.
		if(diskAnimator && !bIsCracked)
		{
			AnimateSprite animSprite = diskAnimator.GetComponent<AnimateSprite>();
			if(animSprite)
			{
				animSprite.SetAnimationTimeModifier(GetWaitTime(intruderIn as Navigator));
				animSprite.PlayAnimtion();
			}

			Robber robber = intruderIn.GetComponent<Robber>();
			if (robber && robber.GetInfo().HasItem("SafeTool")) {
				robber.ShowItemType(BaseItem.ITEM_TYPE.TOOL, gameObject);
			}

			if (robbingSound) GameManager.PlaySound(robbingSound.name);
			TriggerAlarm(intruderIn);
		}
	}
	
	public override float			GetWaitTime										(Navigator actor)
	{
		// A null actor or a non-accomplice robber gets the full duration; any other navigator,
		// including an accomplice, waits 0.
		if (!actor) return base.GetWaitTime(actor);
		Robber robber = actor.GetComponent<Robber>();
		if (robber && !robber.IsAccomplice) return base.GetWaitTime(actor);
		return 0;
	}
	
	public void				TakeOutTime										(float time)
	{
		// Both timers shrink together, and the sprite timer and particle time move forward by the
		// same amount; the sprite is also tinted yellow.
		waitDuration -= time;
		robbingTimer -= time;
		AnimateSprite animSprite = diskAnimator ? diskAnimator.GetComponent<AnimateSprite>() : null;
		if (animSprite) {
			animSprite.renderer.material.color = Color.yellow;
			animSprite.AddTimer(time);
		}
		if (particleSystem) {
			UnityEngine.ParticleSystem particles = particleSystem.GetComponentInChildren<UnityEngine.ParticleSystem>();
			if (particles) particles.time += time;
		}
	}
	
	public override void			StartExecution									()
	{
		base.StartExecution();
		if (dollarIconMesh) dollarIconMesh.enabled = true;
	}

	private void CreateAmbientGlow()
	{
		if(glowCone != null)
		{
			// The copy's rise animation is jumped to its end, so the ambient glow starts fully
			// raised.
			ambientGlow = (GameObject)Object.Instantiate(glowCone);
			if(ambientGlow != null)
			{
				ambientGlow.transform.position = glowCone.transform.position;
				ambientGlow.animation.Play(glowUpAnim.name);
				ambientGlow.animation[glowUpAnim.name].normalizedTime = 1.0f;
			}
		}
	}
}
