/*
 * Draws every cop's navigation route as one discrete Vectrosity line. Start collects the Navigator
 * of each object tagged "COP". The first Update that finds a LineStyle assigned calls
 * MakeAllLines, which walks consecutive node pairs of each route, drops segments already kept in
 * either direction and hands the endpoint pairs to LineStyle.MakeLine. The static lineMade flag is
 * shared by all instances, so once one instance builds its line the others skip building until a
 * Start resets the flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class CopPathRenderer : MonoBehaviour
{
    public LineStyle lineStyle;

    private VectorLine navLine;
    private static bool lineMade = false;
    /// <summary>
    /// Every segment sits 0.05 units below its nodes on y.
    /// </summary>
    private Vector3 offset = new Vector3(0, -0.05f, 0);

    private struct LineSegment
    {
        public Vector3 start;
        public Vector3 end;

        /// <summary>
        /// A segment and its reverse count as equal, so routes using A-B and B-A draw it once.
        /// </summary>
        public bool IsEqual(LineSegment other)
        {
            if (this.start == other.start && this.end == other.end)
            {
                return true;
            }
            else if (this.start == other.end && this.end == other.start)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    private List<Navigator> allCops = new List<Navigator>();

    // Use this for initialization
    void Start()
    {
        GameObject[] copObjs = GameObject.FindGameObjectsWithTag("COP");
        foreach (GameObject cop in copObjs)
        {
            if (cop)
            {
                // GetComponent gives null for a COP object without a Navigator; MakeAllLines skips
                // such entries.
                allCops.Add(cop.GetComponent<Navigator>());
            }
        }

        lineMade = false;
    }

    // Update is called once per frame
    void Update()
    {
        // MakeAllLines sets lineMade, and this block then applies the style's texture scale and
        // offset and draws again, all within one Update.
        if (!lineMade && lineStyle)
        {
            MakeAllLines();

            if (navLine != null)
            {
                navLine.SetTextureScale(lineStyle.textureScale, lineStyle.textureOffset);

                foreach (Camera cam in Camera.allCameras)
                {
                    if (cam.name.Contains("Vectrosity"))
                    {
                        VectorLine.SetCamera(cam);
                    }
                }

                navLine.layer = LayerMask.NameToLayer("NavNodes");
                navLine.depth = 0;
                navLine.Draw3D();
            }
        }
    }

    void Awake()
    {
    }

    void MakeAllLines()
    {
        List<LineSegment> lines = new List<LineSegment>();
        foreach (Navigator cop in allCops)
        {
            if (!cop)
            {
                continue;
            }

            List<NavNode> navNodeList = cop.GetNavNodeList();
            for (int i = 0; i < navNodeList.Count - 1; i++)
            {
                LineSegment seg;
                seg.start = navNodeList[i].transform.position + offset;
                seg.end = navNodeList[i + 1].transform.position + offset;

                bool skip = false;
                // Each new segment is compared with all kept ones, so cost grows with the square
                // of the segment count.
                foreach (LineSegment otherLine in lines)
                {
                    if (seg.IsEqual(otherLine))
                    {
                        skip = true;
                        break;
                    }
                }

                if (!skip)
                {
                    lines.Add(seg);
                }
            }
        }

        // Discrete lines take points in pairs, each pair a separate segment: segment i uses
        // indices 2i and 2i+1.
        Vector3[] points = new Vector3[lines.Count * 2];
        for (int i = 0; i < lines.Count; i++)
        {
            points[(i * 2)] = lines[i].start;
            points[(i * 2) + 1] = lines[i].end;
        }

        navLine = lineStyle.MakeLine(name, points, LineType.Discrete);

        // No break, so each camera whose name contains "Vectrosity" is passed in turn.
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.name.Contains("Vectrosity"))
            {
                VectorLine.SetCamera(cam);
            }
        }

        navLine.layer = LayerMask.NameToLayer("NavNodes");
        navLine.depth = 0;
        navLine.Draw3D();
        
        lineMade = true;
    }

    void OnDestroy()
    {
        VectorLine.Destroy(ref navLine);
    }
}
