/*
 * Places an edge-of-screen marker on the GUI camera that points toward an alarm node. Assigning
 * the node aims the camera focus and registers the node with the base tracker. Each frame the base
 * class's ShouldShow decides visibility and supplies a normalized position, which is mapped to GUI
 * units and used to rotate the arrow child.
 */
using UnityEngine;

public class AlarmNodeTracker : OffScreenTracker
{
    public GameObject m_AlarmNode
    {
        get { return m_hiddenAlarmNode; }
        set
        {
            if(guiCamera == null)
                guiCamera = GameObject.Find("GUICamera").GetComponent<Camera>();
            m_hiddenAlarmNode = value;

            GetComponent<GeneralPurposeCameraFocus>().target = value;

            Vector2 trackerOffset = new Vector2();
            // Converts the shared offsets to fractions of the GUI half-width and half-height; with
            // orthographicSize 5 and aspect 1.5, an offset of 0.75 becomes 0.1.
            trackerOffset.x = AccompliceTracker.m_leftRightOffset / (guiCamera.orthographicSize * guiCamera.aspect);
            trackerOffset.y = AccompliceTracker.m_topBottomOffset / guiCamera.orthographicSize;

            SetTracker(value, Camera.main, trackerOffset);
        }
    }

    // Use this for initialization
	private void Start () 
	{
        if(guiCamera == null)
            guiCamera = GameObject.Find("GUICamera").GetComponent<Camera>();
        
        screenSize.x = guiCamera.orthographicSize * guiCamera.aspect;
        screenSize.y = guiCamera.orthographicSize;
        screenSize *= 2.0f;

        // isShowing starts true, so this call gets past the early return and really hides
        // everything.
        SetVisibility(false);

	    if(m_AlarmNode)
	    {
	        Security_Building sb = m_AlarmNode.GetComponentInChildren<Security_Building>();
	        if (sb)
	        {
	            sb.nodeTracker = this;
	        }

	    }
	}
	
	// Update is called once per frame
	private void Update () 
	{
        base.Update();
        
        Vector3 offset;
        if(!ShouldShow(out offset))
        {
            SetVisibility(false);
            return;
        }
        
        SetVisibility(true);

        // Recentres the 0..1 position on the middle of the screen and scales it to full width; x =
        // 1 on a 15-unit-wide view lands at 7.5.
        offset -= new Vector3(0.5f, 0.5f, 0.0f);
        offset.x *= screenSize.x;
        offset.y *= screenSize.y;
        offset.z = 1; //slightly in front of the camera
        transform.localPosition = offset;
        
        float rotation = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
        // A target straight above gives an atan2 angle of 90°, so the arrow gets zero rotation.
        m_rotateThing.transform.localRotation = Quaternion.Euler(Vector3.up * (- rotation + 90));
    }

    private bool isShowing = true;

    public GameObject m_rotateThing;

    private Vector2 screenSize;

    private GameObject m_hiddenAlarmNode;

    private Camera guiCamera;
    
    private void SetVisibility(bool visible)
    {
        if (visible == isShowing) return;

        isShowing = visible;
        
        gameObject.renderer.enabled = isShowing;
        gameObject.collider.enabled = isShowing;
        // Only the renderers of direct children follow; deeper descendants are left as they are.
        for (int i = 0; i < gameObject.transform.childCount; ++i)
        {
            gameObject.transform.GetChild(i).gameObject.renderer.enabled = isShowing;
        }
    }
}
