/*
 * Police unit built on Detector that patrols, chases and arrests robbers, steering through a
 * Navigator on the same object (most methods assume one is present). React escalates from becoming
 * aware to showing a robber's defence item and starting an arrest effect. OnTriggerEnter then
 * calls CaughtRobber, which either pauses the cop for arrestStopDuration after catching an
 * accomplice or fails the level. Items switch movement and vision off and on through ApplyDisable
 * and RemoveDisable. CNR_Update counts down the arrest pause and afterwards restarts movement and
 * vision. Spin turns the cop in place for a given number of full turns.
 */
using UnityEngine;

public class Cop : Detector {

	public float arrestStopDuration = 3f;

	/// <summary>
	/// Set to arrestStopDuration after an arrest. It counts down with the pause-aware delta, and
	/// any positive value means the cop is holding still.
	/// </summary>
	private float reactivateTimer;

	private int spinCount;
	private float spinSpeed;
	/// <summary>
	/// Yaw restored at the end of each completed turn, so rounding never builds up over several
	/// turns.
	/// </summary>
	private float spinInitRot;

	private float anglesRotated;

	public bool IsChasingRobber { get; private set; }

	public bool isAlarm;

	protected Bank_Building myBank;
	
	public void SetBank(Bank_Building bankIn) {
		myBank = bankIn;
	}

	void Awake() {
		IsChasingRobber = false;
	}

	protected override void CNR_Init() {
		base.CNR_Init();
		// A cop that starts already aware switches on its alarm particles immediately.
		if (bAware) {
			Alarm();
		}
	}

	/// <summary>
	/// Use when undisabling a Cop.
	/// </summary>
	public void Activate() {
		// Re-initialises the cop and spawns a siren, then resets navigation and chases the nearest
		// reachable robber of interest, if one exists.
		EmergencyInit();

		Navigator nav = gameObject.GetComponent<Navigator>();
		nav.EmergencyInit();

		Robber robberToChase = FindRobberToChase();
		if (robberToChase) {
			IsChasingRobber = true;
			nav.SetChase(robberToChase);
		}
		else {
			IsChasingRobber = false;
		}


		if (sirenAvailable) {
			StartSiren();
		}
	}

	public override void PerformSpecial(string specialIn) {
		// Accepts either capitalisation of the special name.
		if (specialIn == "Crane" || specialIn == "crane") {
			CancelRouteAfterCrane();
		}
	}

	private void CancelRouteAfterCrane() {
		if (gameObject.GetComponent<Navigator>()) {
			Navigator nav = gameObject.GetComponent<Navigator>();
			// Ends the route after the node named Crane_Node, and only when such a node exists in
			// the scene.
			if (GameObject.Find("Crane_Node")) {
				nav.KillRouteAfterNode(GameObject.Find("Crane_Node"));
			}
		}
	}

	private void StartSiren() {
		// Play siren spin animation
		if (sirenObj) {
			// Expects the siren object to carry an animation with a clip named SirenSpin.
			sirenObj.animation.Play("SirenSpin");
		}
	}

	public override void Cancel() {
		Navigator nav = gameObject.GetComponent<Navigator>();
		// Turning off looping first ensures the cleared route is not restarted. With no node list,
		// only the flag changes.
		nav.bShouldLoop = false;
		if (nav.GetNavNodeList() != null) {
			nav.GetNavNodeList().Clear();
			nav.Stop();
		}
	}

	public void Spin(int count, float speed) {
		spinCount = count;
		spinSpeed = speed;
		spinInitRot = transform.eulerAngles.y;
		anglesRotated = 0;
	}

	protected override void CNR_Update() {
		base.CNR_Update();

		UpdateSpin();

		// The countdown only runs while the cop is not disabled, so a disable freezes an arrest
		// pause where it is.
		if (reactivateTimer > 0f && !IsDisabled) {
			reactivateTimer -= CNR_GameManager.PausedDeltaTime;
			if (reactivateTimer <= 0f) {
				IsArrestingRobber = false;
				StartMovement();
				AddVision();
			}
			WakeUpRigidBody();
		}
	}

	private void UpdateSpin() {
		if (spinCount > 0) {
			Vector3 rot = transform.eulerAngles;
			rot.y += CNR_GameManager.PausedDeltaTime * spinSpeed;
			anglesRotated += CNR_GameManager.PausedDeltaTime * spinSpeed;
			// Example: at spinSpeed 180 the counter passes 360 after about 2 seconds. One turn is
			// then counted, and the yaw snaps back to its starting value.
			if (anglesRotated > 360) {
				--spinCount;
				rot.y = spinInitRot;
				anglesRotated = 0;
			}
			transform.eulerAngles = rot;
		}
	}

	public override void React() {
		if (gameObject.GetComponent<Navigator>()) {
			// The first React only makes the cop aware. Later calls act on the interrogated
			// robbers, and only when an InventoryManager exists.
			if (bAware == false) {
				bAware = true;
			} else if (InventoryManager.Get()) {
				for (int k = 0; k < interrogatedRobbers.Count; ++k) {
					Robber robber = interrogatedRobbers[k];
					// Each robber that can be caught shows its defence item, starts the arrest
					// effect, and calls the base React, which is empty in Detector.
					if (robber.CanGetCaught(this)) {
						robber.ShowItemType(BaseItem.ITEM_TYPE.DEFENSE, robber.gameObject);
						// Trigger some proper visual effect when arresting
						GameManager.Instance.m_effectMng.StartAlphaEffectDistanceBased("CopEffect", this.gameObject, robber.gameObject, 0, true);
						base.React ();
					}
				}
			}
		}
	}

	public void CaughtRobber(GameObject robber) {
		Navigator nav = gameObject.GetComponent<Navigator>();
		if (nav) {
			Robber robberScript = robber.GetComponent<Robber>();
			if (robberScript == null) {
				return;
			}

			// The robber decides whether the catch succeeds. On success its defence item is
			// hidden, the effect stops, and it leaves the interrogation list.
			if (robberScript.TryCatching(this)) {
				robberScript.HideItemType(BaseItem.ITEM_TYPE.DEFENSE, gameObject);
				GameManager.Instance.m_effectMng.StopEffect(true);
				interrogatedRobbers.Remove(robberScript);
				// a non-accomplice! Arrest and game over
				if (robberScript.IsAccomplice) {
					reactivateTimer = arrestStopDuration;
					IsArrestingRobber = true;
				}
				else {
					GetGameManager().FailLevel(true);
				}
				// After any successful catch the cop stops and drops its vision. This also resets
				// every other robber it was interrogating.
				nav.Stop();
				RemoveVision();
			}
		}
	}

	void OnTriggerEnter(Collider collision) {
		// Sphere colliders on a robber are ignored, so only its other colliders count as contact.
		if (collision.gameObject.tag == "ROBBER" && !(collision is SphereCollider)) {
			CaughtRobber(collision.gameObject);
		}
	}

	public void StartNewPatrol() {
		Navigator nav = gameObject.GetComponent<Navigator>();
		nav.bShouldLoop = true;
		if (nav.GetNavNodeList() != null) {
			nav.StartNewPatrol(5);
		}
	}

	public void AddVision() {
		bAware = true;
		// Red on the vision object marks the cop as aware. RemoveVision sets it back to white.
		m_visionObject.renderer.material.color = Color.red;

		if (detectionParticle != null) {
			ParticleSystem ps = detectionParticle.GetComponent<ParticleSystem>();
			if (ps) {
				ps.Play();
			}
		}
	} 

	public void RemoveVision() {
		bAware = false;
		m_visionObject.renderer.material.color = Color.white;
		if (detectionParticle != null) {
			ParticleSystem ps = detectionParticle.GetComponent<ParticleSystem>();
			if (ps) {
				ps.Stop();
				ps.Clear();
			}
		}

		int count = interrogatedRobbers.Count;
		// Walks backwards because RemoveInterrogatedRobber can remove entries while the loop runs.
		// The Clear below drops any robbers that call kept in the list.
		for (int k = count - 1; k >= 0; --k) {
			Robber robberScript = interrogatedRobbers[k];
			if (robberScript) {
				// Reset robber
				RemoveInterrogatedRobber(robberScript);
				robberScript.SetDetected(false);
				robberScript = null;
			}
		}
		interrogatedRobbers.Clear();
	}

	public void StartMovement() {
		Navigator nav = gameObject.GetComponent<Navigator>();
		nav.bShouldLoop = true;
		if (nav.GetNavNodeList() != null) {
			nav.Run();
		}
	}

	public void StopMovement() {
		Navigator nav = gameObject.GetComponent<Navigator>();
		nav.bShouldLoop = false;
		if (nav.GetNavNodeList() != null) {
			nav.Stop();
		}
	}

	/// <summary>
	/// Any value other than NONE disables the matching ability. IsDisabled also pauses
	/// interrogation endings and the arrest countdown.
	/// </summary>
	public void ApplyDisable(BaseItem.DISABLE_TYPE movement, BaseItem.DISABLE_TYPE visibility, BaseItem.TrapEffects copEffect) {
		GameManager.Instance.m_effectMng.StopEffect(false);
		IsArrestingRobber = false;
		IsDisabled = true;
		switch (movement) {
		case BaseItem.DISABLE_TYPE.NONE:
			break;
		default:
			StopMovement();
			break;
		}
		switch (visibility) {
		case BaseItem.DISABLE_TYPE.NONE:
			break;
		default:
			RemoveVision();
			break;
		}
		// Play animation, SFX, and/or Particle FX
		if (copEffect != null) {
			if (copEffect.AnimClip != null) {
				animation.clip = copEffect.AnimClip;
				animation.Play();
			}
			if (copEffect.SFXClip != null) {
				// The sound prefab is spawned as a child of the cop, and its SetAudioClip
				// component is started with a label built from the cop's name and type.
				GameObject sfxClone = (GameObject) Instantiate(copEffect.SFXClip.gameObject, this.gameObject.transform.position, Quaternion.identity);
				sfxClone.transform.parent = this.gameObject.transform;
				sfxClone.GetComponent<SetAudioClip>().StartAction(this.name + "-" + this.GetType().ToString());
			}
			if (copEffect.Particles != null) {
				GameObject objClone = (GameObject) Instantiate(copEffect.Particles, this.gameObject.transform.position, Quaternion.identity);
				objClone.transform.parent = this.gameObject.transform;
			}
		}
	}

	/// <summary>
	/// NONE and PERMANENT leave the ability off. IsDisabled is still cleared either way.
	/// </summary>
	public void RemoveDisable(BaseItem.DISABLE_TYPE movement, BaseItem.DISABLE_TYPE visibility) {
		IsDisabled = false;
		switch (movement) {
		case BaseItem.DISABLE_TYPE.NONE:
		case BaseItem.DISABLE_TYPE.PERMANENT:
			break;
		default:
			StartMovement();
			break;
		}
		switch (visibility) {
		case BaseItem.DISABLE_TYPE.NONE:
		case BaseItem.DISABLE_TYPE.PERMANENT:
			break;
		default:
			// Restoring vision goes through Alarm, which sets awareness and the ring particles
			// again.
			Alarm();
			break;
		}
	}

	private bool bRigidBodyWakeToggle;
	/// <summary>
	/// Alternately raises and lowers the cop by 0.01 on each call. The transform keeps changing
	/// every frame, while the net offset returns to zero every second call.
	/// </summary>
	private void WakeUpRigidBody() {
		Vector3 pos = gameObject.transform.position;
		pos.y += bRigidBodyWakeToggle ? 0.01f : -0.01f;
		gameObject.transform.position = pos;
		bRigidBodyWakeToggle = !bRigidBodyWakeToggle;
	}
}
