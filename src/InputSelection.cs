/*
 * A single persistent input reader that turns mouse and touch state into per-frame gestures and
 * selection hits. Each frame, Update runs ProcessTouch to set the tap, double-tap, drag, swipe and
 * flick state that the query methods read. LateUpdate records the mouse position that the
 * single-touch delta is measured from. On GameManager's resume event it raycasts from the GUI
 * camera and, only if that misses, from the world camera, keeping both hits for Selected and
 * GetSelection. Cameras are looked up by name when GameManager starts a level.
 */
using UnityEngine;

public class InputSelection : MonoBehaviour {

    [System.Serializable]
    public class SelectionHit {
        /// <summary>
        /// Filled in by OnStart from m_cameraName.
        /// </summary>
        [HideInInspector]
        public Camera m_camera = null;
        /// <summary>
        /// Both selections share this default, so the world selection needs its camera name set in
        /// the inspector.
        /// </summary>
        public string m_cameraName = "GUICamera";
        public LayerMask m_selectableLayers = new LayerMask();

        [HideInInspector]
        public RaycastHit m_selectionHit = new RaycastHit();
    }

    public SelectionHit m_guiSelection = new SelectionHit();
    public SelectionHit m_worldSelection = new SelectionHit();

    public bool m_renderGUICast = false;
    public bool m_renderWorldCast = false;

    Ray m_selectionRay = new Ray(Vector3.zero, Vector3.zero);
    float m_castDistance = 200.0f;

    Vector3 m_lastSwipePosition = Vector3.zero;
    Vector3 m_swipeDirection = Vector3.zero;
    Vector3 m_previousSwipeDirection = Vector3.zero;

    float m_swipeX = 0.0f;
    float m_swipeY = 0.0f;

    float m_tapTime = 0;
    float m_maxDoubleTapSpeed = 2.0f;
    /// <summary>
    /// Each release adds this amount to the tap score, and the score has to exceed it for a double
    /// tap.
    /// </summary>
    float m_minDoubleTapSpeed = 1.2f;

    float m_swipeSpeed = 0.0f;
    float m_minDragSpeed = 0.05f;
    /// <summary>
    /// Per-frame touch movement, in pixels, above which a move counts as a swipe and its direction
    /// is saved as the previous swipe direction.
    /// </summary>
    float m_minSwipeSpeed = 20.0f;

    /// <summary>
    /// The largest touch movement seen since the last release. It is cleared on the frame after a
    /// release.
    /// </summary>
    float m_maxFlickSpeed = 0.0f;

    bool m_doubleTap = false;
    bool m_flicked = false;

    // Selection info
    public static bool m_blockWorldSelection = false;


    // New shit
    float m_singleTapTime = 2.0f;
    /// <summary>
    /// Real time the current button has been held. Both buttons share it, so pressing one restarts
    /// the hold that the other is timing.
    /// </summary>
    float m_curSingleTapTime = 0.0f;

    bool m_singleTapLeft = false;
    bool m_singleTapRight = false;

    bool m_wasLeftMouseDown = false;
    bool m_wasRightMouseDown = false;

    Vector3 m_lastMousePosition = Vector3.zero;

    float m_lastPinchDistance = 0.0f;
    float m_pinchThreshold = 200.0f;

    Vector3 singleTouchDelta = Vector3.zero;
    /// <summary>
    /// True while a mouse press that began on empty space, the default layer or NavNodes is held.
    /// </summary>
    bool onSingleTouch = false;

    // Pause controls
    static InputSelection m_instance = null;
    public static bool PauseDisabled { get; set; }

    //////////////////////////////////////////////////////////////////////
    void Awake()
    {
        // Only one instance allowed.
        if (!m_instance)
        {
            // The first instance survives scene loads, and any later one destroys its whole
            // GameObject.
            m_instance = this;
        }
        else if (m_instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        GameManager.m_onStart0 += OnStart;
        GameManager.m_onResume0 += OnResume0;
    }

    void OnLevelWasLoaded(int level)
    {
        // Subscribes again after each load so that the new scene's cameras are looked up.
        GameManager.m_onStart0 += OnStart;
    }

    void OnStart() {

        // A renamed or missing camera leaves that selection's camera null, and its raycast is then
        // skipped.
        GameObject guiSelectionCamera = GameObject.Find(m_guiSelection.m_cameraName);
        GameObject worldSelectionCamera = GameObject.Find(m_worldSelection.m_cameraName);

        if(guiSelectionCamera) {
            m_guiSelection.m_camera = guiSelectionCamera.GetComponent<Camera>();
        }
        else {
            Debug.Log("GUI Camera missing");
        }

        if(worldSelectionCamera) {
            m_worldSelection.m_camera = worldSelectionCamera.GetComponent<Camera>();
        }
        else {
            Debug.Log("World Camera missing");
        }

    }
    //////////////////////////////////////////////////////////////////////
    void Update()
    {
        ProcessTouch();
        ProcessButtonPresses();
    }

    void OnResume0() {
        // Without a GUI camera no selection is made.
        if (m_guiSelection.m_camera == null)
        {
            return;
        }

        m_selectionRay = m_guiSelection.m_camera.ScreenPointToRay(Input.mousePosition);

        // A GUI hit sets the static flag that blocks world selection, so GUI elements take input
        // before the world behind them.
        if (Physics.Raycast(m_selectionRay, out m_guiSelection.m_selectionHit, m_castDistance, m_guiSelection.m_selectableLayers))
        {
            m_blockWorldSelection = true;
        }
        else
        {
            m_blockWorldSelection = false;
        }

        if (m_renderGUICast)
        {
            Debug.DrawRay(m_selectionRay.origin, m_selectionRay.direction * m_castDistance, Color.red);
        }

        // While blocked, the world hit keeps its last value.
        if (m_blockWorldSelection)
        {
            return;
        }

        if (m_worldSelection.m_camera == null)
        {
            return;
        }

        m_selectionRay = m_worldSelection.m_camera.ScreenPointToRay(Input.mousePosition);
        // The return value is ignored; callers read the stored out hit.
        Physics.Raycast(m_selectionRay, out m_worldSelection.m_selectionHit, m_castDistance, m_worldSelection.m_selectableLayers);

        if (m_renderWorldCast)
        {
            Debug.DrawRay(m_selectionRay.origin, m_selectionRay.direction * m_castDistance, Color.red);
        }
    }

    //////////////////////////////////////////////////////////////////////
    public bool Selected(Transform transform, int selectionIndex)
    {
        // Index 0 reads the GUI hit, and any other index reads the world hit.
        if (selectionIndex == 0)
        {
            return transform == m_guiSelection.m_selectionHit.transform;
        }

        return transform == m_worldSelection.m_selectionHit.transform;

    }
    //////////////////////////////////////////////////////////////////////
    public RaycastHit GetSelection(int selectionIndex)
    {
        if (selectionIndex == 0)
        {
            return m_guiSelection.m_selectionHit;
        }

        return m_worldSelection.m_selectionHit;
    }
    //////////////////////////////////////////////////////////////////////
    public void ProcessButtonPresses() {

    }
    //////////////////////////////////////////////////////////////////////
    public void ProcessTouch() {

        // Process single taps & long taps
        if(m_singleTapLeft) {
            // A tap flag is true for one frame only: it is set on release and cleared at the start
            // of the next call.
            m_singleTapLeft = false;
        }

        if(m_wasLeftMouseDown == false) {
            if(Input.GetMouseButtonDown(0)) {
                m_wasLeftMouseDown = true;
                m_curSingleTapTime = 0.0f;
            }
        }
        else if(m_wasLeftMouseDown == true) {
            m_curSingleTapTime += TimeExtensions.GetRealDeltaTime();

            // A press counts as a tap only if it is released within m_singleTapTime seconds of
            // hold. Holding longer drops it without a tap.
            if(Input.GetMouseButtonUp(0)) {
                m_wasLeftMouseDown = false;
                m_singleTapLeft = true;
            }
            else if(m_curSingleTapTime > m_singleTapTime) {
                m_wasLeftMouseDown = false;
                m_singleTapLeft = false;
            }
        }

        // Process single taps & long taps
        if (m_singleTapRight)
        {
            m_singleTapRight = false;
        }

        if (m_wasRightMouseDown == false)
        {
            if (Input.GetMouseButtonDown(1))
            {
                m_wasRightMouseDown = true;
                m_curSingleTapTime = 0.0f;
            }
        }
        else if (m_wasRightMouseDown == true)
        {
            m_curSingleTapTime += TimeExtensions.GetRealDeltaTime();

            if (Input.GetMouseButtonUp(1))
            {
                m_wasRightMouseDown = false;
                m_singleTapRight = true;
            }
            else if (m_curSingleTapTime > m_singleTapTime)
            {
                m_wasRightMouseDown = false;
                m_singleTapRight = false;
            }
        }

        // DoubleTap
        m_doubleTap = false;

        // The score decays by 3 for each second of real time, so two releases less than 0.4
        // seconds apart make a double tap, whatever the frame rate.
        m_tapTime = Mathf.Max(0, m_tapTime - TimeExtensions.GetRealDeltaTime() * 3.0f);

        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            // Example: the first release raises the score from 0 to 1.2, which is not above the
            // threshold. If the score has decayed to 0.9 when the second release comes, it rises
            // to 2.0 after the cap, exceeds 1.2, and a double tap is flagged and the score reset.
            m_tapTime = Mathf.Min(m_tapTime + m_minDoubleTapSpeed, m_maxDoubleTapSpeed);
        }

        if (m_tapTime > m_minDoubleTapSpeed)
        {
            m_doubleTap = true;
            m_tapTime = 0;
        }

        // Reset swipe speed for single taps
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            // On release the swipe speed drops to 0 and m_flicked is set for this frame. On the
            // next frame the peak flick speed is cleared, so Flicked can be true only in the
            // release frame.
            m_swipeSpeed = 0.0f;
            m_flicked = true;
        }
        else if (m_flicked) {
            m_maxFlickSpeed = 0.0f;
            m_flicked = false;
        }

        // Handle iphone inputs ( single )
        if (Input.touchCount > 0)
        {
            // Only the first touch is read. Its deltaPosition is its movement in pixels since the
            // previous update.
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Vector3 dir = Input.GetTouch(0).deltaPosition;
                if (m_maxFlickSpeed < dir.magnitude)
                {
                    m_maxFlickSpeed = dir.magnitude;
                }

                // Stays at the last moving value while the finger rests, until a release resets
                // it.
                m_swipeSpeed = dir.magnitude;
                if(m_swipeSpeed > m_minSwipeSpeed) {
                    m_previousSwipeDirection = dir.normalized;
                }

                m_swipeDirection = dir.normalized;
                m_swipeX += dir.x;
                m_swipeY += dir.y;
            }
        }

        // Any drag, swipe or flick cancels this frame's taps, so a release after moving is not
        // read as a tap.
        if(Dragged() || Swiped() || Flicked()) {
            m_singleTapLeft = false;
            m_singleTapRight = false;
        }
    }

	//////////////////////////////////////////////////////////////////////
    void UpdateSingleTouchDelta() {

        singleTouchDelta = Vector3.zero;

        if (Input.GetMouseButtonDown(0) && onSingleTouch == false)
        {
            RaycastHit hit;
            bool worldHit = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
            if(worldHit && hit.collider) {
                int layer = hit.collider.gameObject.layer;

                // A press that hits an object on any other layer does not start a single touch,
                // while a press that hits nothing does.
                if(layer == 0 || layer == LayerMask.NameToLayer("NavNodes")) {
                    onSingleTouch = true;
                }
            }
            else {
                onSingleTouch = true;
            }
        }
        

        if (onSingleTouch)
        {
            // The delta is measured from the position LateUpdate stored, so it is the mouse
            // movement over one frame.
            if (Input.GetMouseButton(0))
            {
                // Add the mouse delta
                singleTouchDelta = Input.mousePosition - m_lastMousePosition;
            }
            else
            {
                singleTouchDelta = Vector3.zero;
                onSingleTouch = false;
            }
        }
    }
    //////////////////////////////////////////////////////////////////////
    void LateUpdate() {
        // Runs after every Update, so during Update this still holds the previous frame's
        // position.
        m_lastMousePosition = Input.mousePosition;

    }
    //////////////////////////////////////////////////////////////////////
    public Vector3 GetSingleTouchDelta() {
        
        Vector3 singleDelta = Vector3.zero;

        // Refreshes onSingleTouch, which gates the touch result below.
        UpdateSingleTouchDelta();

        if(onSingleTouch && Input.touchCount == 1)
        {
            if (Input.GetTouch(0).deltaTime != 0)
            {
                // Dividing by the touch's own sample time gives a speed, and multiplying by the
                // frame time turns it into this frame's movement. The guard avoids dividing by
                // zero.
                singleDelta = (Vector3)((Input.GetTouch(0).deltaPosition / Input.GetTouch(0).deltaTime) * Time.deltaTime);
            }
        }

        return singleDelta;
    }

    //////////////////////////////////////////////////////////////////////
    public Vector3 GetDoubleTouchDelta() {

        Vector3 doubleDelta = Vector3.zero;
        if (Input.GetMouseButton(0) && Input.touchCount == 2)
        {
            doubleDelta = (Vector3)((Input.GetTouch(0).deltaPosition / Input.GetTouch(0).deltaTime) * Time.deltaTime);

            // Not same dir.
            if (Mathf.Max(0, Vector2.Dot(Input.GetTouch(0).deltaPosition, Input.GetTouch(1).deltaPosition)) == 0)
            {
                // The dot product of the two finger movements is zero or negative when they move
                // apart or across. For example, (10,0) and (-8,0) give -80, so no shared drag is
                // reported.
                doubleDelta = Vector3.zero;
            }
        }

        return doubleDelta;
    }
    //////////////////////////////////////////////////////////////////////
    public float PinchDistance()
    {
        if (Input.touchCount == 2)
        {
            // Example: fingers 150 pixels apart give -50, and any spread of 200 or more gives 0.
            // It writes the same field that PinchDelta uses.
            m_lastPinchDistance = Mathf.Min(0, Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position) - m_pinchThreshold);
        }

        return m_lastPinchDistance;
    }
    //////////////////////////////////////////////////////////////////////
    public float PinchDelta() {
        float delta = 0.0f;
        if (Input.touchCount == 2)
        {
            Vector2 twoFingerVector = Input.GetTouch(1).position - Input.GetTouch(0).position;

            float curSqrDist = Vector2.SqrMagnitude(twoFingerVector);
            // Fingers at the same point return 0 and leave the stored distance unchanged.
            if (Mathf.Abs(curSqrDist) <= Mathf.Epsilon)
            {
                return delta;
            }

            float curDist = Mathf.Sqrt(curSqrDist);
            delta = curDist - m_lastPinchDistance;

            // Weight so it's zoom stays roughly same speed. eg one way finger may be twice as far
            if (m_lastPinchDistance < curDist)
            {
                // Scales by the smaller distance over the larger. Example: going from 100 to 150
                // gives 50 × 100/150 ≈ 33.3, and going from 150 to 100 gives -50 × 100/150 ≈
                // -33.3. A stored distance of 0, as on the first call, yields 0 and only records
                // the current distance.
                delta *= m_lastPinchDistance / curDist;
            }
            else
            {
                delta *= curDist / m_lastPinchDistance;
            }

            m_lastPinchDistance = curDist;
        }

        return delta;

    }
    //////////////////////////////////////////////////////////////////////
    public bool Dragged()
    {
        // The threshold is 0.05 pixels, so almost any touch movement counts.
        if(m_swipeSpeed > m_minDragSpeed)
        {
            return true;
        }

        return false;
    }
    //////////////////////////////////////////////////////////////////////
    public bool Swiped() {
        if (m_swipeSpeed > m_minSwipeSpeed)
        {
            return true;
        }

        return false;
    }
    //////////////////////////////////////////////////////////////////////
    public Vector3 SwipeDirection() {
        return m_swipeDirection;
    }
    //////////////////////////////////////////////////////////////////////
    public Vector3 PreviousSwipeDirection() {
        return m_previousSwipeDirection;
    }
    //////////////////////////////////////////////////////////////////////
    public bool Flicked() {
        if(m_flicked && m_maxFlickSpeed > m_minSwipeSpeed) {
            return true;
        }

        return false;
    }
    //////////////////////////////////////////////////////////////////////
    public bool DoubleTapped() {
        return m_doubleTap;
    }

    //////////////////////////////////////////////////////////////////////
    public bool Tapped(int button) {

        if(button == 0) {
            // The button index is 0 for left and 1 for right, and any other index returns false.
            return m_singleTapLeft;
        }

        if(button == 1) {
            return m_singleTapRight;
        }

        return false;
    }

    //////////////////////////////////////////////////////////////////////
    public static InputSelection Instance {
        get {
            // Null until the first instance wakes.
            return m_instance;       
        }
    }
}
