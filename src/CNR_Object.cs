/*
 * Base behaviour for game actors. Start runs CNR_Init unless bEnabled is false; CNR_Init looks up
 * the game, input and cash managers on the MGMT-tagged object and marks the object verified.
 * Update then calls CNR_Update each frame, but only when the object is verified, a game manager
 * was found and the game is not paused. Several of the empty virtual hooks are the click, drag and
 * tap calls that CNR_InputManager makes.
 */
using UnityEngine;

public class CNR_Object : MonoBehaviour
{
	public bool bEnabled = true;
	protected bool bObjectVerified;
	private int payLoads;
	protected int interest;

	private CNR_GameManager gameManager;
	private CNR_InputManager inputManager;
	private CashManager cashManager;

	protected void Verify ()
	{
		bObjectVerified = true;
	}
	
	public bool IsVerified ()
	{
		return bObjectVerified;
	}

	public void GivePayload()
	{
		payLoads++;
	}

	public void RemovePayload()
	{
		payLoads--;
	}

	/// <summary>
	/// True once the payload count reaches the game manager's bank count; with 2 banks, 1 payload
	/// gives false and 2 gives true.
	/// </summary>
	public bool GetHasPayload()
	{
		return payLoads >= gameManager.GetBankCount ();
	}
	
	public void ModifyInterest (int amount)
	{
		interest += amount;
	}
	
	public void ClearInterest ()
	{
		interest = 0;
	}
	
	/// <summary>
	/// Interest is a running sum, so negative amounts can bring it back to zero or below.
	/// </summary>
	public virtual bool IsOfInterest ()
	{
		return (interest > 0);
	}

	public CNR_GameManager GetGameManager ()
	{
		return gameManager;
	}

	public CNR_InputManager GetInputManager ()
	{
		return inputManager;
	}

	public CashManager GetCashManager ()
	{
		return cashManager;
	}

	private void AssignManagers ()
	{
		GameObject mgmt = GameObject.FindGameObjectWithTag ("MGMT");
		if (mgmt != null) { 
			gameManager = mgmt.GetComponent<CNR_GameManager> ();
			inputManager = mgmt.GetComponent<CNR_InputManager> ();
			cashManager = mgmt.GetComponent<CashManager> ();
		}
	}

	void Start ()
	{
		if (!bEnabled)
			return;
		CNR_Init ();
	}
	
	void Update ()
	{
		if (bObjectVerified) {
			if (gameManager != null) {
				if (!gameManager.GetGamePaused ()) {
					CNR_Update ();
				}
			}
		}
	}

	protected virtual void CNR_Init ()
	{
		AssignManagers ();
		Verify ();
	}
	
	protected virtual void CNR_Update ()
	{
	}

	protected virtual void EnterTarget (NavNode nodeIn)
	{
		nodeIn.Interact (this);
	}
	
	public virtual void React ()
	{
	}

	public virtual void Reset ()
	{
	}

	public virtual void Interact (CNR_Building buildingIn)
	{
	}

	public virtual void Interact (CNR_Object actorIn) 
    { 
	}

	public virtual bool GetIsPrepared ()
	{
		return false;
	}

	public virtual void PerformSpecial (string specialIn) 
    { 
	}

	public virtual void Cancel ()
	{
	}

	public virtual void StartClick () 
    { 
	}

	public virtual void EndClick () 
    { 
	}
	
	public virtual void StartDrag () 
    { 
	}

	public virtual void StartNewDrag ()
	{
	}

	public virtual void ContinueDrag (GameObject objIn) 
    { 
	}

	public virtual void EndDrag () 
    { 
    }

	public virtual void HoverOn(CNR_Object objIn)
	{
	}

	public virtual void HoverOff(CNR_Object objIn)
	{
	}

	public virtual void SingleTap ()
	{
	}
}
