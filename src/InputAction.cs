/*
 * Turns a keyboard key, a mouse or touch gesture, or gamepad buttons into a call of the linked
 * Action's StartAction. Each frame, StartInputAction decides whether the keyboard and gesture
 * checks run; they run once and are then switched off again. Gamepad buttons are polled separately
 * from that gate. With object selection on, gamepad input also needs the object to be on screen
 * and not hidden behind another collider as seen from the GUICamera. Holding a gamepad button can
 * repeat the action, with a delay between repeats that shortens after a long hold; that timing
 * lives in mButtonInformation.
 */
using UnityEngine;

public class InputAction : MonoBehaviour
{
    /// <summary>
    /// Read with GetKeyDown, so a press gives one DoAction, and only in frames where
    /// StartInputAction passes (with m_objectSelection, the object must also be selected).
    /// </summary>
    public KeyCode m_keyCode = KeyCode.N;
    /// <summary>
    /// When true, gestures need InputSelection to report this transform as selected by button 0 or
    /// 1, and gamepad input fires only while the object is on screen and unblocked.
    /// </summary>
    public bool m_objectSelection = false;
    public TouchType m_touchType;

    /// <summary>
    /// Only ProcessSwipe reads this, and it tests just ALL, LEFT and RIGHT; any other value leaves
    /// every swipe unmatched.
    /// </summary>
    public Direction m_direction;

    
    public bool m_leftMouse = false;
    public bool m_rightMouse = false;

    public bool m_gamePadSelection = false;
    /// <summary>
    /// True gives auto-repeat while the button stays down (UpdateHeldButtons); false gives one
    /// action per press (UpdatePressedButtons).
    /// </summary>
    public bool ActivateWhenButtonIsHeld;
    public VirtualController.Button m_gamePadButton;

    /// <summary>
    /// May be null. These are checked only when m_gamePadButton itself is not active, and the first
    /// active one wins.
    /// </summary>
    public VirtualController.Button[] AdditionalGamePadButtons;

    /// <summary>
    /// DoAction and AutoStart use this without a null check; only the selection branch in Update
    /// tests it.
    /// </summary>
    public Action m_action;

    /// <summary>
    /// A one-frame flag: it is set from StartInputAction and cleared in the same Update once the
    /// checks have run.
    /// </summary>
    private bool m_start = false;
    
    
    /// <summary>
    /// Keeps a SWIPE action armed after the selecting press even if the pointer leaves the object;
    /// DoAction or any mouse-button release clears it.
    /// </summary>
    private bool m_selected = false;

    string sound = "sx_menu_click_01";

    /// <summary>
    /// Found only on the direct parent. When present, held-button repeats are limited by the
    /// prompt's count.
    /// </summary>
    private BuyPrompt mBuyPromptReference;

    /// <summary>
    /// Starts the hold state at the slow 0.30 s repeat delay with UpdateTimer 0, so the first held
    /// tick fires at once.
    /// </summary>
    void Start()
    {
        mButtonInformation.IsHeld = false;
        mButtonInformation.TimeHeld = 0.0f;
        mButtonInformation.TimeOfLastButtonPress = 0.0f;
        mButtonInformation.DebounceDelay = MAXIMUM_BUTTON_DEBOUNCE_TIME;
        mButtonInformation.UpdateTimer = 0.0f;
        mButtonInformation.DebounceTimer = 0.0f;
        mButtonInformation.HasDebounceDelayBeenReduced = false;

        mBuyPromptReference = (this.transform.parent != null) ? this.transform.parent.gameObject.GetComponent<BuyPrompt>() : null;
    }

    void Update()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (StartInputAction())
        {
            m_start = true;

            if (m_objectSelection && m_action != null)
            {
                // Stops the camera from moving while the object is pressed, so a drag on it does
                // not also pan the view; DoAction or a mouse release turns movement back on.
                CameraSystem.AllowMovement = false;
                m_selected = true;
            }
        }


        
        if (m_start)
        {
            // These checks run one after another even when an earlier one fires, because the later
            // ones do not read m_start. A key press and the configured gesture can therefore both
            // call DoAction in the same frame.
            ProcessInput();
            ProcessTap();
            ProcessDoubleTap();
            ProcessDrag();
            ProcessSwipe();
            ProcessFlick();

            m_start = false;
        }
        
       

        // This path does not depend on m_start, so gamepad actions work even when no pointer
        // selection took place.
        if (m_gamePadSelection)
        {
            if (m_gamePadButton != VirtualController.Button.None)
            {
                if (m_objectSelection)
                {
                    if (!IsOffScreen(gameObject) && !IsBlocked(gameObject))
                    {
                        ProcessGamePad();
                    }
                }
                else
                {
                    ProcessGamePad();
                }
            }
        }

        // Releasing either button re-enables camera movement, whichever InputAction disabled it.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            CameraSystem.AllowMovement = true;
            m_selected = false;
        }
    }

    /// <summary>
    /// Clears the selection and the one-frame flag, then sends an id made of the object name and
    /// the runtime type name. For example, an object "Play" gives "Play-InputAction", or the
    /// subclass name for derived types.
    /// </summary>
    public void DoAction(bool bShouldPlaySound = true)
    {
        m_selected = false;

        // Sends the action this input action is performing to action system
        m_action.StartAction(this.name + "-" + this.GetType().ToString());

        m_start = false;
        CameraSystem.AllowMovement = true;

        if (bShouldPlaySound)
        {
            GameManager.PlaySound(sound);
        }
    }

    void ProcessGamePad()
    {
        if (ActivateWhenButtonIsHeld)
        {
            UpdateHeldButtons();
        }
        else
        {
            UpdatePressedButtons();
        }
    }

    void ProcessInput()
    {
        if (Input.GetKeyDown(m_keyCode))
        {
            DoAction();
        }
    }

    void ProcessTap()
    {
        if (m_touchType == TouchType.TAP)
        {
            if (m_leftMouse && InputSelection.Instance.Tapped(0))
            {
                DoAction();
            }
            else if (m_rightMouse && InputSelection.Instance.Tapped(1))
            {
                DoAction();
            }
        }
    }

    void ProcessDoubleTap()
    {
        if (m_touchType == TouchType.DOUBLE_TAP)
        {
            if (InputSelection.Instance.DoubleTapped())
            {
                DoAction();
            }
        }
    }

    void ProcessDrag()
    {
        if (m_touchType == TouchType.DRAG)
        {
            if (InputSelection.Instance.Dragged())
            {
                DoAction();
            }
        }
    }

    /// <summary>
    /// Only the sign of x is checked, so a perfectly vertical swipe (x == 0) matches neither LEFT
    /// nor RIGHT. A matched swipe fires without the click sound.
    /// </summary>
    void ProcessSwipe()
    {
        if (m_touchType == TouchType.SWIPE)
        {
            if (InputSelection.Instance.Swiped())
            {
                bool directionMatches = false;

                if (m_direction == Direction.ALL)
                {
                    directionMatches = true;
                }
                else
                {
                    Vector3 dir = InputSelection.Instance.SwipeDirection();

                    if (m_direction == Direction.LEFT)
                    {
                        if (dir.x < 0)
                        {
                            directionMatches = true;
                        }
                    }
                    else if (m_direction == Direction.RIGHT)
                    {
                        if (dir.x > 0)
                        {
                            directionMatches = true;
                        }
                    }
                }

                if (directionMatches)
                {
                    DoAction(false);
                }
            }
        }
    }

    void ProcessFlick()
    {
        if (m_touchType == TouchType.FLICK)
        {
            if (InputSelection.Instance.Flicked())
            {
                DoAction();
            }
        }
    }

    /// <summary>
    /// Returns true for an armed swipe, false when object selection is on and neither mouse button
    /// selected this transform, and true otherwise. Subclasses may override this to add their own
    /// conditions.
    /// </summary>
    protected virtual bool StartInputAction()
    {
        if (m_touchType == TouchType.SWIPE && m_selected)
        {
            return true;
        }

        if (m_objectSelection && !InputSelection.Instance.Selected(transform, 0) && !InputSelection.Instance.Selected(transform, 1))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Starts the action and plays the sound, but unlike DoAction it leaves m_selected, m_start and
    /// camera movement unchanged.
    /// </summary>
    public void AutoStart()
    {
        m_action.StartAction(this.name + "-" + this.GetType().ToString());
        GameManager.PlaySound(sound);


    }

    void OnDestroy()
    {
        
    }



    /// <summary>
    /// Casts from the GUICamera's position toward GO over exactly their distance. It counts as
    /// blocked when the first collider hit is not GO's own, so a collider on a child object also
    /// counts as blocking. With no GUICamera or no Camera on it, the result is false. The debug
    /// rays show only in the editor.
    /// </summary>
    public bool IsBlocked(GameObject GO)
    {
        bool blocked = false;

        GameObject guiCameraRef = GameObject.Find("GUICamera");
        if (guiCameraRef != null)
        {
            Camera guiCam = guiCameraRef.GetComponent<Camera>();
            if (guiCam != null)
            {
                Vector3 dirToGOFromCam = new Vector3();
                dirToGOFromCam = (GO.transform.position - guiCameraRef.transform.position);
                Ray temp = new Ray(guiCameraRef.transform.position, dirToGOFromCam.normalized);
                RaycastHit hitInfo;
                bool hitOccurred = Physics.Raycast(temp, out hitInfo, dirToGOFromCam.magnitude);

                blocked = (hitOccurred && (hitInfo.collider.gameObject != GO));
                if (blocked)
                {
                    Debug.DrawRay(temp.origin, temp.direction * dirToGOFromCam.magnitude, Color.red);
                }
                else
                {
                    Debug.DrawRay(temp.origin, temp.direction * dirToGOFromCam.magnitude, Color.green);
                }

            }
        }

        return blocked;
    }

    /// <summary>
    /// With no GUICamera, the result is true, so object-selection gamepad input never fires. The
    /// upper bounds are exclusive: on a 1280-wide screen, x = 1280 counts as off screen.
    /// </summary>
    public bool IsOffScreen(GameObject GO)
    {
        bool offScreen = true;
        GameObject guiCameraRef = GameObject.Find("GUICamera");
        if (guiCameraRef != null)
        {
            Camera guiCam = guiCameraRef.GetComponent<Camera>();
            if (guiCam != null)
            {
                Vector3 screenPos = new Vector3();

                screenPos = guiCam.WorldToScreenPoint(GO.transform.position);

                // if we are not offscreen then we are onscreen
                if ((screenPos.x >= 0 && screenPos.x < Screen.width) && (screenPos.y >= 0 && screenPos.y < Screen.height))
                {
                    return false;
                }
            }
        }
        return offScreen;
    }

    /// <summary>
    /// Shared state for the held-button repeat. TimeHeld adds up one debounce delay per repeat
    /// rather than real elapsed time.
    /// </summary>
    private struct ButtonInformation
    {
        public bool IsHeld;
        public float TimeHeld;
        public float TimeOfLastButtonPress;
        public float DebounceDelay;
        public float UpdateTimer;
        public float DebounceTimer;
        public bool HasDebounceDelayBeenReduced;
    }

    private ButtonInformation mButtonInformation;

    /// <summary>
    /// A held button repeats every 0.30 s until TimeHeld reaches 2.0, then every 0.06 s.
    /// </summary>
    private const float MINIMUM_BUTTON_DEBOUNCE_TIME = 0.06f;
    private const float MAXIMUM_BUTTON_DEBOUNCE_TIME = 0.30f;
    private const float DELAY_BEFORE_DECREASING_DEBOUNCE = 2.0f;

    /// <summary>
    /// Uses the press state, so each press causes at most one DoAction, even when several listed
    /// buttons are down together.
    /// </summary>
    private void UpdatePressedButtons()
    {
        if (VirtualController.Get().GetButtonPressed(m_gamePadButton))
        {
            DoAction(true);
        }
        else if (AdditionalGamePadButtons != null)
        {
            foreach (VirtualController.Button buttonToCheck in AdditionalGamePadButtons)
            {
                if (VirtualController.Get().GetButtonPressed(buttonToCheck))
                {
                    DoAction(true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing until UpdateTimer passes. A worked trace: ticks 1 to 7 each add 0.30 to
    /// TimeHeld, reaching 2.1. On tick 8, 2.1 &gt;= 2.0 switches the delay to 0.06, and
    /// UpdateButtonHoldInformation then rewrites the timer with that shorter delay. A release is
    /// only noticed at a tick, so it can take up to one delay to be seen.
    /// </summary>
    private void UpdateHeldButtons()
    {
        if (mButtonInformation.UpdateTimer < Time.realtimeSinceStartup)
        {
            mButtonInformation.UpdateTimer = Time.realtimeSinceStartup + mButtonInformation.DebounceDelay;

            bool bIsAButtonCurrentlyHeld = false;

            if (!mButtonInformation.HasDebounceDelayBeenReduced && mButtonInformation.TimeHeld >= DELAY_BEFORE_DECREASING_DEBOUNCE)
            {
                mButtonInformation.DebounceDelay = MINIMUM_BUTTON_DEBOUNCE_TIME;
                mButtonInformation.HasDebounceDelayBeenReduced = true;
            }

            if (VirtualController.Get().GetButtonHeld(m_gamePadButton))
            {
                UpdateButtonHoldInformation();
                bIsAButtonCurrentlyHeld = true;

                if (mBuyPromptReference != null)
                {
                    // IncCount fires only while the count is below 99, and DecCount only while it
                    // is above 1. Any other object name under a BuyPrompt parent never fires on
                    // hold, yet each tick still counts toward the hold.
                    bool bValidDecrementOrIncrement =
                        (gameObject.name == "IncCount" && mBuyPromptReference.GetCount() < 99) ||
                        (gameObject.name == "DecCount" && mBuyPromptReference.GetCount() > 1);

                    if (bValidDecrementOrIncrement)
                    {
                        DoAction(true);
                    }
                }
                else
                {
                    DoAction(true);
                }
            }
            else if (AdditionalGamePadButtons != null)
            {
                foreach (VirtualController.Button buttonToCheck in AdditionalGamePadButtons)
                {
                    if (VirtualController.Get().GetButtonHeld(buttonToCheck))
                    {
                        UpdateButtonHoldInformation();
                        bIsAButtonCurrentlyHeld = true;

                        if (mBuyPromptReference != null)
                        {
                            bool bValidDecrementOrIncrement =
                                (gameObject.name == "IncCount" && mBuyPromptReference.GetCount() < 99) ||
                                (gameObject.name == "DecCount" && mBuyPromptReference.GetCount() > 1);

                            if (bValidDecrementOrIncrement)
                            {
                                DoAction(true);
                            }
                        }
                        else
                        {
                            DoAction(true);
                        }
                            
                        break;
                    }
                }
            }

            // Returns to the slow delay and an expired timer, so the next press fires on the first
            // tick.
            if (!bIsAButtonCurrentlyHeld)
            {
                mButtonInformation.IsHeld = false;
                mButtonInformation.TimeHeld = 0.0f;
                mButtonInformation.UpdateTimer = 0.0f;
                mButtonInformation.HasDebounceDelayBeenReduced = false;
                mButtonInformation.DebounceDelay = MAXIMUM_BUTTON_DEBOUNCE_TIME;
            }
        }
    }

    /// <summary>
    /// TimeHeld restarts from 0 on the first tick of a new hold. The timer is set here a second
    /// time so that a delay cut made in this tick takes effect at once.
    /// </summary>
    private void UpdateButtonHoldInformation()
    {
        if (!mButtonInformation.IsHeld)
        {
            mButtonInformation.IsHeld = true;
            mButtonInformation.TimeHeld = 0.0f;
        }

        mButtonInformation.TimeHeld += mButtonInformation.DebounceDelay;
        mButtonInformation.UpdateTimer = Time.realtimeSinceStartup + mButtonInformation.DebounceDelay;
    }

    public enum Direction
    {
        ALL = 0,
        LEFT,
        RIGHT,
        UP,
        DOWN,
        UP_RIGHT,
        UP_LEFT,
        DOWN_RIGHT,
        DOWN_LEFT
    }

    public enum TouchType
    {
        TAP = 0,
        DOUBLE_TAP,
        DRAG,
        SWIPE,
        FLICK
    }
}
