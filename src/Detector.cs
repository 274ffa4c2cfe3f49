/*
 * Base for vision-based units. Each update checks every game-manager entity against a flat
 * circular range around m_visionObject. An aware unit reacts to robbers inside the circle and adds
 * them to interrogatedRobbers. It then either calls React at once (the robber carries a payload)
 * or stops for a timed interrogation. Robbers that leave the circle are removed from the list.
 * Once an interrogation ends, the unit moves again and calls React. While checkForRobbers is set,
 * it plans the shortest path to the nearest reachable robber and chases it. Ring particles and the
 * siren show the alert state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Detector : CNR_Object {
	
	public GameObject m_visionObject;
	public bool bAware;
	public bool IsDisabled { get; protected set; }

	/// <summary>
	/// Radius of the flat vision circle, taken from the x half-width of the vision object's
	/// collider.
	/// </summary>
	protected float m_visionDistance = 1f;
	protected Vector3 m_visionOrigin;

	protected List<Robber> interrogatedRobbers = new List<Robber>();

	public bool IsArrestingRobber { get; protected set; }

	public bool sirenAvailable;
	public GameObject sirenObj;
	/// <summary>
	/// Filled by LoadSirenPrefab. EmergencyInit loads it itself if it is still null.
	/// </summary>
	private UnityEngine.Object sirenPrefab;
	protected float endInterrogationTime;
	protected bool isInterrogating;
	protected float timeToInterrogate;
	
	protected bool checkForRobbers;

	public void LoadSirenPrefab() {
		// Load siren prefab, 1 for whole game
		sirenPrefab = Resources.Load("Prefabs/SirenObject", typeof(GameObject));
	}

	/// <summary>
	/// Each call instantiates a new siren as a child, at the unit's current position and rotation.
	/// </summary>
	protected void EmergencyInit() {
		CNR_Init();
		sirenAvailable = true;
		if (sirenPrefab == null) {
			Debug.LogWarning("Siren Prefab being loaded during game! should be pre-cached");
			LoadSirenPrefab();
		}
		sirenObj = Instantiate(sirenPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
		sirenObj.transform.parent = gameObject.transform;
	}
	
	protected override void CNR_Init() {
		// Without a vision object, the whole base initialisation is skipped.
		if (m_visionObject) {
			m_visionOrigin = m_visionObject.transform.position;
			m_visionDistance = m_visionObject.transform.collider.bounds.extents.x;
			base.CNR_Init();
		}
	}

	public GameObject detectionParticle;
	public void Alarm() {
		bAware = true;
		if (detectionParticle != null) {
			ParticleSystem ps = detectionParticle.GetComponent<ParticleSystem>();
			if (ps) {
				ps.Play();
			}
		}
		Cop cop = gameObject.GetComponent<Cop>();
		// The ring turns red only for cops with isAlarm set. Every other unit gets white.
		if (cop && cop.isAlarm) {
			SetRingParticles(true);
		}
		else {
			SetRingParticles(false);
		}
	}
	
	protected override void CNR_Update() {
		if (IsVerified()) {
			UpdateVision ();
		}
		// finish interrogation
		if (isInterrogating && !IsDisabled && Time.time > endInterrogationTime) {
			// A unit that is mid-arrest stays stopped after the interrogation ends.
			if (!IsArrestingRobber) {
				Navigator nav = gameObject.GetComponent<Navigator>();
				nav.Run();
			}
			isInterrogating = false;
			React();
		}		
		if (checkForRobbers) {
			Navigator nav = gameObject.GetComponent<Navigator>();
			Robber r = FindRobberToChase();
			if (r) {
				// Once a robber is found the search stops. Route costs are recomputed and the
				// shortest path to that robber's node is planned before the chase starts. With no
				// robber found, the search repeats every frame.
				checkForRobbers = false;
				nav.bShouldLoop = false;
				nav.ComputeNodeCosts(null);
				nav.ComputeShortestPathToNode(r.GetCurrentNode());
				nav.SetChase(r);
			}
		}
	}

	protected void UpdateVision() {
		m_visionOrigin = m_visionObject.transform.position;
		Detect();
	}

	protected virtual void Detect() {
		List<CNR_Object> objList = GetGameManager().GetEntityList();
		foreach (CNR_Object obj in objList) {
			Evaluate (obj);
		}
	}
	
	protected virtual void Evaluate(CNR_Object obj) {

		if (obj.gameObject.tag == "ROBBER") {
			// first turn into vector along ground plane
			Vector3 vec = new Vector3(obj.gameObject.transform.position.x, 0f, obj.gameObject.transform.position.z);
			vec -= new Vector3(m_visionOrigin.x, 0f, m_visionOrigin.z);
			if (vec.magnitude <= m_visionDistance) {
				if (bAware) {
					SetRingParticles(true);
					if (obj.IsOfInterest()) {
						obj.React();
						// Assumes every ROBBER-tagged entity is a Robber.
						Robber robber = (Robber)obj;
						if (!interrogatedRobbers.Contains(robber)) {
							interrogatedRobbers.Add(robber);
						}
						if (obj.GetHasPayload()) {
							React ();
						} else {
							// stop and interrogate
							Navigator nav = gameObject.GetComponent<Navigator>();
							nav.Stop();
							isInterrogating = true;
							endInterrogationTime = Time.time + this.timeToInterrogate;
							// if not currently patrolling, start patrol, and look to follow robber path
							if (nav.bShouldLoop == false && !IsDisabled) {
								// switch to patrol state
								((Cop)this).StartNewPatrol();
								checkForRobbers = true;
							}
						}
					}
				}
				else if (!IsDisabled) {
					// While unaware, a robber already being interrogated is released. Otherwise
					// the unit becomes aware and reacts to a robber only on a later frame.
					if (interrogatedRobbers.Contains((Robber)obj)) {
						RemoveInterrogatedRobber (obj);
					} else {
						bAware = true;
					}
				}
			}
			else {
				// Called for every robber outside the range. It does nothing for robbers that are
				// not in the list.
				RemoveInterrogatedRobber(obj);
			}
		}
	}

	/// <summary>
	/// Empty here. Cop overrides it to carry out arrests.
	/// </summary>
	public override void React() {

	}

	private void SetRingParticles(bool active) {
		Color color = active ? Color.red : Color.white;
		if (detectionParticle != null) {
			detectionParticle.particleSystem.renderer.material.color = color;
			detectionParticle.particleSystem.startColor = color;
		
			// Need to set object's "start color" accordingly
			// Cannot modify start color on the fly
			ParticleSystem.Particle[] particleList = new ParticleSystem.Particle[10];
			int numberOfParticles = detectionParticle.particleSystem.GetParticles(particleList);
			for (int i = 0; i < numberOfParticles && i < 10; ++i) {
				particleList[i].color = color;
			}
			detectionParticle.particleSystem.SetParticles(particleList, numberOfParticles);
		}

		if (sirenObj) {
			// The siren shows only while the ring is red.
			sirenObj.SetActive(active);
		}
	}

	protected void RemoveInterrogatedRobber(CNR_Object obj) {
		int count = interrogatedRobbers.Count;
		for (int k = 0; k < count; ++k) {
			Robber robberScript = interrogatedRobbers[k];
			// Only a robber that is currently showing its item is released. A matching robber that
			// is not showing stays in the list. After the first match the method returns, so
			// removing from the list inside the loop is harmless.
			if (robberScript == obj && robberScript.IsShowing()) {
				robberScript.HideItemType(BaseItem.ITEM_TYPE.DEFENSE, robberScript.gameObject);
			}
			if (robberScript == obj && robberScript.IsShowing()) {
				robberScript.SetDetected(false);
				robberScript.HideItemType(BaseItem.ITEM_TYPE.DEFENSE, gameObject);
				GameManager.Instance.m_effectMng.StopEffect(false);
				interrogatedRobbers.Remove(robberScript);
				robberScript = null;
				if (interrogatedRobbers.Count == 0) {
					SetRingParticles(false);
				}
				return;
			}
		}
	}
	
	/// <summary>
	/// True if at least one enabled, uncaught robber exists among the entities.
	/// </summary>
	protected bool ExistsRobberNotCaught() {
		bool exists = false;
		List<CNR_Object> robberList = GetGameManager().GetEntityList();
		foreach (CNR_Object obj in robberList) {
			Robber r = obj.GetComponent<Robber>();
			if (r && !r.IsCaught && r.bEnabled) {
				exists = true;
			}
		}
		return exists;
	}

	protected Robber FindRobberToChase() {
		Navigator selfNav = gameObject.GetComponent<Navigator>();
		List<CNR_Object> robberList = GetGameManager().GetEntityList();
		Robber closest = null;
		float closestDistance = float.MaxValue;
		foreach (CNR_Object robberObj in robberList) {
			Robber robber = robberObj.GetComponent<Robber>();
			if (robber && robber.IsOfInterest() && selfNav.CanReach(robber)) {
				Vector3 robberPos = robber.gameObject.transform.position;
				Vector3 selfPos = gameObject.transform.position;
				// Grid (Manhattan) distance on x and z. For example, dx 3 and dz 4 give 7. On an
				// exact tie, the robber carrying a payload wins.
				float distance = Mathf.Abs(robberPos.x - selfPos.x) + Mathf.Abs(robberPos.z - selfPos.z);
				if (distance < closestDistance || distance == closestDistance && robber.GetHasPayload()) {
					closestDistance = distance;
					closest = robber;
				}
			}
		}
		return closest;
	}
}
