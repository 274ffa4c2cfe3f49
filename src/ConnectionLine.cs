/*
 * Draws an animated, elbow-shaped Vectrosity line from a start object to a target while that start
 * object is selected, and erases it on deselection. Start registers the component with the
 * LineController on the "ConnectionManager" object. That controller pushes styling in through
 * SetAttributes and then, every frame, calls Select or Deselect followed by UpdateLine. Select
 * builds the points and sets PREPARING. UpdateLine then steps the status from PREPARING through
 * DRAWING to DONE, revealing one more point per call, or from ERASING through ERASED back to
 * INACTIVE, destroying the line.
 */
using UnityEngine;
using Vectrosity;

public class ConnectionLine : MonoBehaviour
{
	public GameObject startObject;
    public float midPointRatio = 0.5f;
    public string m_lineLayer = "FG";
    public bool useGUICamera = true;

    /// <summary>
    /// Point count built by Select from speed; drawing counts as finished once pointsToDraw reaches
    /// it.
    /// </summary>
    private int totalPoints;
    /// <summary>
    /// Grows by one per UpdateLine call while DRAWING and is reset to 0 on erase or destroy.
    /// </summary>
    private int pointsToDraw;

    private VectorLine line;

    private float lineWidth = 1.0f;
    private Joins joinsType = Joins.Weld;
    /// <summary>
    /// Clamped to 0..100 in Select; a higher value gives fewer points, and since one point is
    /// revealed per update the line finishes sooner.
    /// </summary>
    private int speed = 50;	// higher number = faster rate
    private Vector3 startOffset = new Vector3(0, 0, 0);
    private Vector3 endOffset = new Vector3(0, 0, 0);

    private Status status;

    private Material lineMaterial;
    /// <summary>
    /// time holds the wait set by SetAttributes; countdown is the running copy that UpdatePreparing
    /// decrements and refills from time.
    /// </summary>
    private float time;
    private float countdown;
    private float radiusOffset;
    /// <summary>
    /// Unoffset end positions cached by Select; UpdatePreparing compares them with live positions
    /// to detect movement.
    /// </summary>
    private Vector3 startPosNoOffset;
    private Vector3 targetPosNoOffset;

    private string boroughSelectSound = "sx_map_button_location_01";
    private string levelSelectSound = "sx_map_button_missiondetails_01";
    private bool isBorough = true;

    public enum Status
    {
        INACTIVE,
        PREPARING,
        DRAWING,
        DONE,
        ERASING,
        ERASED
    }

    /// <summary>
    /// Uses the start position cached by the last Select, so it does not follow the start object
    /// until Select runs again.
    /// </summary>
    public Vector3 GetStartPos()
    {
        return (startPosNoOffset + startOffset);
    }

    public Status GetStatus()
    {
        return status;
    }

    public void SetAttributes(Material material, float width, Joins joins, float texScale, int drawSpeed, Vector3 startOff, Vector3 endOff, float waitTime, float radiusOff)
    {
        lineMaterial = material;
        lineWidth = width;
        joinsType = joins;
        speed = drawSpeed;
        startOffset = startOff;
        endOffset = endOff;
        countdown = time = waitTime;
        radiusOffset = radiusOff;
        // A tag containing "BOROUGH" picks the borough sound and keeps the wait countdown; other
        // lines start drawing at once.
        if (gameObject.tag.Contains("BOROUGH"))
        {
            isBorough = true;
        }
        else
        {
            isBorough = false;
        }
    }

    public void Hide()
    {
        // The flag is written only when it changes; LineController calls Hide or Show on every
        // line each frame.
        if (line != null && line.active)
        {
            line.active = false;
        }
    }

    public void Show()
    {
        if (line != null && !line.active)
        {
            line.active = true;
        }
    }

    void Start()
    {
        GameObject controller = GameObject.Find("ConnectionManager");
        if (controller)
        {
            LineController lc = controller.GetComponent<LineController>();
            if (lc)
            {
                lc.AddLine(this);
            }
        }
    }

    #region public GameObject outlineObject;
    public GameObject outlineObject;
    public GameObject centerPos;
    #endregion
    public void Awake()
    {
        // hide outline object on start
        if (outlineObject)
        {
            outlineObject.SetActive(false);
        }

        if (!startObject)
        {
            startObject = gameObject;
        }
    }

    #region public void Select()
    public void Select(GameObject targetObj)
    {
        // Repeat calls while showing do nothing; a call while erasing only returns to PREPARING,
        // so UpdatePreparing resumes with the existing line instead of building a new one.
        if (status == Status.PREPARING || status == Status.DRAWING || status == Status.DONE)
        {
            return;
        }
        else if (status == Status.ERASING || status == Status.ERASED)
        {
            status = Status.PREPARING;
            return;
        }
        status = Status.PREPARING;

        if (targetObj == null)
        {
            return;
        }

        // make new line
        if (speed < 0)
        {
            speed = 0;
        }
        else if (speed > 100)
        {
            speed = 100;
        }

        // totalPoints runs from 203 (speed 0) down to 3 (speed 100) and is always odd; speed 50
        // gives 103 points with midIndex 51, so each half has 51 segments.
        totalPoints = 203 - speed * 2;

        int midIndex = totalPoints / 2;

        startPosNoOffset = StartPoint();
        Vector3 startPos = startPosNoOffset + startOffset;
        targetPosNoOffset = targetObj.transform.position;
		Vector3 targetPos = targetPosNoOffset + endOffset;
		
        // The midpoint copies the target's y and z, so the first half changes y and z and the
        // second half runs along x only.
        Vector3 midPos = GetMidPoint(startPos, targetPos);
        Vector3 offset = CalculateOffset(radiusOffset, startPos, midPos);
        // The offset is measured from the unshifted start toward the midpoint, so radiusOffset 2
        // moves only the first point 2 units along that direction.
        startPos += offset;

        Vector3[] points = new Vector3[totalPoints];

        points[0] = startPos;
        points[midIndex] = midPos;
        points[totalPoints - 1] = targetPos;

        // init start to mid
        for (int i = 1; i < midIndex; i++)
        {
            float ratio = (float) i / (float) midIndex;
            points[i] = ratio * points[midIndex] + (1.0f - ratio) * points[0];
        }

        // init mid to end
        for (int i = midIndex + 1; i < totalPoints - 1; i++)
        {
            float ratio = (float) (i - midIndex) / (float) midIndex;
            points[i] = ratio * points[totalPoints - 1] + (1.0f - ratio) * points[midIndex];
        }

        if (line == null)
        {
            line = new VectorLine(name, points, lineMaterial, lineWidth, LineType.Continuous, joinsType);
        }
        else
        {
            line.Resize(points);
        }
   
        // Only a camera named exactly "GUICamera" is used; if none exists, the previously set
        // camera stays.
        if (useGUICamera)
        {
            foreach (Camera cam in Camera.allCameras)
            {
                if (cam.name == "GUICamera")
                {
                    VectorLine.SetCamera(cam);
                    break;
                }
            }
        }
        else
        {
            VectorLine.SetCamera(Camera.mainCamera);
        }
		        
		if(outlineObject)
		{
			outlineObject.SetActive(true);
		}
        
		line.layer = LayerMask.NameToLayer(m_lineLayer);
        line.drawEnd = pointsToDraw;
        line.Draw3DAuto();

        if (isBorough)
        {
            GameManager.PlaySound(boroughSelectSound);
        }
        else
        {
            GameManager.PlaySound(levelSelectSound);
        }
    }
    #endregion

    #region public void Deselect()
    public void Deselect()
    {
		
        if (status == Status.INACTIVE || status == Status.ERASED)
        {
            return;
        }
        status = Status.ERASING;
        
		if(outlineObject)
		{
			outlineObject.SetActive(false);
		}
    }
    #endregion

    #region public void UpdateLine()
    public void UpdateLine(GameObject targetObj)
    {
        switch (status)
        {
            case Status.DRAWING:
                UpdateDrawing();
                break;

            case Status.ERASING:
                UpdateErasing();
                break;

            case Status.ERASED:
                UpdateDestroy();
                break;

            case Status.PREPARING:
                UpdatePreparing(targetObj);
                break;
        }
    }

    private void UpdatePreparing(GameObject targetObject)
    {
        // non-borough lines start drawing without waiting
        if (!isBorough)
        {
            countdown = 0.0f;
        }
        countdown -= Time.deltaTime;

        // Moved ends reset status to INACTIVE so Select passes its guard and rebuilds; the
        // countdown check below can still switch to DRAWING on this same call.
        if (startPosNoOffset != StartPoint() || targetPosNoOffset != targetObject.transform.position)
        {
            status = Status.INACTIVE;
            Select(targetObject);
        }

        if (countdown <= 0.0f)
        {
            status = Status.DRAWING;
            countdown = time;
        }

    }

    private void UpdateDrawing()
    {
        // One point per call, so a 103-point line needs 103 calls to reach DONE.
        pointsToDraw++;
        line.drawEnd = pointsToDraw;
        if (pointsToDraw >= totalPoints)
        {
            status = Status.DONE;
        }
    }

    private void UpdateErasing()
    {
        // drawEnd drops to 0 in one call, so the line is ERASED on the first erasing update.
        pointsToDraw = 0;
        line.drawEnd = pointsToDraw;
        if (pointsToDraw <= 0)
        {
            status = Status.ERASED;
        }
    }

    private void UpdateDestroy()
    {
        VectorLine.Destroy(ref line);
        status = Status.INACTIVE;
    }
    #endregion

    /// <summary>
    /// Tears the line down at once, skipping ERASING and ERASED; LineController.EraseAllLines uses
    /// it.
    /// </summary>
    public void DestroyLine()
    {
        if (line != null && status != Status.INACTIVE)
        {
            pointsToDraw = 0;
            line.drawEnd = pointsToDraw;
            VectorLine.Destroy(ref line);
            line = null;
            status = Status.INACTIVE;
        }
    }

    /// <summary>
    /// Only x is blended: start x 0, end x 10 and ratio 0.5 give mid x 5, with y and z taken from
    /// the end.
    /// </summary>
    private Vector3 GetMidPoint(Vector3 start, Vector3 end)
    {
        Vector3 mid;
        mid.x = start.x * (1.0f - midPointRatio) + end.x * midPointRatio;
        mid.y = end.y;
        mid.z = end.z;
        return mid;
    }

    // The start object's renderer centre, or its position when it has no renderer.
    private Vector3 StartPoint()
    {
        if (startObject.renderer)
        {
            return startObject.renderer.bounds.center;
        }
        return startObject.transform.position;
    }

    private Vector3 CalculateOffset(float radiusOff, Vector3 start, Vector3 end)
    {
        return (end - start).normalized * radiusOff;
    }
}
