/*
 * A camera controller component that registers itself as a static instance in Awake and keeps its
 * zoom points, rotation limits, speeds, points of interest and state enum as fields. Because of
 * ExecuteInEditMode, Awake also runs in the editor, so Instance can be set outside play mode.
 * Clamp writes zero vectors to both outputs, Initialized returns false, and the POI comparer
 * treats every pair as equal. Most public methods return without changing any state.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WiiUTVCameraSystem : MonoBehaviour 
{
	/// <summary>
	/// A separate flag from CameraSystem.AllowMovement, which InputAction switches; nothing shown
	/// reads or writes this one.
	/// </summary>
	public static bool AllowMovement = true;

	public enum CameraState
	{
		OPENING_CINEMATIC = 0,
		OPENING_CINEMATIC_POI,
        GOTO_PLAN,

		PLAN,

        MOVE,
        ROTATE_UP,
        ROTATE_DOWN,

        CINEMATIC
    }
     
    #region My Variables
	
	public UnityEngine.Camera m_camera;
	
	public UnityEngine.Transform m_target;
	private UnityEngine.Transform m_cinematicTarget;
	
	public UnityEngine.Transform m_farZoomPoint;
	public UnityEngine.Transform m_nearZoomPoint;
	
	public UnityEngine.Camera m_vecCamera;
	
	public UnityEngine.Transform m_vecFarZoomPoint;
	public UnityEngine.Transform m_vecNearZoomPoint;

    public CameraState m_cameraState = CameraState.PLAN;
    public CameraState m_cameraLastState = CameraState.PLAN;
    public float m_cinRotationTime = 600;
	public float m_rotationTime = 100;
	public float m_maxXRotation = 35;
	public float m_maxYRotation = 35;
	
	public float m_zoomSpeed = 50;
	public float m_moveSpeed = 1;


    private float m_zoom = 1;
	private float m_rotY = 0;
	private float m_rotX = 0;
	private float m_rotT = 0;
	
	private float m_followThreshold = 10;// unity units
	private float m_rotTime = 1;
	
	private bool m_followTarget = false;

    private bool m_canPause = true;

    private Vector3 m_lastActionPos = new Vector3();
	
	private bool m_lerpBack = false;
	
	private bool m_actionCamera = false;
	public float m_padding = 5;
	private float m_actionT = 0;
	private float m_actionRot = 0;
	private GameObject m_ground;
	
	/// <summary>
	/// Holds the component whose Awake ran last, so with several instances the final one wins.
	/// </summary>
	static WiiUTVCameraSystem m_instance;

    private List < GameObject > m_poi = new List<GameObject>();
    private int m_poiIndex = 0;
    private float m_poiWaitTime = 1;
    private float m_curPOIWaitTime = 0;
    private Vector3 m_startPos = Vector3.zero;
    public float m_transitionTime = 2;
    private float m_curTransitionTime = 0;
	private float m_offset = 0;
	
	#endregion

	void Awake()
	{
		m_instance = this;
	}

	void Start()
	{

	}

	void SetPOIGameObjects()
	{

    }

    /// <summary>
    /// Returning 0 makes every pair compare equal, so a sort with this comparer leaves no defined
    /// order.
    /// </summary>
    int SortPOIObjects(GameObject y, GameObject x)
    {
        return 0;
    }

    public void GoToPlanCamera()
    {

    }
	
	void Update () 
	{
	}

	void OnResume1()
	{
	}

	bool Initialized()
	{
		return false;
	}

	
	public void SetToCinematicState()
	{
    }
	
	public void SetTarget(Transform target)
	{
	}
	
	
	public void FollowTarget()
	{
	}
	
	public void FollowTarget(Transform target)
	{
	}
	
	public void StopFollowingTarget()
	{
	}
	
	public void SnapToTarget()
	{
	}
	
	public void SnapToTarget(Transform target)
	{
	}
	
	
	public void ZoomCamera()
	{
	}
	
	public void RotateCamera()
	{
	}

    public void RotateUp()
    {
    }

    public void RotateDown()
    {
    }

    /// <summary>
    /// The out parameters must be assigned, and here both are always Vector3.zero.
    /// </summary>
    private void Clamp(out Vector3 clampPosition, out Vector3 lerpPosition)
    {
        clampPosition = Vector3.zero;
        lerpPosition = Vector3.zero;
    }
	
	public void MoveCamera()
	{
	}

    public void MoveToTarget()
    {
    }
	
	void SelectTarget()
	{
	}
	
	void ActionCamTranform()
	{
   }

	private void AutoUpdatePosition()
	{
	}
	
	private void AutoPositionFarZoomPoint()
	{
	}

    private void ConstrainZoomPoints()
    {
    }

    /// <summary>
    /// Null until some instance's Awake has run.
    /// </summary>
    public static WiiUTVCameraSystem Instance
	{
		get
		{
			return m_instance;
		}
	}

    private void SetCameraState(WiiUTVCameraSystem.CameraState state)
    {
    }

    public void SetCinematicTarget(Transform target)
    {
    }
}
