/*
 * Base class for buildings that actors enter or reach, with virtual hooks for subclasses. Init
 * hides the disk animator and GUI icon. OnAdd and OnRemove swap the GUI icon with the parent
 * NavNode's icon renderer, and StartExecution shows the disk animator and restores the node icon.
 * GetWaitTime returns waitDuration for any actor.
 */
using UnityEngine;

public class CNR_Building : CNR_Object 
{
	public SetAudioClip enteredSound;
	public GameObject diskAnimator;
	public float waitDuration;
	protected bool m_bIsEntered = false;
	protected float waitTimer;
	public GameObject guiIcon;
	protected int interestValue = 1;


	protected void					PlayMySound										()
	{
		// The sound key joins the object name and type, as in "Vault-Bank_Building".
		if (enteredSound) enteredSound.StartAction(name+"-"+GetType());
	}
	
	public virtual void				EnterBuilding									(CNR_Object intruderIn)
	{
		// Interest is added and the sound played only on the first entry.
		if(!m_bIsEntered)
		{
			intruderIn.ModifyInterest(interestValue);
			PlayMySound();
			m_bIsEntered = true;
		}
	}
	
	public virtual void				ReachBuilding									(CNR_Object intruderIn, NavNode node)
	{
		return;
	}

	protected override void 				CNR_Init											()
	{
		base.CNR_Init();
		waitTimer = waitDuration;
		if (diskAnimator) diskAnimator.SetActive(false);
		if (guiIcon) {
			guiIcon.SetActive(false);
			guiIcon.transform.rotation = Quaternion.identity;
			// The rotation is reset and the icon laid flat by rotating 90 degrees on X and 180 on
			// Y.
			guiIcon.transform.Rotate(new Vector3(90,180,0));
		}
	}

	public virtual float			GetWaitTime										(Navigator actor)
	{
		return waitDuration;
	}

	public virtual void				StartExecution									()
	{
		if (diskAnimator) diskAnimator.SetActive(true);
		if (guiIcon) guiIcon.SetActive(false);
		// Needs a parent transform, because the NavNode is looked up on it; OnAdd and OnRemove
		// need it too.
		NavNode navNode = transform.parent.GetComponent<NavNode>();
		if (navNode && navNode.m_iconRenderer) navNode.m_iconRenderer.enabled = true;
	}

	public virtual void OnAdd() {
		if (guiIcon) guiIcon.SetActive(true);
		NavNode navNode = transform.parent.GetComponent<NavNode>();
		if (navNode && navNode.m_iconRenderer) navNode.m_iconRenderer.enabled = false;
	}

	public virtual void OnRemove() {
		if (guiIcon) guiIcon.SetActive(false);
		NavNode navNode = transform.parent.GetComponent<NavNode>();
		if (navNode && navNode.m_iconRenderer) navNode.m_iconRenderer.enabled = true;
	}
}
