/*
 * Turns mouse and touch input into clicks, drags and taps on level-select pins, HUD buttons,
 * robbers and navigation nodes, and drives the checklist, summary and fail panels. Each frame,
 * Update first handles pause and the pending start, reset and exit requests, then per-finger
 * input. DetectElements raycasts to pick each finger's curTarget, StartClick dispatches on that
 * target's tag, and StartDrag and EndDrag hand a drag to a CNR_Object actor, which gets
 * ContinueDrag calls from DetectElements while the drag lasts. LateUpdate mirrors the game
 * manager's approach and escape readiness into the Plan state. Without a CNR_GameManager the same
 * code runs the level-select screen instead.
 */
using UnityEngine;

public class CNR_InputManager : MonoBehaviour
{
	/// <summary>
	/// Size of the per-finger arrays; touch fingerId values index them directly, so ids must stay
	/// below this count.
	/// </summary>
	const int maxTouches = 10;
	/// <summary>
	/// Pixels the mouse must move from where the button went down before a held click becomes a
	/// drag.
	/// </summary>
	const float minDistanceToDrag = 10.0f;

	/// <summary>
	/// Run by FailLevel when the player is busted; m_failedAction is run for any other failure, and
	/// only if it is assigned.
	/// </summary>
	public Action m_bustedAction;
	public Action m_failedAction;
	public TextMesh failReason;

	/// <summary>
	/// Pin currently selected on the level-select screen; lastLevelReady is the pin CancelSummary
	/// unclicks, so it must be set before CancelSummary runs.
	/// </summary>
	private LevelSelect_ClickLevel levelReady;
	private LevelSelect_ClickLevel lastLevelReady;
	private bool b_missionSelected = false;
	
	private GameObject failObj;
	private GameObject summaryObj;
	private GameObject checklistObj;
	
	private GameObject startHeistButton;
	private HeistButtonScript startHeistButtonScript;
	public StatusIconScript payloadIcon;
	public StatusIconScript personOfInterestIcon;
	public StatusIconScript interrogationIcon;
    public StatusIconScript caughtIcon;

	public Texture checklistBG;
	public Texture checkmark;

	public Texture StartScreenTexture;

	/// <summary>
	/// Panel whose TopLeft child anchors moduleOrigin: the checklist at start, then the summary or
	/// fail panel once the level ends.
	/// </summary>
	private GameObject HUD_Target;

	public bool bChangePathAnywhere = true;
	public bool bStartAlwaysActive = true;
	public bool bAllowSkip = true;
	public bool bSpecialAvailable;
	/// <summary>
	/// Static, so it is shared by every instance; Start clears it and StopInput sets it, after
	/// which Update and DisplayPreLevel do nothing.
	/// </summary>
	public static bool m_stopInput = false;

	/// <summary>
	/// True until StartClock runs; while it is true, pausing and unpausing slide the checklist out
	/// and back in.
	/// </summary>
	private bool b_isChecklistActive = true;

	private Vector3 curMousePos;
	private Vector3 lastMousePos;
	/// <summary>
	/// Per-finger state, all indexed by the same touch id; index 0 also serves the mouse.
	/// </summary>
	private bool[] isDragging;
	private bool[] isClicking;
	private GameObject[] curTarget;
	private CNR_Object[] curActor;
	/// <summary>
	/// Holds a layer index, not a bit mask; DetectElements shifts it into a bit, and EndClick
	/// resets it to the Robbers layer.
	/// </summary>
	private LayerMask layerMask;

	private Vector2 moduleOrigin = new Vector2 (10.0f, 10.0f);

	private CNR_GameManager gameManager;
	
	//Define HUD Elements made to trigger manager actions
	[HideInInspector]
	public bool prepareToStart;
	[HideInInspector]
	public bool prepareToExit;
	[HideInInspector]
	public bool prepareToReset;

	public bool bGameStarted = true;
	/// <summary>
	/// Static flag read by DisplayPreLevel: when set, it marks both approach and escape ready,
	/// moves the plan to GO and clears itself.
	/// </summary>
	public static bool m_pathSaved = false;

	/// <summary>
	/// Edge flags that remember the last readiness seen from the game manager, so Plan state
	/// changes and tutorial events fire once per transition.
	/// </summary>
	private bool m_heistReady = false;
	private bool m_approachReady = false;
	private bool m_escapeReady = false;


	public CNR_GameManager GetGameManager ()
	{
		return gameManager;
	}

    public void AutoWin()
    {
        GetGameManager().AutoWin();
    }

    public void ActivateCrane()
    {
        if (GameObject.Find("CraneHolder"))
        {
            GameObject crane = GameObject.Find("CraneHolder");

            if (crane.GetComponent<Crane_Building>())
            {
                Crane_Building craneNode = crane.GetComponent<Crane_Building>();
                craneNode.CloseNode();
            }
        }
    }

	/// <summary>
	/// Acts only on the level-select screen, where there is no game manager; drops the level pins
	/// once the start screen is passed.
	/// </summary>
	void DropPins ()
	{
		if (gameManager == null && gameObject.GetComponent<LevelSelect> ()) {
			LevelSelect levelSelect = gameObject.GetComponent<LevelSelect> ();
			levelSelect.DropPins ();
		}

	}

	// Use this for initialization
	void Start ()
	{
		// Static fields keep their value across scene loads, so the stop flag is cleared for each
		// new scene.
		m_stopInput = false;
		curTarget = new GameObject[maxTouches];
		curActor = new CNR_Object[maxTouches];
		isDragging = new bool[maxTouches];
		isClicking = new bool[maxTouches];

		for (int i = 0; i < maxTouches; i++) {
			curTarget [i] = null;
			isDragging [i] = false;
			isClicking [i] = false;
			curActor[i] = null;
		}

		GameObject mgmt = GameObject.FindGameObjectWithTag ("MGMT");
		if (mgmt) { 
			gameManager = mgmt.GetComponent<CNR_GameManager> ();
			if (!gameManager) { 
				Debug.LogError ("No Game Manager Found!");
			}
		}

		// A game manager means a playable level, so the HUD panels are looked up; without one this
		// is level select, where a saved GameStarted value above zero skips the start screen.
		if (gameManager != null) { 
			checklistObj = GameObject.Find ("Checklist");
			failObj = GameObject.Find ("Fail");
			summaryObj = GameObject.Find ("Summary");
			HUD_Target = checklistObj;
		} else if (PlayerPrefs.GetInt ("GameStarted") > 0) {
			bGameStarted = true;
			DropPins ();
		} else {
			bGameStarted = false;
		}
		curMousePos = Input.mousePosition;
		lastMousePos = curMousePos;
		layerMask = new LayerMask ();
		layerMask.value = LayerMask.NameToLayer ("Robbers");

		b_isChecklistActive = true;
		// On level select checklistObj is null, so this call does nothing there.
		ChecklistIn ();
	}
	
	public void StopInput ()
	{
		m_stopInput = true;
	}

	void LateUpdate ()
	{

		// Runs after every Update, so pre-level state reflects this frame's input;
		// ActivateAllRobbers is called on every frame in which the clock has begun but
		// m_inExecution is false.
		if (bGameStarted) {
			if (gameManager != null) {
				//During Pre Level
				if (!gameManager.GetLevelComplete ()) {
					DisplayPreLevel ();
					if (GetGameManager ().GetClockBegun () && !GetGameManager ().m_inExecution) {
						GetGameManager ().ActivateAllRobbers ();
					} else {
					}
				} else {
					DisplayPostLevel ();
				}
			} else {

			}
		} else {
			// Without a start screen texture there is nothing to wait for, so the game counts as
			// started at once.
			if (StartScreenTexture) {
			} else {
				bGameStarted = true;
			}
		}

	}
	
	void DisplayPreLevel ()
	{
		if (m_stopInput) return;

		// A saved path jumps straight to GO with both stages marked ready, and the flag is cleared
		// so this happens once.
		if (m_pathSaved) {
			m_approachReady = true;
			m_escapeReady = true;
			Plan.SetState (Plan.PlanType.GO);
			m_pathSaved = false;
		}

		// If neither stage is ready, the plan is forced back to APPROACH.
		if (Plan.GetState () != Plan.PlanType.APPROACH && !m_approachReady && !m_escapeReady){
			Plan.SetState(Plan.PlanType.APPROACH);
		}
		
		if (gameManager.GetApproachReady () && gameManager.GetEscapeReady ()) { 
			if (!m_heistReady) {
				m_heistReady = true;
			}
		} else {
			if (m_heistReady) {
				m_heistReady = false;
			}
		}
		
		// When approach becomes ready the plan moves to ESCAPE and sends the ApproachReady
		// tutorial event; if approach is lost later, the plan returns to APPROACH.
		if (gameManager.GetApproachReady ()) { 
			if (!m_approachReady) { 
				m_approachReady = true;
				Plan.SetState (Plan.PlanType.ESCAPE);
				GameManager.SendTutorialEvent ("ApproachReady");
			}
		} else {
			if (m_approachReady) { 
				Plan.SetState (Plan.PlanType.APPROACH);
				m_approachReady = false;
			}
		}
		
		// Runs after the approach check, so if both become ready in the same frame the plan ends
		// at GO; losing escape readiness drops it back to ESCAPE.
		if (gameManager.GetEscapeReady ()) { 
			if (!m_escapeReady) { 
				m_escapeReady = true;
				Plan.SetState (Plan.PlanType.GO);
				GameManager.SendTutorialEvent ("EscapeReady");
			}
		} else {
			if (m_escapeReady) { 
				Plan.SetState (Plan.PlanType.ESCAPE);
				m_escapeReady = false;
			}
		}
	}	
	
    public void ChecklistIn_Fast()
    {
        if (checklistObj != null)
        {
            checklistObj.animation.Play("Checklist_SlideIn_Fast");
        }
    }

	public void ChecklistIn ()
	{
		if (checklistObj != null) { 
			checklistObj.animation.Play ("Checklist_SlideIn");
		}
	}

	public void ChecklistOut ()
	{
		if (checklistObj != null) { 
			checklistObj.animation.Play ("Checklist_SlideOut");
		}
	}

	/// <summary>
	/// Ends the checklist phase, so later pauses and unpauses no longer move the checklist.
	/// </summary>
	public void StartClock ()
	{
		b_isChecklistActive = false;
		ChecklistOut ();
		GetGameManager ().StartClock ();
	}

	private void SummaryIn ()
	{
		if (summaryObj != null) { 
			summaryObj.animation.Play ("Checklist_SlideIn_Fast");
			summaryObj.transform.FindChild ("Text").gameObject.animation.Play ("Assessment_Slide_In");
		}
	}

	private void SummaryOut ()
	{
		if (summaryObj != null) { 
			summaryObj.animation.Play ("Checklist_SlideOut");
		}
	}

	private void FailOut ()
	{
		if (failObj != null) { 
			failObj.animation.Play ("Checklist_SlideOut");
		}
	}

	public void CompleteLevel ()
	{
		HUD_Target = summaryObj;
		SummaryIn ();
	}

	/// <summary>
	/// Points the HUD anchor at the fail panel and hides four panel tabs, then runs the busted or
	/// failed action with a label of the form objectName-CNR_InputManager.
	/// </summary>
	public void FailLevel (bool busted, string reason)
	{
		HUD_Target = failObj;
		PanelManager.Get().HidePanelTab("AccomplicePanel");
		PanelManager.Get().HidePanelTab("BriefingPanel");
		PanelManager.Get().HidePanelTab("PausePanel");
		PanelManager.Get().HidePanelTab("StorePanel");
		if (busted) { 
			m_bustedAction.StartAction (this.name+ "-" + this.GetType().ToString());
		} else {
			if (m_failedAction) m_failedAction.StartAction(this.name + "-" + this.GetType().ToString());
		}
		if (failReason) { 
			failReason.text = reason;
		}
	}

	public void ExitLevel ()
	{
		prepareToExit = true;
	}

	public void ResetLevel ()
	{
		prepareToReset = true;
	}

	public int ConvertFontSize (int fontSize)
	{
		// Scales a size authored for a 1024-pixel-wide screen to the current width, truncated
		// toward zero; for example 20 becomes 40 at 2048 wide and 15 at 768 wide.
		return (int)(fontSize / 1024.0f * Screen.width);
	}

	private float ScreenScaleFloat (float inVal)
	{
		return inVal / 1024.0f * Screen.width;
	}

	void DisplayPostLevel ()
	{
		ShowStars ();
	}

	void DisplaySkipButton ()
	{
		if (bAllowSkip) { 
			GUIStyle skipStyle = new GUIStyle (); 
			skipStyle.normal.textColor = Color.white;
			skipStyle.fontSize = ConvertFontSize (20);
			skipStyle.fontStyle = FontStyle.Bold;
		
			// The skip, reset and quit buttons share one column 150 scaled pixels from the right
			// edge, each 90 by 40 scaled, with tops 120, 80 and 40 scaled pixels above the bottom.
			if (GUI.Button (new Rect (Screen.width - ScreenScaleFloat (150.0f), Screen.height - ScreenScaleFloat (120.0f), ScreenScaleFloat (90), ScreenScaleFloat (40)), "Skip Level", skipStyle)) {
				gameManager.NextLevel ();
			}
		}
	}

	void DisplayResetButton ()
	{
		GUIStyle resetStyle = new GUIStyle (); 
		resetStyle.normal.textColor = Color.white;
		resetStyle.fontSize = ConvertFontSize (20);
		resetStyle.fontStyle = FontStyle.Bold;
		
		if (GUI.Button (new Rect (Screen.width - ScreenScaleFloat (150.0f), Screen.height - ScreenScaleFloat (80.0f), ScreenScaleFloat (90), ScreenScaleFloat (40)), "Reset Level", resetStyle)) {
			LoadingScreen.Get ().LoadLevel (Application.loadedLevel);
			
		}
	}

	void DisplayQuit ()
	{
		GUIStyle quitStyle = new GUIStyle (); 
		quitStyle.normal.textColor = Color.white;
		quitStyle.fontSize = ConvertFontSize (20);
		quitStyle.fontStyle = FontStyle.Bold;
		
		if (GUI.Button (new Rect (Screen.width - ScreenScaleFloat (150.0f), Screen.height - ScreenScaleFloat (40.0f), ScreenScaleFloat (90), ScreenScaleFloat (40)), "Quit", quitStyle)) {
			Application.Quit ();
		}
	}

	void ShowStars ()
	{
	}

	public void PauseGame ()
	{
		GetGameManager ().PauseGame ();
		// The checklist moves only during the pre-clock checklist phase; unpausing brings it back
		// with the fast slide.
		if (b_isChecklistActive) {
			ChecklistOut ();
		}
	}

	public void UnpauseGame ()
	{
		GetGameManager ().UnpauseGame ();
		if (b_isChecklistActive) {
			ChecklistIn_Fast();
		}
	}

	void PrepareLevel (LevelSelect_ClickLevel levelIn)
	{ 
		// Ignores null and the pin that is already selected; if another pin is selected it
		// switches to the new one, otherwise it selects the new pin fresh.
		if (levelIn != null && levelReady != levelIn) { 
			if (b_missionSelected) { 
				SwitchSummary (levelIn);
			} else {
				levelReady = levelIn;
				levelIn.ClickLevel ();
				b_missionSelected = true;
			}
		}
	}

	void StartLevel ()
	{
		// Only levels numbered above zero start; GameStarted is set to 0 first, so the next
		// level-select Start does not skip the start screen through the saved value.
		if (levelReady.Level > 0) { 
			PlayerPrefs.SetInt ("GameStarted", 0);
			levelReady.StartLevel ();
		}
	}

	void SwitchSummary (LevelSelect_ClickLevel levelIn)
	{
		// Records the outgoing pin before CancelSummary, because CancelSummary unclicks
		// lastLevelReady.
		lastLevelReady = levelReady;
		CancelSummary ();
		levelReady = levelIn;
		levelIn.ClickLevel ();
		b_missionSelected = true;
		Debug.Log ("Switching to Level " + levelReady + " Summary");
	}

	void CancelSummary ()
	{ 
		// Does nothing unless a mission is selected; otherwise it unclicks lastLevelReady and
		// clears the selection.
		if (b_missionSelected) { 
			lastLevelReady.UnclickLevel ();
			b_missionSelected = false;
			levelReady = null;
			Debug.Log ("Cancelling Summary");
		}
	}

	/// <summary>
	/// Dispatches on the tag of the finger's current target. For the mouse, that target comes from
	/// the previous frame's DetectElements, because Update clicks before it re-detects.
	/// lastMousePos is stored here as the drag origin.
	/// </summary>
	void StartClick (int tid)
	{
		isClicking [tid] = true;
		lastMousePos = Input.mousePosition;

		if (curTarget [tid] != null) {
			// A robber that is not patrolling starts a path. A node starts one only if it is on
			// the route of the last selected robber and that robber is not patrolling. Any other
			// tag ends the path.
			if (curTarget [tid].tag == "ROBBER") {
				Robber.NewTopPriority (curTarget [tid].GetComponent<Robber> ());
				GameManager.SendTutorialEvent ("TappedRobber");
				if (!curTarget [tid].GetComponent<Robber> ().isPatroling) {
					Robber.PathInProgress = true;
				}
			} else if (curTarget [tid].tag == "NAVNODE") {
				NavNode selectedNode = curTarget [tid].GetComponent<NavNode> ();
				if (Robber.m_lastSelected && Robber.m_lastSelected.NavNodeList.Contains(selectedNode) && !Robber.m_lastSelected.isPatroling) Robber.PathInProgress = true;
			} else { 
				Robber.PathInProgress = false;
			}
		
			if (curTarget [tid].tag == "LEVEL") {
				if (curTarget [tid].GetComponent<LevelSelect_ClickLevel> ()) {
					LevelSelect_ClickLevel levelIn = curTarget [tid].GetComponent<LevelSelect_ClickLevel> ();
					PrepareLevel (levelIn);
				}
			} else if (curTarget [tid].tag == "LEVEL_BG") { 
					if (levelReady != null) {
						lastLevelReady = levelReady;
					}
					CancelSummary (); 
			} else if (curTarget [tid].tag == "LEVEL_START") {
					// Acts only on a selected pin whose state is above zero; the level itself
					// starts in Update once the Camera_Zoom animation has finished.
					if (levelReady.b_LevelState > 0) {
						levelReady.UnclickLevel ();
						Camera.mainCamera.animation.Play ("Camera_Zoom");
						prepareToStart = true;
					}
			}
			// Each button tag calls PerformAction on its own script; the pause button also
			// receives this manager.
			if (curTarget [tid].tag == "PAUSE_MENU") {
				PauseButton tempButton = curTarget [tid].GetComponent<PauseButton> ();
				tempButton.PerformAction (this);
			}

			if (curTarget [tid].tag == "HEIST_BUTTON" && curTarget [tid].GetComponent<HeistButtonScript> ()) { 
				HeistButtonScript tempButton = curTarget [tid].GetComponent<HeistButtonScript> ();
				tempButton.PerformAction ();
			}

			if (curTarget [tid].tag == "ACTION_BUTTON" && curTarget [tid].GetComponent<ActionButtonScript> ()) { 
				ActionButtonScript tempButton = curTarget [tid].GetComponent<ActionButtonScript> ();
				tempButton.PerformAction ();
			}

			if (curTarget [tid].tag == "BUTTON" && curTarget [tid].GetComponent<ButtonScript> ()) { 
				ButtonScript tempButton = curTarget [tid].GetComponent<ButtonScript> ();
				tempButton.PerformAction ();
			}
		}
	}

	/// <summary>
	/// Restores the Robbers layer in case UpdateLayerMask changed it during the click. A release
	/// without a drag counts as a single tap on the target's CNR_Object, and any actor is told the
	/// click ended.
	/// </summary>
	void EndClick (int tid)
	{
		layerMask.value = LayerMask.NameToLayer ("Robbers");
		isClicking [tid] = false;
		Robber.PathInProgress = false;

		if (!isDragging [tid] && curTarget [tid]) {
			CNR_Object objIn = curTarget [tid].GetComponent<CNR_Object> ();
			if( objIn ) { 
				objIn.SingleTap ();
			}
		}

		if (curActor [tid]) {
			curActor [tid].EndClick ();
		}
	}
	
	/// <summary>
	/// Works only in a running level. Pressing a robber makes it the actor and calls only
	/// StartNewDrag. Pressing a node when there is no actor takes the node's first robber, starts a
	/// new drag from that node, then calls StartDrag. If an actor already exists and the target is
	/// not a robber, only StartDrag runs.
	/// </summary>
	void StartDrag (int tid)
	{		
		if (gameManager != null && !gameManager.GetLevelComplete ()) {
			if (curTarget [tid]) { 
				isDragging [tid] = true;
				Robber tempRobber = curTarget [tid].GetComponent<Robber> ();
		
				if (tempRobber) {
					curActor [tid] = tempRobber;
					
					if(curActor [tid]) { 
						curActor [tid].StartNewDrag ();
						return;
					}
				} else if (curActor [tid] == null) {
					NavNode tempNode = null;
					tempNode = curTarget [tid].GetComponent<NavNode> ();
					if (tempNode != null) { 
						curActor [tid] = tempNode.GetFirstRobber ();
						if (curActor [tid]) { 
							((Robber)curActor [tid]).StartNewDrag (tempNode);
						}
					}
				}

				if (curActor [tid]) {
					curActor [tid].StartDrag ();
				}
			}
		}
	}

	void EndDrag (int tid)
	{
		// Only a drag in progress is ended; the actor is released so the next press picks a new
		// one.
		if (isDragging [tid]) { 
			// Unregister Event
			if (curActor [tid]) { 
				curActor [tid].EndDrag ();
			}
			isDragging [tid] = false;
			curActor [tid] = null;
		}
	}

	void Update ()
	{
		// Input is dropped entirely while stopped, while world selection is blocked, or while
		// paused, including the pending start, reset and exit checks; only the pause menu's own
		// buttons still answer while paused.
		if (m_stopInput || InputSelection.m_blockWorldSelection) return;

		// While paused, only a click on a PAUSE_MENU object is handled, and the target is detected
		// first so it reflects this frame.
		if(gameManager != null && gameManager.GetGamePaused ()) {
			DetectElements (0, Input.mousePosition);
			if (Input.GetButtonDown ("Fire1") && curTarget [0] != null && curTarget [0].tag == "PAUSE_MENU") StartClick (0);
			return;
		}

		if (HUD_Target != null) {
			// moduleOrigin is the panel's TopLeft position on screen with y flipped to GUI
			// coordinates; for example, on a 768-high screen a point at y=700 becomes 68 from the
			// top.
			if (HUD_Target.transform.FindChild ("TopLeft")) { 
				moduleOrigin = Camera.mainCamera.WorldToScreenPoint (HUD_Target.transform.FindChild ("TopLeft").position);
				moduleOrigin = new Vector2 (moduleOrigin.x, Screen.height - moduleOrigin.y);
			} else { 
				Debug.LogError ("No Checklist TopLeft Found!");
			}	
		}

		// Deferred actions wait for their animation to end: start waits for the camera zoom, while
		// reset and exit wait for both panels to stop sliding out. Exit loads scene index 0.
		if (prepareToStart && !Camera.mainCamera.animation.IsPlaying ("Camera_Zoom")) {
			prepareToStart = false;
			StartLevel ();
		}
		
		if (prepareToReset && !summaryObj.animation.IsPlaying ("Checklist_SlideOut") && !failObj.animation.IsPlaying ("Checklist_SlideOut")) {
			prepareToReset = false;		
			LoadingScreen.Get ().LoadLevel (Application.loadedLevel);
		}

		if (prepareToExit && !summaryObj.animation.IsPlaying ("Checklist_SlideOut") && !failObj.animation.IsPlaying ("Checklist_SlideOut")) {
			prepareToExit = false;		
			LoadingScreen.Get ().LoadLevel (0);
		}

		// Touches are handled per finger by ProcessTouch; the mouse path, using index 0, runs only
		// in frames with no touches.
		if (bGameStarted) {
			int tCount = Input.touches.Length;
			if (tCount > 0) {
				for (int i = 0; i < tCount; i++) {
					int tid = Input.touches[i].fingerId;
					ProcessTouch (Input.touches [i], tid);
				}
			}
					
			if (gameManager != null) { 
				if (tCount <= 0) {
					curMousePos = Input.mousePosition;
					if (Input.GetButtonDown ("Fire1")) {
						StartClick (0);
					}
					
					// In a level, a held click becomes a drag once the pointer is more than 10
					// pixels from where it went down; a press at (100,100) moved to (108,107) is
					// about 10.6 away and starts a drag.
					if (Vector3.Distance (curMousePos, lastMousePos) > minDistanceToDrag) { 
						if (isClicking [0] && !isDragging [0]) {
							StartDrag (0);
						}
					}
				} 
			} else { 
				// On level select only clicks matter, and no drag is started.
				curMousePos = Input.mousePosition;
				if (Input.GetButtonDown ("Fire1")) {
					StartClick (0);
				}
			}

			if (tCount <= 0) {
				// The mouse target is refreshed after the click checks, then a release ends both
				// the click and any drag.
				DetectElements (0, Input.mousePosition);
				if (Input.GetButtonUp ("Fire1")) {
					EndClick (0);
					EndDrag (0);
				}
			}
		} else {
			// Before the game has started, holding the button passes the start screen and drops
			// the pins.
			if (Input.GetButton("Fire1")) {
				bGameStarted = true;
				DropPins();
			}
		}
	}

	void ProcessTouch (Touch t, int tid)
	{
		// Detects first so this touch's target is current. Stationary touches do nothing further,
		// and an end or cancel finishes the click and the drag separately.
		DetectElements (tid, new Vector3 (t.position.x, t.position.y, 0));
	
		if (t.phase == TouchPhase.Began) { 
			if (!isClicking [tid]) {
				StartClick (tid);	
			}
			return;
		} else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
			if (isClicking [tid]) {
				EndClick (tid);					
			}
			if (isDragging [tid]) { 
				EndDrag (tid);
			}
			return;
		} else if (t.phase == TouchPhase.Moved) {//the doc for this is a bit confusing.. "Is in the process of dragging a finger on the screen." I think thats right...
			if (!isDragging [tid]) {
				StartDrag (tid);
			}
			return;
		}
	}

	/// <summary>
	/// Picks the target for one finger. If a first, unmasked ray hits a button or pause-menu
	/// collider, that collider wins outright. Otherwise hits on the robber, node and current
	/// layerMask layers are examined, and the target is cleared if none qualifies.
	/// </summary>
	void DetectElements (int tid, Vector3 screenPos)
	{
		Ray ray = Camera.main.ScreenPointToRay (screenPos);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, Mathf.Infinity)) {
			//check top first.. UI
			if (hit.collider.gameObject.tag == "BUTTON" || hit.collider.gameObject.tag == "PAUSE_MENU" || hit.collider.gameObject.tag == "HEIST_BUTTON" || hit.collider.gameObject.tag == "ACTION_BUTTON") {
				curTarget [tid] = hit.collider.gameObject;
				return;
			}
		}
		
		bool targetReady = false;
		LayerMask nodeMask = (LayerMask)LayerMask.NameToLayer ("NavNodes");
		LayerMask robberMask = (LayerMask)LayerMask.NameToLayer ("Robbers");
		// NameToLayer gives layer indexes, so each is shifted into a bit; for example, layers 8
		// and 9 give 256 | 512 = 768.
		int mask = (1 << layerMask.value | 1 << nodeMask.value | 1 << robberMask.value);
		
		if (gameManager != null) { 
			if (!gameManager.GetLevelComplete ()) {
				
				// RaycastAll returns hits in no guaranteed order.
				RaycastHit[] hits = Physics.RaycastAll (ray, Mathf.Infinity, mask);
				
				foreach (RaycastHit h in hits) {
					targetReady = true;
					GameObject tempCheck = h.collider.gameObject;
					
					// While dragging, every hit becomes the target and the drag continues toward
					// it, unless one of the node's NodeObjects is nearer the hit point than the
					// node itself, compared by squared distance.
					if (curActor [tid]) {
						curTarget [tid] = tempCheck;
						bool switchTarget = false;
					
						NavNode tempNode = curTarget [tid].GetComponent<NavNode> ();
						if (tempNode) { 
							float distanceToNode = (tempNode.transform.position - h.point).sqrMagnitude;
						
							foreach (GameObject node in tempNode.NodeObjects) {
								if (!node) { 
									continue;
								}
								
								float distanceToObj = (node.transform.position - h.point).sqrMagnitude;
								if (distanceToObj < distanceToNode) { 
									switchTarget = true;
									break;
								}
							}
						}
					
						if (!switchTarget) { 
							curActor [tid].ContinueDrag (curTarget [tid]);
						}
					} else {
						// Without a drag, the first robber that is not a driver wins and ends the
						// search; a node qualifies only if it holds a robber, and a later hit can
						// still replace it.
						if (tempCheck.GetComponent<Robber> ()) {//if the thing im touching is a robber continue.. if its not a robber, keep judging
							if (tempCheck.GetComponent<Robber> ().IsDriver) { 
								continue;
							}
							
							curTarget [tid] = tempCheck;
							break;
						} else {
							NavNode tempNode = tempCheck.GetComponent<NavNode> ();
							if (tempNode != null && tempNode.GetFirstRobber ()) { 
								curTarget [tid] = tempCheck;
							} else {
							}
						}
					}
					
				}
			} 
		} else { 
			// On level select, whatever the ray hits first becomes the target.
			if (Physics.Raycast (ray, out hit, Mathf.Infinity)) {
				curTarget [tid] = hit.collider.gameObject;
				targetReady = true;
			}
		}

		// When nothing qualifies, including once a level is complete, the target is cleared.
		if (!targetReady && curTarget [tid] != null) {
			curTarget [tid] = null;
		}
	}

	public void UpdateLayerMask (string stringIn)
	{
		// Takes a layer name; EndClick resets it to Robbers on every release.
		layerMask.value = LayerMask.NameToLayer (stringIn);
	}

}
