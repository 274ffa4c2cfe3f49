/*
 * Owns the registered ConnectionLines and decides each frame which one is selected from where the
 * selection ring sits. AddLine registers a line and copies this component's settings into it.
 * Update looks for a line whose start point lies on the ring and stores that start object in the
 * static selectedObject. It then calls Select on the matching line and Deselect on the rest before
 * UpdateLine animates each one. The static selectBoroughs and delay fields choose which tag may be
 * picked and hold off new picks.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class LineController : MonoBehaviour
{
    public Material lineMaterial;
    public float waitTime;
    public float radiusOffset;
    public bool hideLines;
    public GameObject selectionRing;

    private	List<ConnectionLine>	connectionLines;

    public float lineWidth = 1.0f;
    public Joins joinsType = Joins.Weld;
    public float textureScale = 1.0f;
    public int speed = 50;	// higher number = faster rate
    public Vector3 startOffset = new Vector3(0, 0, 0);
    public Vector3 endOffset = new Vector3(0, 0, 0);
    /// <summary>
    /// True lets "SELECT_BOROUGH" lines take the selection, false "SELECT_LEVEL_ICON" lines; Start
    /// resets it to true.
    /// </summary>
    public static bool selectBoroughs = true;

    public static GameObject selectedObject;
    /// <summary>
    /// Seconds before the ring may pick a new line; any value at or below 0 allows picking, so -1
    /// means no delay.
    /// </summary>
    public static float delay = -1.0f;
    /// <summary>
    /// Compared with squared distance, so the ring counts as on a start point within about 0.0316
    /// units.
    /// </summary>
    private static float epsilon = 0.001f;
    public GameObject targetObj;

    // Use this for initialization
    void Start()
    {
        selectBoroughs = true;
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.name.Contains("GUI"))
            {
                VectorLine.SetCamera3D(cam);
                break;
            }
        }
    }

    public void AddLine(ConnectionLine line)
    {
        if (connectionLines == null)
        {
            connectionLines = new List<ConnectionLine>();
        }

        if (!connectionLines.Contains(line))
        {
            connectionLines.Add(line);
        }

		// The layer is forced to "GUI" before the settings are copied in.
		line.m_lineLayer = "GUI";
        line.SetAttributes(lineMaterial, lineWidth, joinsType, textureScale, speed, startOffset, endOffset, waitTime, radiusOffset);
    }

    void Update()
    {
        if (selectionRing == null)
        {
            return;
        }

        Vector3 ringPos = selectionRing.transform.position;

        if (delay > 0.0f)
        {
            delay -= Time.deltaTime;
        }

        // find distance between ring position and connection line startObjects
        if (connectionLines == null)
        {
            return;
        }

        foreach (ConnectionLine cLine in connectionLines)
        {
            if (cLine == null)
            {
                continue;
            }

            // Same rule as ConnectionLine.StartPoint: renderer bounds centre when present,
            // otherwise transform position.
            Vector3 lineStart = cLine.startObject.transform.position;

            if (cLine.startObject.renderer)
            {
                lineStart = cLine.startObject.renderer.bounds.center;
            }

            float distanceSquared = (ringPos - lineStart).sqrMagnitude;
            // When several matching lines sit under the ring, the last in list order wins, since
            // each match overwrites selectedObject.
            if (distanceSquared < epsilon && delay <= 0.0f)
            {
                // special case
                if ((cLine.gameObject.tag == "SELECT_BOROUGH" && selectBoroughs) || (cLine.gameObject.tag == "SELECT_LEVEL_ICON" && !selectBoroughs))
                {
                    // there should only be one border inside the ring at a time
                    selectedObject = cLine.startObject;
                }
            }

            // Runs every frame for every line; status checks in Select and Deselect make repeats
            // do nothing until selectedObject changes.
            if (cLine.startObject == selectedObject)
            {
                cLine.Select(targetObj);
            }
            else
            {
                cLine.Deselect();
            }

            cLine.UpdateLine(targetObj);

            if (hideLines)
            {
                cLine.Hide();
            }
            else
            {
                cLine.Show();
            }
        }
    }

    /// <summary>
    /// Starts erasing every line; with selectedObject cleared, a line is reselected only when the
    /// ring again lands on a matching start point.
    /// </summary>
    public void DeselectAllLines()
    {
        foreach (ConnectionLine cLine in connectionLines)
        {
            if (cLine)
            {
                cLine.Deselect();
            }
        }
        selectedObject = null;
    }

    /// <summary>
    /// Unlike DeselectAllLines, each line is destroyed at once through DestroyLine.
    /// </summary>
    public void EraseAllLines()
    {
        foreach (ConnectionLine cLine in connectionLines)
        {
            if (cLine)
            {
                cLine.DestroyLine();
            }
        }
        selectedObject = null;
    }

    /// <summary>
    /// Returns the first registered line whose GameObject has this name, or null.
    /// </summary>
    public ConnectionLine GetLine(string name)
    {
        foreach (ConnectionLine cLine in connectionLines)
        {
            if (cLine && cLine.gameObject.name == name)
            {
                return cLine;
            }
        }
        return null;
    }
}
