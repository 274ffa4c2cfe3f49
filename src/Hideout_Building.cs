/*
 * Hideout that ends the level when a payload-carrying robber enters, and plays reward effects when
 * one reaches it. Initialisation finds HIDEOUT_BLDG, moves the glow cone onto it, and hides its
 * House_Icon mesh until StartExecution. ReachBuilding shows particles, the money stack and the
 * glow only for non-accomplices carrying a payload. Any payload-carrying robber triggers
 * reachedAction.
 */
using UnityEngine;

public class Hideout_Building : CNR_Building {
	public Action reachedAction;

	public Transform m_moneyStack;
	public Transform m_particleSystem;
	public GameObject m_glowCone;
	public AnimationClip m_glowUpAnim;
	private GameObject hideout;
	private MeshRenderer houseIconMesh;

	protected override void CNR_Init() {
		hideout = GameObject.Find("HIDEOUT_BLDG");
		if (hideout) {
			if (m_glowCone) {
				m_glowCone.transform.position = hideout.transform.position;
				m_glowCone.SetActive(true);
			}
			
			// Find renderer for house icon to show during/after level is finished
			MeshRenderer[] meshRenderers = hideout.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer mr in meshRenderers) {
				if (mr.name.Contains("House_Icon")) {
					houseIconMesh = mr;
					break;
				}
			} // foreach mr
		}
		if (houseIconMesh) {
			houseIconMesh.enabled = false;
		}
		
		// Runs after the lookup, so the icon is already hidden when base initialisation runs.
		base.CNR_Init();
	}
	
	public override void EnterBuilding(CNR_Object actorIn) {
		// Interest is cleared on any entry, even one that does not complete the level.
		interestValue = 0;
		// m_bIsEntered ensures CompleteLevel runs only once.
		if (!m_bIsEntered && actorIn.gameObject.tag == "ROBBER" && actorIn.GetHasPayload()) {
			GetGameManager().CompleteLevel();
			m_bIsEntered = true;
		}
	}
	
	public override void ReachBuilding(CNR_Object intruderIn, NavNode node) {
		Robber intruder = intruderIn.GetComponent<Robber>();
		if (intruder != null && intruder.GetHasPayload() && !intruder.IsAccomplice)
		{		
			// Effect
			m_particleSystem.gameObject.SetActive (true);
			if (hideout) {
				m_particleSystem.transform.position = hideout.transform.position;
			}
			// Flattened and normalised direction. Example: an offset of (6, 2, 8) becomes (0.6, 0,
			// 0.8), which moves the stack by (1.8, 0, 2.4). The += means each qualifying reach
			// moves it another 3 units.
			Vector3 dir = Robber.m_leader.m_lastNodePosition - transform.position;
			dir.y = 0f;
			dir.Normalize();
			m_moneyStack.position += dir * 3f;
			m_moneyStack.gameObject.SetActive(true);
			m_moneyStack.BroadcastMessage("StartSpawning");
			if (m_glowCone) {
				m_glowCone.animation.Play(m_glowUpAnim.name);
			}
		}
		
		if (intruderIn.gameObject.tag == "ROBBER" && intruderIn.GetHasPayload()) {
			if (reachedAction) {
				reachedAction.StartAction(this.name + "-" + this.GetType().ToString());
			}
		}
	}

	public override void StartExecution() {
		base.StartExecution();
		
		if (houseIconMesh) {
			houseIconMesh.enabled = true;
		}
	}
}
