using UnityEngine;
using System.Collections.Generic;

// @HACK: had to allow this script to run in editor to auto update position of camera's zoom points
[ExecuteInEditMode]
public class CameraSystem : MonoBehaviour
{
    /// <summary>
    /// Numbering is implicit in declaration order, so inserting or reordering members changes the
    /// integer values of the later ones.
    /// </summary>
    public enum CameraState
    {
        OPENING_CINEMATIC,          //0
        OPENING_CINEMATIC_POI,      //1
        GOTO_PLAN,                  //2
        ZOOM_PLAN,                  //3
        PLAN,                       //4
        MOVE,                       //5
        ROTATE_UP,                  //6
        ROTATE_DOWN,                //7
        CINEMATIC,                  //8
    };

    // How to use:
    // 1. Replace existing camera prefab with a model (so the scene is not too confusing)
    // 2. Parent this script to the camera prefab
    // 3. Parent the target nodes to the prefabs

    // NOTE: Not sure why zoomnear/zoomfar is reversed

    private static CameraSystem m_instance = null;

    /// <summary>
    /// Holds the most recently awakened instance; it stays null until some CameraSystem has run
    /// Awake.
    /// </summary>
    public static CameraSystem Instance
    {
        get
        {
            return m_instance;
        }
    }

    // NOTE: THIS IS REVERSED.. NOT SURE WHY
    // The two zoom points.
    public Camera m_camera;
    public Transform m_target;
    private Transform m_cinematicTarget = null;
    public Transform m_farZoomPoint;
    public Transform m_nearZoomPoint;

    public Camera m_vecCamera;
    public Transform m_vecFarZoomPoint;
    public Transform m_vecNearZoomPoint;

    // Zoom
    enum ZoomState
    {
        ZOOM_NONE, ZOOM_OUT, ZOOM_IN
    };
    ZoomState m_zoomState = ZoomState.ZOOM_NONE;
    private float m_zoomSpeed = 20f;
    private float m_cinematicZoomSpeed = 80f;

    // Rotation
    private float m_rotX = 0f;
    private float m_rotY = 0f;

    public CameraState m_cameraState = CameraState.PLAN;
    public CameraState m_cameraLastState = CameraState.PLAN;
    public float m_cinRotationTime = 600f;
    public float m_rotationTime = 100f;
    public float m_maxXRotation = 35f;
    public float m_maxYRotation = 35f;

    // Move
    private const float MAX_CAMERA_SPEED = 0.3f;
    public float m_moveSpeed = 1f;
    private bool m_followTarget = false;
    
    private float m_zoom = 1.0f;                    // ZOOM[0.0, 1.0]
    private float m_followThreshold = 10.0f;
    private float m_rotT = 0.0f;                    // [0.0, 1.0]
    private float m_rotTime = 1.0f;                 //time since we started movement
    private bool m_canPause = true;

    private bool m_lerpBack = false;

    private bool m_actionCamera = false;
    private float m_actionT = 0.0f;
    private float m_actionRot = 0.0f;
    private Vector3 m_lastActionPos = new Vector3();

    private GameObject m_ground;
    public float m_padding = 5f;

    private List<GameObject> m_poi = new List<GameObject>();
    private int m_poiIndex = 0;
    private float m_curPOIWaitTime = 0f;
    private float m_poiWaitTime = 1.0f;
    private float m_curTransitionTime = 0f;
    private Vector3 m_startPos = Vector3.zero;
    public float m_transitionTime = 2f;
    private float m_offset = 0f;
    
    public static bool CameraMovementEnabled { get; private set; }
    public static bool AllowMovement = true;

    /// <summary>
    /// Each caller is stored once, and movement comes back on only when every caller has been
    /// released or destroyed.
    /// </summary>
    private static List<Object> sDisableCameraReferenceList = new List<Object>();

    // Pass in `this` to keep a reference to whatever wants to disable the camera
    public static void DisableCameraMovement( Object caller )
    {
        // Repeated calls from the same caller add no second entry, so one EnableCameraMovement
        // call is enough to release it.
        if( sDisableCameraReferenceList.Contains( caller ) == false )
        {
            sDisableCameraReferenceList.Add( caller );
        }
        CameraMovementEnabled = false;
    }

    public static void EnableCameraMovement( Object caller )
    {
        // Clear out null references
        for( int i = sDisableCameraReferenceList.Count - 1; i >= 0; --i )
        {
            // Destroyed Unity objects compare equal to null, so a caller destroyed without
            // re-enabling cannot keep the camera locked forever.
            if( sDisableCameraReferenceList[ i ] == null )
            {
                sDisableCameraReferenceList.RemoveAt( i );
            }
        }

        sDisableCameraReferenceList.Remove( caller );

        // If the list is empty, turn camera movement back on
        if( sDisableCameraReferenceList.Count == 0 )
        {
            CameraMovementEnabled = true;
        }
    }
    
    /// <summary>
    /// The Unity Awake function.
    /// </summary>
    ///
    private void Awake()
    {
        m_instance = this;
    }

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    ///
    private void Start()
    {
        //ground for clampping
        m_ground = GameObject.Find("Ground");

        if (Application.isPlaying == true)
        {
            // OnResume1 is the per-frame camera update in play mode; Update returns early while
            // playing.
            GameManager.m_onResume1 += OnResume1;

            bool bShouldSkipOpeningCinematic = false;
            // First check to see if there's any save data in the game manager
            if( GameManager.Instance )
            {
                NavPathSaver pathSaver = GameManager.Instance.GetComponent< NavPathSaver >();
                // Saved paths mean the mission is being replayed, so the opening tour is skipped
                // and input is turned back on straight away.
                if (pathSaver != null && pathSaver.GetNumSavePaths() > 0)
                {
                    // The player restarted a mission, skip the opening cinematic
                    bShouldSkipOpeningCinematic = true;
                }
            }
            
            if( bShouldSkipOpeningCinematic == true )
            {
                SetCameraState(CameraState.PLAN);
                GameObject GUICamera = GameObject.Find("GUICamera");
                GUICamera.GetComponent<AccompliceTrackerCreator>().ShowAccompliceTrackers();
        
                CNR_InputManager.m_stopInput = false;
            }
            else
            {
                //update camera to opening cinematic settings
                m_cameraState = CameraState.OPENING_CINEMATIC;
                // The tour cannot be paused until RotateDown reaches full tilt on a non-opening
                // path and sets this back to true.
                m_canPause = false;
                FollowTarget();

                // Given our current state, set up var for offset, so that doing a fov of 0.3, we would end up centered on the node
                int width = Screen.width;

                // The ray goes through 40% of the screen width near the bottom edge, and is
                // intersected with the plane lying one camera height below the camera.
                Ray r = Camera.mainCamera.ScreenPointToRay( new Vector3( width * 0.4f, 0.5f, 0f ) );
                float planeHeight = Camera.mainCamera.transform.position.y;
                Vector3 worldPos = Camera.mainCamera.transform.position + r.direction * ( ( planeHeight ) / r.direction.y );

                // Offset is the difference between the ray plan intersection and the center of the map
                m_offset = worldPos.x - transform.position.x;

                GameObject scenery = GameObject.Find("Scenery");
                if (scenery)
                {
                    scenery.GetComponent<DoScaling>().Interp(true, 1.5f);
                }
            }

            // Sync up vec camera to match position/rotation of camera
            if (m_vecCamera != null)
            {
                Vector3 temp = m_camera.transform.position;
                // The vec camera keeps its own fixed height of 70 and copies only the x and z
                // position and the rotation of the main camera.
                temp.y = 70f;
                m_vecCamera.transform.position = temp;
                m_vecCamera.transform.rotation = m_camera.transform.rotation;

                m_vecFarZoomPoint.position = m_farZoomPoint.position;
                m_vecNearZoomPoint.position = m_nearZoomPoint.position;
            }

            CameraMovementEnabled = true;
        }
    }

    private void OnDestroy()
    {
        GameManager.m_onResume1 -= OnResume1;
    }

    // Sorts mapdisplay poi to be arranged in order of (Bank, Hideout, Star, Robber)
    private void SetPOIGameObjects()
    {
        m_poi.Clear();
        GameObject mapObj = GameObject.Find("Map");
        // Only direct children of "Map" are looked at. A node that is neither bank, star nor
        // hideout is added only when its first robber is not an accomplice.
        int numGameObjects = mapObj.transform.GetChildCount();
        for (int i = 0; i < numGameObjects; ++i)
        {
            GameObject obj = mapObj.transform.GetChild(i).gameObject;
            NavNode node = obj.GetComponent<NavNode>();
            if (node != null)
            {
                if (node.nodeType == NavNode.NodeType.BANK)
                {
                    m_poi.Add(obj);
                }
                else if (node.nodeType == NavNode.NodeType.STAR)
                {
                    m_poi.Add(obj);
                }
                else if (node.nodeType == NavNode.NodeType.HIDEOUT)
                {
                    m_poi.Add(obj);
                }
                else
                {
                    if (node.navigatingRobbers.Count > 0)
                    {
                        Robber robberScript = node.navigatingRobbers[0].nav as Robber;
                        if (robberScript.IsAccomplice == false)
                        {
                            m_poi.Add(obj);
                        }
                    }
                }
            }
        }
        // The comparator takes (y, x), so the sign of each return value is flipped compared with
        // the usual (x, y) order.
        m_poi.Sort(SortPOIObjects);
    }

    private int SortPOIObjects(GameObject y, GameObject x)
    {
        // Null entries are ranked before non-null ones.
        if (x == null)
        {
            if (y == null)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        else
        {
            if (y == null)
            {
                return 1;
            }
        }

        NavNode nodeX = x.GetComponent<NavNode>();
        NavNode nodeY = y.GetComponent<NavNode>();

        // Robber nodes are checked first, so a node with robbers outranks its own bank, hideout or
        // star type.
        if (nodeX.navigatingRobbers.Count > 0)
        {
            return 1;
        }
        else if (nodeY.navigatingRobbers.Count > 0)
        {
            return -1;
        }

        NavNode.NodeType nodeXType = nodeX.nodeType;
        NavNode.NodeType nodeYType = nodeY.nodeType;

        if (nodeXType == NavNode.NodeType.BANK)
        {
            return 1;
        }
        else if (nodeYType == NavNode.NodeType.BANK)
        {
            return -1;
        }
        else if (nodeXType == NavNode.NodeType.HIDEOUT)
        {
            return 1;
        }
        else if (nodeYType == NavNode.NodeType.HIDEOUT )
        {
            return -1;
        }
        else if (nodeXType == NavNode.NodeType.STAR)
        {

            return 1;
        }
        else if (nodeYType == NavNode.NodeType.STAR)
        {
            return -1;
        }

        // Equal ranks return 0, and List.Sort is not stable, so the order among equal nodes is not
        // fixed.
        return 0;
    }

    public void GoToPlanCamera()
    {
        m_curTransitionTime = 0f;
        // This overwrites the 0 set on the line above, so the transition starts halfway through
        // the default 2 second duration.
        m_curTransitionTime = 1.0f;
        m_startPos = transform.position;
        SetCameraState(CameraState.GOTO_PLAN);
    }

    /// <summary>
    /// Used for zooming out when figuring out contract dialog view
    /// </summary>
    ///
    public void ZoomOut()
    {
        if (m_cameraState != CameraState.CINEMATIC &&
            m_cameraState != CameraState.OPENING_CINEMATIC &&
            m_cameraState != CameraState.OPENING_CINEMATIC_POI)
        {
            // A second call while a zoom is running stops it; a call when idle starts a zoom
            // toward the opposite end.
            if (m_zoomState != ZoomState.ZOOM_NONE)
            {
                m_zoomState = ZoomState.ZOOM_NONE;
            }
            else
            {
                if (m_zoom < 1.0f)
                {
                    m_zoomState = ZoomState.ZOOM_OUT;
                }
                else
                {
                    m_zoomState = ZoomState.ZOOM_IN;
                }
            }
        }
    }

    /// <summary>
    /// The Unity Update function.
    /// </summary>
    ///
    /// 
    private void Update()
    {
        ActionCamTranform();

        if (Application.isPlaying == true)
        {
            // In play mode this stops after the action-camera step; the rest of Update is
            // editor-only upkeep of the zoom points.
            return;
        }

        if (Initialized() == false)
        {
            return;
        }

        if (m_ground == null)
        {
            // @HACK: Assume that if this is null, we're trying to remove the ground
            // during editing, pls just link up a new ground if we remove it
            m_ground = GameObject.Find("Ground");
            return;
        }

        // Automatically Rotate and Move Camera Based on the Ground Object
        AutoUpdatePosition();
        // Auto position the Far Zoom Point in Editor Mode
        // Not doing this during run-time since there's no foreseen need to do this  
        AutoPositionFarZoomPoint();
    }

    /// Used as the update function for when the game is paused
    private void OnResume1()
    {
        if (Initialized() == false)
        {
            return;
        }

        // The camera still updates during a pause while m_canPause is false, which keeps
        // cinematics running.
        if (m_canPause == true && CNR_GameManager.Paused == true)
        {
            return;
        }

        if (CameraMovementEnabled == false)
        {
            return;
        }

        ConstrainZoomPoints();
        SelectTarget();
        ZoomCamera();
        RotateCamera();
        MoveCamera();
    }

    /// <summary>
    /// Determines if this object has been initialized.
    /// </summary>
    ///
    /// <returns>
    /// True if it is initialized, false if not.
    /// </returns>
    ///
    private bool Initialized()
    {
        if (m_camera != null &&
            m_farZoomPoint != null &&
            m_nearZoomPoint != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets to cinematic state.  Used in CNR_InputManager
    /// </summary>
    public void SetToCinematicState()
    {
        SetTarget(m_cinematicTarget);
        SetCameraState(CameraState.CINEMATIC);
        m_canPause = false;
        FollowTarget();
    }

    /// <summary>
    /// Sets a target.
    /// </summary>
    ///
    /// <param name="target">
    /// Target for the camera.
    /// </param>
    ///
    public void SetTarget(Transform target, bool bShouldFollowTarget = false)
    {
        m_curTransitionTime = 0f;
        m_startPos = gameObject.transform.position;
        m_target = target;

        if( bShouldFollowTarget == true )
        {
            m_followTarget = true;
        }
    }

    /// <summary>
    /// Follow a target.
    /// </summary>
    ///
    public void FollowTarget()
    {
        m_followTarget = true;
    }

    /// <summary>
    /// Utility function for setting and following target.
    /// </summary>
    ///
    /// <param name="target">
    /// The target.
    /// </param>
    public void FollowTarget(Transform target)
    {
        SetTarget(target);
        FollowTarget();
    }

    /// <summary>
    /// Stop following a target.
    /// </summary>
    ///
    public void StopFollowingTarget()
    {
        m_followTarget = false;
    }

    /// <summary>
    /// Snap to the target.
    /// </summary>
    ///
    public void SnapToTarget()
    {
        Vector3 position = transform.position;
        position.x = m_target.position.x;
        position.z = m_target.position.z;
        transform.position = position;
    }

    /// <summary>
    /// Utility function for setting the target
    /// and snapping to it.
    /// </summary>
    ///
    /// <param name="target">
    /// The target.
    /// </param>
    public void SnapToTarget(Transform target)
    {
        SetTarget(target);
        SnapToTarget();
    }

    /// <summary>
    /// Zoom the camera in and out via the mouse wheel.
    /// </summary>
    ///
    public void ZoomCamera()
    {
        float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
        
        const float _FAR_ZOOM = 0.0f;
        const float _NEAR_ZOOM = 1.0f;

        // max slope value to reach either end of zoom
        const float __MAX_SLOPE_VALUE = 0.01f;

        float zoomSpeed = m_zoomSpeed;

        if( m_zoomState == ZoomState.ZOOM_OUT )
        {
            scrollDelta = -__MAX_SLOPE_VALUE;
            zoomSpeed = m_cinematicZoomSpeed;
        }
        else if( m_zoomState == ZoomState.ZOOM_IN )
        {
            scrollDelta = __MAX_SLOPE_VALUE;
            zoomSpeed = m_cinematicZoomSpeed;
        }
        else
        {
            float pinchDelta = InputSelection.Instance.PinchDelta();
            scrollDelta += Mathf.Clamp(pinchDelta, -0.1f, 0.1f);
        }

        if (m_cameraState == CameraState.CINEMATIC || m_cameraState == CameraState.OPENING_CINEMATIC)
        {
            scrollDelta = __MAX_SLOPE_VALUE;
            zoomSpeed = m_cinematicZoomSpeed;
        }

        if (m_cameraState == CameraState.GOTO_PLAN)
        {
            scrollDelta = -__MAX_SLOPE_VALUE;
            zoomSpeed = m_cinematicZoomSpeed;
        }

        if (m_cameraState == CameraState.ZOOM_PLAN)
        {
            scrollDelta = -__MAX_SLOPE_VALUE;
            zoomSpeed = m_cinematicZoomSpeed;

            // Reaching zoom 1 here ends the whole intro: the state goes to PLAN, trackers are
            // shown and input is unblocked.
            if (Mathf.Abs(_NEAR_ZOOM - m_zoom) <= float.Epsilon)
            {
                SetCameraState(CameraState.PLAN);
                GameObject g = GameObject.Find("GUICamera");
                g.GetComponent<AccompliceTrackerCreator>().ShowAccompliceTrackers();

                CNR_InputManager.m_stopInput = false;
            }
        }

        // If in the process of moving to poi during opening cinematic, these guard conditions 
        // override any kind of input that would change the zoom amount
        if (m_cameraState == CameraState.OPENING_CINEMATIC_POI)
        {
            scrollDelta = 0f;
            zoomSpeed = m_cinematicZoomSpeed;
        }

        if (m_cameraState == CameraState.MOVE)
        {
            // Scrolling in while fully zoomed out in MOVE starts a tilt, and the zoom value does
            // not change during that frame.
            if (m_zoom == _FAR_ZOOM && scrollDelta > 0f)
            {
                SetCameraState(CameraState.ROTATE_DOWN);
                m_rotTime = Time.timeSinceLevelLoad;
                m_rotT = 0f;
            }
        }

        if (m_cameraState == CameraState.ROTATE_DOWN)
        {
            // m_rotT is capped at exactly 1 by Mathf.Min, so an exact equality test against 1 can
            // succeed here.
            if (m_rotT == _NEAR_ZOOM && scrollDelta < 0f)
            {
                SetCameraState(CameraState.ROTATE_UP);
                m_rotTime = Time.timeSinceLevelLoad;
                m_rotT = 0f;
            }
        }
        else if (m_cameraState == CameraState.ROTATE_UP)
        {
            if (m_rotT == _NEAR_ZOOM)
            {
                if (m_cameraLastState == CameraState.GOTO_PLAN)
                {
                    SetCameraState(CameraState.ZOOM_PLAN);
                }
                else
                {
                    m_cameraState = CameraState.MOVE;
                }

                m_rotTime = Time.timeSinceLevelLoad;
                m_rotT = 0f;
            }
        }
        else
        {
            // Zoom 0 is at the near point and 1 at the far point, so a positive scroll lowers
            // m_zoom. Example: a scroll of 0.01 at speed 20 over a 0.016 s frame moves the zoom by
            // 0.0032.
            m_zoom = Mathf.Clamp(m_zoom - scrollDelta * zoomSpeed * Time.deltaTime, _FAR_ZOOM, _NEAR_ZOOM);
            Vector3 pos = Vector3.Lerp(m_nearZoomPoint.position, m_farZoomPoint.position, m_zoom);

            m_camera.transform.position = pos;
           
            if (m_zoom == _NEAR_ZOOM || m_zoom == _FAR_ZOOM)
            {
                m_zoomState = ZoomState.ZOOM_NONE;
            }
        }
    }
    
    /// <summary>
    /// Rotates the camera based on when it is zoomed in and out.
    /// </summary>
    public void RotateCamera()
    {
        float rotationTime = m_rotationTime;
        // Any positive cinematic time overrides m_rotationTime, even outside cinematics, until
        // RotateDown sets it to 0.
        if (m_cinRotationTime > 0f)
        {
            rotationTime = m_cinRotationTime;
        }
        if (m_cameraState == CameraState.CINEMATIC || (m_cameraState == CameraState.OPENING_CINEMATIC && m_cinRotationTime != 0f))
        {
            if (m_zoom == 0)
            {
                SetCameraState(CameraState.ROTATE_DOWN);
                m_rotTime = Time.timeSinceLevelLoad;
                m_rotT = 0f;
            }
        }
        // Times are in milliseconds. Example: 600 ms takes 0.6 s to go from 0 to 1, so 0.3 s after
        // m_rotTime gives m_rotT = 0.5.
        float delta = (Time.timeSinceLevelLoad - m_rotTime) * 1000.0f / rotationTime;
        m_rotT = Mathf.Min(delta, 1.0f);

        if (m_cameraState == CameraState.ROTATE_DOWN)
        {
            RotateDown();
        }
        if (m_cameraState == CameraState.ROTATE_UP)
        {
            RotateUp();
        }

        // Euler z is kept from the current rotation, and x and y are overwritten every frame even
        // when no rotation is running.
        Vector3 euler = transform.rotation.eulerAngles;
        euler.x = m_rotX;
        euler.y = m_rotY;

        transform.rotation = Quaternion.Euler(euler);
    }

    /// <summary>
    /// Rotates the camera up.
    /// </summary>
    public void RotateUp()
    {
        m_rotX = Mathf.Lerp(m_maxXRotation, 0f, m_rotT);
        m_rotY = Mathf.Lerp(m_maxYRotation, 0f, m_rotT);
    }

    /// <summary>
    /// Rotates the camera down.
    /// </summary>
    public void RotateDown()
    {
        m_rotX = Mathf.Lerp(0f, m_maxXRotation, m_rotT);
        m_rotY = Mathf.Lerp(0f, m_maxYRotation, m_rotT);
        // This exact equality only holds once m_rotT has been capped at 1.
        if ((m_rotX == m_maxXRotation) && (m_rotY == m_maxYRotation))
        {
            if (m_cameraLastState == CameraState.OPENING_CINEMATIC)
            {
                SetCameraState(CameraState.OPENING_CINEMATIC_POI);
                SetPOIGameObjects();
                m_poiIndex = 0;
                // This starts the POI tour at index 0, so the map must give at least one POI.
                SetTarget(m_poi[m_poiIndex].transform);

                CNR_InputManager.m_stopInput = true;
            }
            else
            {
                m_cinRotationTime = 0f;
                m_canPause = true;
            }
        }
    }

    /// <summary>
    /// Bound the camera.  Interpolate between the two bounds.
    /// </summary>
    ///
    /// <param name="clampPosition">
    /// The outside clamp position.
    /// </param>
    ///
    /// <param name="lerpPosition">
    /// The inner clamp position.
    /// </param>
    private void Clamp(out Vector3 clampPosition, out Vector3 lerpPosition)
    {
        float extraPadding = 5f;

        // Calculations based on a topdown look
        Vector3 center = m_ground.collider.bounds.center;
        Vector3 extents = m_ground.collider.bounds.extents;

        // Clamp directly to outskirts when zoomed in all the way
        if (m_zoom > 0.95f)
        {
            extents *= 0.05f;
        }
        else
        {
            extents *= 1 - m_zoom;
        }

        Vector3 diff = transform.position - center;

        lerpPosition = transform.position;

        // Dividing the offset by its ratio moves the position back onto the edge of the box and
        // keeps the sign of the offset.
        float ratioX = Mathf.Abs(diff.x) / extents.x;
        if (ratioX > 1f)
        {
            lerpPosition.x = center.x + diff.x / ratioX;
        }

        float ratioZ = Mathf.Abs(diff.z) / extents.z;
        if (ratioZ > 1f)
        {
            lerpPosition.z = center.z + diff.z / ratioZ;
        }

        // Clamp slightly outside
        clampPosition = transform.position;

        // The outer box is 5 units larger, so a drag can overshoot the edge by that much before
        // MoveCamera eases it back to the inner bound.
        ratioX = Mathf.Abs(diff.x) / ( extents.x + extraPadding );
        if( ratioX > 1f )
        {
            clampPosition.x = center.x + diff.x / ratioX;
        }

        ratioZ = Mathf.Abs( diff.z ) / ( extents.z + extraPadding );
        if( ratioZ > 1f )
        {
            clampPosition.z = center.z + diff.z / ratioZ;
        }
    }

    private Vector3 PosOnPlane(Vector3 screenPos)
    {
        Ray ray = m_camera.ScreenPointToRay(screenPos);
        // The ray is intersected with the horizontal plane at the ground centre height. A ray
        // parallel to that plane would divide by zero.
        return ray.origin + ray.direction * ((m_ground.collider.bounds.center.y - ray.origin.y) / ray.direction.y);
    }

    /// <summary>
    /// Moves the camera.  Dragging the mouse, pinching, or using arrow keys will allow for movement.
    /// </summary>
    public void MoveCamera()
    {
        if (m_cameraState != CameraState.CINEMATIC &&
                m_cameraState != CameraState.OPENING_CINEMATIC &&
                m_cameraState != CameraState.OPENING_CINEMATIC_POI &&
                m_cameraState != CameraState.GOTO_PLAN)
        {
            //get drag 
            Vector3 drag = Vector3.zero;

            //mouse or single touch
            drag += InputSelection.Instance.GetSingleTouchDelta();

            //cancel movement while paths are active
            // This may or not be needed..  This only seems to be relevant for when choosing the Robber easily
            // Doesn't seem to be relevant for any other scenario
            if (Robber.PathInProgress)
            {
                drag = Vector3.zero;
            }

            // Disallow camera movement while playing event
            if( drag != Vector3.zero && IsAnimatingCutscene() == false )
            {
                // Convert to 3D camera drag, phase 1
                Vector3 origWorldPos = PosOnPlane(Input.mousePosition);
                // Convert to 3D camera drag, phase 2
                Vector3 newWorldPos = PosOnPlane(Input.mousePosition - drag);
                // Make sure to not shift height
                transform.position = newWorldPos + (transform.position - origWorldPos);

                // Compute drag
                Vector3 camMove = origWorldPos - newWorldPos;
                camMove.y = 0;

                // Only a drag longer than m_followThreshold (10) breaks follow mode, so small
                // jitter on a tap leaves follow on.
                if (drag.magnitude > m_followThreshold)
                {
                    m_followTarget = false;
                }
            }
        }

        MoveToTarget();

        Vector3 clampPosition;
        Vector3 lerpPosition;
        Clamp(out clampPosition, out lerpPosition);

        // The hard outer clamp runs every frame. Easing back to the inner bound starts only on
        // mouse release, and stops once within 0.1 squared distance (about 0.32 units).
        transform.position = clampPosition;

        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            if (transform.position != lerpPosition && !m_followTarget)
            {
                m_lerpBack = true;
            }
        }

        if ((transform.position - lerpPosition).sqrMagnitude < 0.1f)
        {
            m_lerpBack = false;
        }

        if (m_lerpBack)
        {
            // This lerps from the clamped position each frame by 3 × deltaTime, so the rig closes
            // a share of the remaining gap each frame.
            transform.position = Vector3.Lerp(clampPosition, lerpPosition, Time.deltaTime * 3.0f);
        }
    }

    /// <summary>
    /// Utility function used to animate the in-game camera
    /// </summary>
    public void MoveToTarget()
    {
        if (m_cameraState == CameraState.GOTO_PLAN)
        {
            Vector3 pos = transform.position;
            // GOTO_PLAN always moves to world x = 0 and z = 0, and the height is kept.
            pos.x = 0;
            pos.z = 0;

            m_curTransitionTime += Time.deltaTime;
            float t = m_curTransitionTime / m_transitionTime;
            transform.position = Vector3.Lerp(m_startPos, pos, t);

            // t is not clamped and goes slightly past 1 in the final frame, which Vector3.Lerp
            // caps.
            if (t > 1f)
            {
                GameObject scenery = GameObject.Find("Scenery");
                if (scenery)
                {
                    scenery.GetComponent<DoScaling>().Interp(false, 1.5f);
                }
                SetCameraState(CameraState.ROTATE_UP);
                m_rotTime = Time.timeSinceLevelLoad;
                m_rotT = 0f;

                //NOTE: need to reset this manually                    
                m_target = null;
            }
            return;
        }

        if( m_target == null )
        {
            return;
        }

        if (m_cameraState == CameraState.OPENING_CINEMATIC_POI)
        {
            Vector3 pos = transform.position;
            pos.x = m_target.position.x + m_offset;
            pos.z = m_target.position.z;

            m_curTransitionTime += Time.deltaTime;
            float t = m_curTransitionTime/m_transitionTime;

            transform.position = Vector3.Lerp(m_startPos, pos, t);

            if (t > 1f)
            {
                m_curPOIWaitTime += Time.deltaTime;
                if (m_curPOIWaitTime > m_poiWaitTime)
                {
                    m_poiIndex++;
                    // When the last POI is done the tour wraps back to the first one. It keeps
                    // looping until some other code changes the state.
                    if (m_poiIndex >= m_poi.Count)
                    {
                        m_poiIndex = 0;
                    }
                    SetTarget(m_poi[m_poiIndex].transform);
                    m_curPOIWaitTime = 0f;
                }
            }
        }
        else if (m_followTarget || m_cameraState == CameraState.CINEMATIC)
        {
            Vector3 pos = transform.position;
            pos.x = m_target.position.x;
            pos.z = m_target.position.z;

            // This is an exponential ease: each frame moves a share m_moveSpeed × deltaTime of the
            // remaining distance, so it never quite arrives.
            transform.position = Vector3.Lerp(transform.position, pos, m_moveSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Selects a target.
    /// </summary>
    private void SelectTarget()
    {
        if (m_cameraState == CameraState.PLAN)
        {
            return;
        }
        
        if (m_cameraState == CameraState.CINEMATIC ||
            m_cameraState == CameraState.OPENING_CINEMATIC ||
            m_cameraState == CameraState.OPENING_CINEMATIC_POI ||
            m_cameraState == CameraState.GOTO_PLAN)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Transform _transform = InputSelection.Instance.GetSelection(1).transform;

            if (_transform != null)
            {
                FollowTarget(_transform);
            }
        }
    }

    private void ActionCamTranform()
    {
        if (m_actionCamera && m_target != null)
        {
            Vector3 vec = m_target.position - m_lastActionPos;
            vec.Normalize();
            float rawAngle = Mathf.Atan2(-vec.z, vec.x);
            float angle = rawAngle * Mathf.Rad2Deg + 90;

            // The action camera steers the yaw limit toward the heading the target is moving in,
            // and starts over whenever that heading changes.
            m_maxYRotation = Mathf.Lerp(0f, angle, m_actionT);


            m_lastActionPos = m_target.position;

            if (angle != m_actionRot)
            {
                m_actionT = 0f;
            }
            else
            {
                m_actionT += Time.deltaTime * 5f;
            }
            m_actionRot = angle;

            Debug.Log("playerDrivingVect = " + vec);
            Debug.Log("rawAngle = " + rawAngle);
            Debug.Log("m_maxYRotation = " + m_maxYRotation);
        }
    }

    // Called in Editor Mode
    private void AutoUpdatePosition()
    {
        // Constrain the Editor Zoom Points
        ConstrainZoomPoints();

        // Determine the new camera position

        // Determine the distances of the two Zoom Points
        float distNear = Vector3.Distance(m_nearZoomPoint.position, m_farZoomPoint.position);
        float distCamFar = Vector3.Distance(m_camera.transform.position, m_farZoomPoint.position);
        float distCamNear = Vector3.Distance(m_camera.transform.position, m_nearZoomPoint.position);

        // Vector from near to far
        Vector3 vectorNearToFar = Vector3.Normalize(m_nearZoomPoint.position - m_farZoomPoint.position);

        // Calculate new position
        if (distCamNear > distNear)
        {
            m_camera.transform.position = m_farZoomPoint.position;
            return;
        }
        else if (distCamFar < distNear)
        {
            m_camera.transform.position = m_farZoomPoint.position + vectorNearToFar * distCamFar;
        }
        else
        {
            m_camera.transform.position = m_nearZoomPoint.position;
        }

        // Parent position to ground
        transform.position = m_ground.transform.position;
    }

    // Called in Editor Mode
    private void AutoPositionFarZoomPoint()
    {
        if (m_ground == null)
        {
            return;
        }
        // Parameters to determining Far Zoom Point        

        float fov = Camera.main.fieldOfView / 2f;

        // Give some padding so that the ground doesn't touch edges of screen
        float extent = m_ground.collider.bounds.extents.magnitude * m_padding;

        // The tangent of half the field of view, converted from degrees to the radians that Tan
        // takes.
        float tanHalfFov = Mathf.Tan(fov * Mathf.Deg2Rad);

        // Tan(theta) = opposite/adjacent
        // tanHalfFov = extent/distance
        // distance = extent/tanHalfFov
        Vector3 newFarZoomPos = Vector3.zero;
        newFarZoomPos.y = extent / tanHalfFov;

        transform.position = m_ground.collider.bounds.center;

        // Note: setting the position of the far zoom point this way
        // makes sure that the movement towards and away between the two zoom points is purely vertical
        // i.e. the camera doesn't veer in the planar direction when zooming in and out
        m_farZoomPoint.transform.position = transform.TransformPoint(newFarZoomPos);
    }

    // Constrain the Zoom Points so that they lie on this object's up axis
    private void ConstrainZoomPoints()
    {
        // Utility function used to constrain the points for viewing in editor mode

        // Assume you don't change the distance of the far point from the center base
        // Find both distances and base the other near point off this distance
        float distFar = Vector3.Distance(m_farZoomPoint.position, transform.position);
        float distNear = Vector3.Distance(m_nearZoomPoint.position, transform.position);

        // Both points keep their distance from the rig but are put back onto its up axis, so
        // zooming moves the camera only along that axis.
        m_nearZoomPoint.position = transform.position + transform.up * distNear;
        m_farZoomPoint.position = transform.position + transform.up * distFar;


        // Keep the camera looking straight down
        m_camera.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
    }

    /// <summary>
    /// Sets the camera state.
    /// </summary>
    ///
    /// <param name="state">
    /// The state.
    /// </param>
    private void SetCameraState(CameraState state)
    {
        // m_cameraLastState changes only on a real change. Direct writes to m_cameraState
        // elsewhere skip this and leave the last state as it was.
        if (state != m_cameraState)
        {
            m_cameraLastState = m_cameraState;
            m_cameraState = state;
        }
    }

    public void SetCinematicTarget(Transform target)
    {
        m_cinematicTarget = target;
    }

    public bool IsAnimatingCutscene()
    {
        return ( m_cameraLastState == CameraState.OPENING_CINEMATIC &&
                 m_cameraState != CameraState.PLAN &&
                 m_cameraState != CameraState.MOVE ) ||
               ( m_cameraState == CameraState.OPENING_CINEMATIC ||
                 m_cameraState == CameraState.OPENING_CINEMATIC_POI ||
                 m_cameraState == CameraState.ROTATE_UP ||
                 m_cameraState == CameraState.GOTO_PLAN ||
                 m_cameraState == CameraState.ZOOM_PLAN );
    }

    private void OnLevelWasLoaded()
    {
        sDisableCameraReferenceList.Clear();
    }

    public static bool IsPopupShowing()
    {
        bool retValue = false;

        if( sDisableCameraReferenceList.Count > 0 )
        {
            // A single lock held by an object named "PauseContent" counts as the pause screen and
            // not as a popup.
            retValue = !( sDisableCameraReferenceList.Count == 1 && sDisableCameraReferenceList[ 0 ].name == "PauseContent" );
        }

        return retValue;
    }
}
