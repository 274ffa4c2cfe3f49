/*
 * Runs a step-by-step tutorial: it walks an ordered list of TutorialTip objects, moves a cursor
 * object to each tip's current focus object, and draws a Vectrosity line and circle from the tip's
 * anchor to its focus. Run is the per-frame entry point, and it does nothing until StartRun has
 * set startRun. The first active frame hides the tips and picks out the GUI and FG cameras used
 * for all projections. Each later frame calls UpdateTips, which moves on through SwitchTip when a
 * tip completes, and then LineUpdate, which grows the line and circle. SendTipEvent passes game
 * events to the tips, and BringHandToItem or an ExecutionStarted event ends the tip sequence
 * early.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class TutorialManager : EditBlock
{

    /// <summary>
    /// Index into tipList of the active tip; -1 means no tip is active, either before the first
    /// SwitchTip or after the tutorial has ended.
    /// </summary>
    private int curTipID = -1;
    public GameObject defaultCursor;
    //the speed of the cursor when moving towards the target
    public float cursorSpeed = 2.5f;
    /// <summary>
    /// When false, BringHandToItem returns at once and the tips keep running.
    /// </summary>
    public bool FinishTutorialWhenHandIsDisplayed = true;
    /// <summary>
    /// Either defaultCursor or the active tip's specialCursor; SwitchTip deactivates the outgoing
    /// one before it swaps.
    /// </summary>
    private GameObject currentCursor;

    private float waitDuration = 0.25f;
    /// <summary>
    /// -1 means the cursor has not yet reached its target; from 0 upward it counts paused-aware
    /// seconds of rest, and at waitDuration the tip moves to its next focus object.
    /// </summary>
    private float waitTimer = -1;

    private TutorialTip currentTip;
    public LineStyle lineStyle;

    /// <summary>
    /// Three-point line from the tip's anchor down to its focus; msgCircle is a 20-segment circle
    /// drawn around the focus.
    /// </summary>
    private VectorLine msgLine;
    private VectorLine msgCircle;

    /// <summary>
    /// Set when tipList runs out or the tutorial is ended early; stops UpdateTips and LineUpdate.
    /// </summary>
    private bool tutorialDone;

    //center point of arc, to which the line travels
    //the start point is directly above this
    private Vector2 msgLineStart = new Vector2();
    /// <summary>
    /// Bend point of the line, in screen pixels; see CalculateLineStartEnd.
    /// </summary>
    private Vector2 msgLineMiddle = new Vector2();
    /// <summary>
    /// Screen position of the tip's first focus object.
    /// </summary>
    private Vector2 msgLineEnd = new Vector2();

    /// <summary>
    /// The circle's radius eases from 0.1 toward this value in screen pixels.
    /// </summary>
    private float msgCircleMaxRadius = 20;
    private float msgCircleCurRadius = 0.1f;

    /// <summary>
    /// Unit vector from the focus toward the bend point, used to pull the line's tip back by the
    /// circle radius so it stops at the circle's edge.
    /// </summary>
    private Vector2 msgLineDir = new Vector2();
    /// <summary>
    /// False while the first segment grows toward the bend point, true while the second grows
    /// toward the focus.
    /// </summary>
    private bool msgLineReachedMiddle;
    private float lineSpeed = 3;

    private bool firstRun = true;

    /// <summary>
    /// Returned unchanged by GetAnchorPos.
    /// </summary>
    private Vector3 defaultAnchorPos = new Vector3(0, 50, -37);

    /// <summary>
    /// Found on the first active frame: the camera carrying a GUICamera component and the camera
    /// whose name contains "FG".
    /// </summary>
    private Camera guiCamera;
    private Camera fgCamera;

    public GameObject tipPrefab;
    public GameObject itemTutorial;

    [SerializeField] // in inspector as child of object
    public List<TutorialTip> tipList = new List<TutorialTip>();

    public Vector3 startPos = new Vector3(0f, 0f, 9f);

    /// <summary>
    /// Growth parameter for both line segments, raised by PausedDeltaTime * lineSpeed each frame;
    /// Vector2.Lerp clamps it to 1, and at 60 fps with lineSpeed 3 a segment takes about 20 frames.
    /// </summary>
    private float lerpAlpha;

    /// <summary>
    /// Set once by StartRun; until then Run keeps every child hidden and SendTipEvent ignores
    /// events.
    /// </summary>
    private bool startRun;
    /// <summary>
    /// When false, an ExecutionStarted event abandons this tutorial and hands over to another
    /// manager.
    /// </summary>
    public bool executionTutorial;

    // Use this for initialization
    private void Start()
    {
        // Places the manager at startPos before EditBlock's own Start runs.
        transform.position = startPos;
        base.Start();
    }

    public Vector3 GetAnchorPos()
    {
        return defaultAnchorPos;
    }

    /// <summary>
    /// Per-frame work, run in both play mode and edit mode.
    /// </summary>
    protected override void Run()
    {
        if (Application.isPlaying)
        {
            // Keep every child hidden each frame until StartRun is called.
            if (!startRun)
            {
                int childCount = transform.GetChildCount();
                for (int i = 0; i < childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
                return;
            }

            if (firstRun)
            {
                currentCursor = defaultCursor;

                // StartRun activates all children, so the tips are hidden again here and only the
                // one chosen by SwitchTip is shown.
                foreach (TutorialTip tip in tipList)
                {
                    if (tip)
                    {
                        tip.gameObject.SetActive(false);
                    }
                }

                firstRun = false;
                foreach (Camera cam in Camera.allCameras)
                {
                    // A missing or disabled camera ends the search and the rest of this frame's
                    // Run; cameras listed after it are not examined.
                    if (!cam || !cam.enabled)
                    {
                        return;
                    }
                    if (cam.gameObject.GetComponent<GUICamera>())
                    {
                        guiCamera = cam;
                    }
                    else if (cam.name.Contains("FG"))
                    {
                        fgCamera = cam;
                    }
                }
            }


            // Three states: tips running, cursor held on an item after BringHandToItem, or
            // finished with the cursor hidden.
            if (!tutorialDone)
            {
                UpdateTips();
                LineUpdate();
            }
            else if (itemTutorial != null)
            {
                // Snaps the cursor to the item every frame so it follows the item if it moves.
                TranslateCursorToObject(itemTutorial, false);
            }
            else
            {
                currentCursor.SetActive(false);
                DestroyLines();
            }

            //play or stop the animation on the cursor
            Animation anim = currentCursor.GetComponentInChildren<Animation>();
            if (anim)
            {
                // Keeps the cursor animation in step with the game's pause state.
                if (anim.isPlaying && CNR_GameManager.Paused)
                {
                    anim.Stop();
                }
                if (!anim.isPlaying && !CNR_GameManager.Paused)
                {
                    anim.Play();
                }
            }
        }
        //when the platform changes and runs in edit mode. should change the anchor positions
        else
        {
            // In edit mode each tip's local z is forced to 0.
            foreach (TutorialTip tip in tipList)
            {
                if (tip)
                {
                    Vector3 pos = tip.gameObject.transform.localPosition;
                    pos.z = 0;
                    tip.gameObject.transform.localPosition = pos;
                }
            }
        }
    }

    /// <summary>
    /// Projects a world point to the screen through cam and back into world space, so the cursor
    /// sits over the object as that camera shows it. Points seen by the main camera are rebuilt
    /// through guiCamera at depth 18, which puts the cursor in GUI space. Points on the GUI or FG
    /// cameras stay in that camera's space, and the cursor's renderer is moved to srcLayer, used
    /// here as a layer index, so the same camera draws it.
    /// </summary>
    private Vector3 ToWorldGUIPosition(Vector3 worldPos, Camera cam, LayerMask srcLayer)
    {
        Vector3 screenPos = cam.WorldToScreenPoint(worldPos);

        MeshRenderer renderer = currentCursor.GetComponentInChildren<MeshRenderer>();

        if (cam != guiCamera && cam != fgCamera)
        {
            screenPos.z = 18f;
            return guiCamera.ScreenToWorldPoint(screenPos);
        }
        else
        {
            if (renderer)
            {
                renderer.gameObject.layer = (int)srcLayer;
            }
            return cam.ScreenToWorldPoint(screenPos);
        }
    }

    /// <summary>
    /// Picks the camera from the layer of the tip's current focus object: GUI goes to guiCamera, FG
    /// to fgCamera and anything else to the main camera. With lerp the cursor covers a fraction of
    /// the remaining gap each frame; for example cursorSpeed 2.5 and a 0.02 s frame move it 5% of
    /// the way. It returns the target, not the cursor's new position, so callers can measure how
    /// far is left.
    /// </summary>
    private Vector3 TranslateCursorToTip(bool lerp)
    {
        Camera cam = new Camera();

        LayerMask layerFocusable = currentTip.GetCurrentLayer();
        if ((int)layerFocusable == LayerMask.NameToLayer("GUI"))
        {
            cam = guiCamera;
        }
        else if ((int)layerFocusable == LayerMask.NameToLayer("FG"))
        {
            cam = fgCamera;
        }
        else
        {
            cam = Camera.mainCamera;
        }

        Vector3 gui = ToWorldGUIPosition(currentTip.GetCurrentPos(), cam, currentTip.GetCurrentLayer());

        if (lerp)
        {
            currentCursor.transform.position = Vector3.Lerp(currentCursor.transform.position, gui, CNR_GameManager.PausedDeltaTime * cursorSpeed);
        }
        else
        {
            currentCursor.transform.position = gui;
        }

        return gui;
    }

    /// <summary>
    /// Same camera choice and movement as TranslateCursorToTip, but driven by the given object's
    /// layer and position.
    /// </summary>
    private Vector3 TranslateCursorToObject(GameObject obj, bool lerp)
    {
        Camera cam = new Camera();
        LayerMask objLayer = (LayerMask)obj.layer;

        if ((int)objLayer == LayerMask.NameToLayer("GUI"))
        {
            cam = guiCamera;
        }
        else if ((int)objLayer == LayerMask.NameToLayer("FG"))
        {
            cam = fgCamera;
        }
        else
        {
            cam = Camera.mainCamera;
        }

        Vector3 guiPos = ToWorldGUIPosition(obj.transform.position, cam, (LayerMask)obj.layer);

        if (lerp)
        {
            currentCursor.transform.position = Vector3.Lerp(currentCursor.transform.position, guiPos, CNR_GameManager.PausedDeltaTime * cursorSpeed);
        }
        else
        {
            currentCursor.transform.position = guiPos;
        }

        return guiPos;
    }

    //switch to next tip or kill self if all tips are done
    private void UpdateTips()
    {
        if (tutorialDone)
            return;

        // The first call starts tip 0 and snaps the cursor onto it.
        if (currentTip == null)
        {
            SwitchTip(0);
            TranslateCursorToTip(false);
        }

        if (currentTip.Completed)
        {
            // The cursor is set moving again before the next tip is chosen, and the wait timer
            // restarts for it.
            currentCursor.GetComponent<CursorBehavior>().Move();
            SwitchTip(curTipID + 1);
            waitTimer = -1;
        }
        else
        {
            Vector3 cursorTarget;

            // snapImmediate only makes the jump to the first focus object instant; later moves
            // between focus objects are eased.
            if (currentTip.snapImmediate && currentTip.CurFocusID == 0)
            {
                cursorTarget = TranslateCursorToTip(false);
            }
            else
            {
                cursorTarget = TranslateCursorToTip(true);
            }

            //check for cursor stop, wait and timers for changing tip 
            if ((currentCursor.transform.position - cursorTarget).sqrMagnitude < 1.0f)
            {
                if (currentTip.focusObjects.Count == 1)//only for popup tips!
                {
                    currentCursor.GetComponent<CursorBehavior>().Wait();
                }
                else
                {
                    currentCursor.GetComponent<CursorBehavior>().Stop();
                }
            }
            // The first arrival starts the rest timer at 0.
            if (waitTimer < 0)
            {
                //then if the cursor is reaching its target 
                if ((currentCursor.transform.position - cursorTarget).sqrMagnitude < 1.0f)
                {
                    waitTimer = 0;
                    //swaptip after little wait
                    if (currentTip.focusObjects.Count == 1)
                    {
                        currentCursor.GetComponent<CursorBehavior>().Wait();
                    }
                    else
                    {
                        currentCursor.GetComponent<CursorBehavior>().Stop();
                    }
                }
            }
            else if (waitTimer >= waitDuration)//the cursor kick to the next target during the wait waitDuration
            {
                // Advances the tip's focus; the timer returns to -1 so the cursor has to arrive at
                // the new target before the next rest.
                currentTip.GoToNext();
                waitTimer = -1;

                currentCursor.GetComponent<CursorBehavior>().Move();
            }
            else
            {
                // The timer only runs for tips with several focus objects, so a single-focus tip
                // stays until its event, its timeout or its popup completes it.
                if (currentTip.focusObjects.Count > 1)
                {
                    waitTimer += CNR_GameManager.PausedDeltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Releases both lines and resets the growth state so the next line starts again from its
    /// anchor; when both are already null only the state is reset.
    /// </summary>
    private void DestroyLines()
    {
        if (msgLine != null)
        {
            VectorLine.Destroy(ref msgLine);
            msgLine = null;
        }
        if (msgCircle != null)
        {
            VectorLine.Destroy(ref msgCircle);
            msgCircle = null;
        }

        msgLineReachedMiddle = false;
        lerpAlpha = 0;
    }

    private void SwitchTip(int id)
    {
        // The outgoing tip is hidden, and a popup tip also marks the level's tutorial as completed
        // in MissionManager.
        if (currentTip)
        {
            currentTip.gameObject.SetActive(false);
            if (currentTip.isPopup)
            {
                MissionManager.Get().SetTutorialCompleted(Application.loadedLevelName, true);
            }
        }

        curTipID = id;

        //if done tutorial
        if (curTipID >= tipList.Count)
        {
            curTipID = -1;
            tutorialDone = true;
            MissionManager.Get().SetTutorialCompleted(Application.loadedLevelName, true);
            currentCursor.SetActive(false);
            DestroyLines();
        }
        else if (curTipID >= 0 && curTipID < tipList.Count)
        {
            currentTip = tipList[curTipID];

            // A tip's specialCursor replaces the current cursor, and tips without one restore
            // defaultCursor.
            if (currentTip.specialCursor)
            {
                currentCursor.SetActive(false);
                currentCursor = currentTip.specialCursor;
            }
            else if (currentCursor != defaultCursor)
            {
                currentCursor.SetActive(false);
                currentCursor = defaultCursor;
            }

            currentCursor.SetActive(currentTip.showCursor);

            // StartTip resets the tip's progress and may open its popup before the tip object is
            // shown.
            currentTip.StartTip();
            currentTip.gameObject.SetActive(true);

            // The line and circle are rebuilt for every new tip so they start from that tip's
            // anchor.
            if (currentTip.showLine || currentTip.showCircle)
                MakeMsgLine();
            else
                DestroyLines();
        }
    }

    /// <summary>
    /// Uses the tip's first focus object for the position but picks the camera from the current
    /// focus object's layer.
    /// </summary>
    private Vector3 GetFocusScreenPos()
    {
        Vector3 focus = new Vector3();
        Camera cam = null;

        if (!tutorialDone && currentTip)
        {
            focus = currentTip.GetStartPos();
            LayerMask layerFocusable = currentTip.GetCurrentLayer();
            if ((int)layerFocusable == LayerMask.NameToLayer("GUI"))
            {
                cam = guiCamera;
            }
            else if ((int)layerFocusable == LayerMask.NameToLayer("FG"))
            {
                cam = fgCamera;
            }
            else
            {
                cam = Camera.main;
            }
        }

        return cam.WorldToScreenPoint(focus);
    }

    private void MakeMsgLine()
    {
        DestroyLines();

        string msgText = GetCurrentText();
        // Text of 0 or 1 characters gets no line or circle.
        if (msgText == null || msgText.Length <= 1)
        {
            // don't do anything.
            return;
        }
        CalculateLineStartEnd();

        if (!lineStyle)
        {
            return;
        }

        if (currentTip.showCircle)//small colored circle, around circle in expert mode
        {
            msgCircleCurRadius = 0.1f;
            // The circle starts tiny at the anchor; LineUpdate re-centres it on the focus and
            // grows it each frame.
            msgCircle = lineStyle.MakeLine("Tutorial Msg Circle", new Vector2[20]);
            msgCircle.MakeCircle(msgLineStart, msgCircleCurRadius);
            msgCircle.Draw();
        }

        if (currentTip.showLine)//line with 3,2 points for the 'curve' 
        {
            // All three points start on the anchor, so nothing is visible until LineUpdate
            // stretches them.
            msgLine = lineStyle.MakeLine("Tutorial Msg Line", new Vector2[]{
                msgLineStart,
                msgLineStart,
                msgLineStart
            }, LineType.Continuous);
            msgLine.Draw();
        }
    }

    //middle y pos is center y pos of line start and end
    //middle x pos is the same as line start x pos
    //dir is the fomula for the direction where the line 'hit' the focus object
    private void CalculateLineStartEnd()
    {
        Vector2 focusScreenPos = GetFocusScreenPos();

        // Worked example: start (100, 400) and end (300, 100) give middle (100, 250) and direction
        // (-200, 150) normalised to (-0.8, 0.6).
        msgLineStart = guiCamera.WorldToScreenPoint(currentTip.GetAnchorPoint());
        msgLineEnd = focusScreenPos;

        msgLineMiddle.x = msgLineStart.x;
        msgLineMiddle.y = (msgLineStart.y + msgLineEnd.y) / 2.0f;

        msgLineDir = (msgLineMiddle - msgLineEnd).normalized;

    }

    /// <summary>
    /// Recomputes the points every frame so the line and circle follow focus objects and cameras
    /// that move.
    /// </summary>
    private void LineUpdate()
    {
        if (tutorialDone)
            return;


        CalculateLineStartEnd();

        if (msgLine != null && currentTip.showLine)
        {
            msgLine.points2[0] = msgLineStart;

            // Second phase: the first segment is complete and the tip of the line runs from the
            // bend toward the focus, held back by the circle radius.
            if (msgLineReachedMiddle)
            {
                msgLine.points2[1] = msgLineMiddle;
                msgLine.points2[2] = Vector2.Lerp(msgLineMiddle, msgLineEnd, lerpAlpha) + msgCircleCurRadius * msgLineDir;
            }
            else
            {
                // First phase: the bend and the tip move together from the anchor toward the bend
                // point; once within one pixel the phase switches and lerpAlpha restarts.
                msgLine.points2[1] = Vector2.Lerp(msgLineStart, msgLineMiddle, lerpAlpha);
                msgLine.points2[2] = Vector2.Lerp(msgLineStart, msgLineMiddle, lerpAlpha);

                if ((msgLine.points2[2] - msgLineMiddle).sqrMagnitude < 1.0f)
                {
                    msgLineReachedMiddle = true;
                    lerpAlpha = 0;
                }
            }
            msgLine.Draw();
        }
        if (msgCircle != null && currentTip.showCircle)
        {
            // Each frame closes a fraction PausedDeltaTime * lineSpeed of the gap to the maximum
            // radius, so growth slows as it nears 20.
            msgCircleCurRadius = Mathf.Lerp(msgCircleCurRadius, msgCircleMaxRadius, CNR_GameManager.PausedDeltaTime * lineSpeed);
            msgCircle.MakeCircle(msgLineEnd, msgCircleCurRadius);
            msgCircle.Draw();
        }

        if (msgLine != null || msgCircle != null)
        {
            lerpAlpha += CNR_GameManager.PausedDeltaTime * lineSpeed;
        }
    }

    /// <summary>
    /// Returns null outside play mode, after the tutorial ends or with no active tip, which
    /// MakeMsgLine treats as no text.
    /// </summary>
    private string GetCurrentText()
    {
        if (Application.isPlaying && !tutorialDone && currentTip)
        {
            return currentTip.GetText();
        }
        return null;
    }

    /// <summary>
    /// Abandons the remaining tips and parks the cursor on the item; Run's itemTutorial branch
    /// keeps it there each later frame.
    /// </summary>
    public void BringHandToItem(GameObject item)
    {
        if (!FinishTutorialWhenHandIsDisplayed)
        {
            return;
        }

        tipList.Clear();
        currentTip = null;
        tutorialDone = true;
        curTipID = -1;
        DestroyLines();

        TranslateCursorToObject(item, false);

        currentCursor.SetActive(true);
        this.itemTutorial = item;
        currentCursor.GetComponent<CursorBehavior>().Wait();
    }

    public void SendTipEvent(string eventName)
    {
        if (!startRun)
        {
            return;
        }
        // In a tutorial that is not for execution, ExecutionStarted hides and drops every tip,
        // then calls FindTutorialManager(true) and starts whichever manager that leaves in
        // m_tutorialMng.
        if (!executionTutorial && eventName == "ExecutionStarted")
        {
            foreach (TutorialTip tip in tipList)
            {
                if (tip)
                {
                    tip.gameObject.SetActive(false);
                }
            }
            tipList.Clear();
            currentTip = null;
            tutorialDone = true;
            curTipID = -1;
            DestroyLines();
            currentCursor.SetActive(false);
            GameManager.Instance.FindTutorialManager(true);

            if (GameManager.Instance.m_tutorialMng)
            {
                GameManager.Instance.m_tutorialMng.StartRun();
            }
        }
        // With no active tip, including right after the branch above, the event is ignored.
        if (curTipID == -1)
        {
            return;
        }

        if (!tutorialDone)
        {
            //loop through all tips following the current one
            int changeTipIndex = -1;
            // The event goes to the current tip and every later one, and the last tip that reports
            // Completed wins; for example, with curTipID 2 and tips 3 and 5 complete, SwitchTip(6)
            // skips ahead. A later tip left complete but not passed is reset by its own StartTip.
            for (int i = curTipID; i < tipList.Count; i++)
            {
                TutorialTip tip = tipList[i];
                tip.ReceiveEvent(eventName);
                if (tip.Completed)
                {
                    changeTipIndex = i;
                }
            }

            //if we are expected to switch tips, we use the one we found if could complete further in the tutorial
            if (changeTipIndex != -1)
            {
                SwitchTip(changeTipIndex + 1);
                waitTimer = -1;
            }
        }
    }

    /// <summary>
    /// Only the first call has an effect; it shows every child, and the next Run then hides the
    /// tips again on its first active frame.
    /// </summary>
    public void StartRun()
    {
        if (startRun)
        {
            return;
        }
        int childCount = transform.GetChildCount();
        for (int i = 0; i < childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        startRun = true;
    }

}
