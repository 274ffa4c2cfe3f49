/*
 * Draws a Vectrosity line whose segment widths animate. Make builds the line, either straight from
 * this object to targetObj or along a given point list, and sizes one width per segment. Each
 * frame, Update copies the LineStyle texture settings. Depending on mode, it then swings two
 * widths in opposite directions between minWidth and maxWidth, assigns them to segments in an
 * alternating or moving pattern, and passes them to SetWidths.
 */
using UnityEngine;
using Vectrosity;

public class PulsingLine : MonoBehaviour
{
    public enum Mode
    {
        NONE,
        PULSING,
        MOVING,
        BOTH
    }

    public LineStyle lineStyle;
    public GameObject targetObj;
    public float minWidth;
    public float maxWidth;
    public bool smoothWidth = true;
    public float pulseSpeed = 0.2f;
    public int numPoints = 10;
    public Mode mode = Mode.BOTH;

    private VectorLine line;
    private Vector3[] points;
    private float[] widths;
    private Color[] colors;
    private bool pulse;
    /// <summary>
    /// Marks which segments the moving pattern widens; advanced every fifth Update and wrapped back
    /// to 0 at numPoints.
    /// </summary>
    private int pulsePointOffset;
    private int counter;
    private int pointSpace = 3;

    /// <summary>
    /// The two widths traded between segments; Make sets firstWidth to maxWidth and secondWidth to
    /// minWidth.
    /// </summary>
    private float firstWidth;
    private float secondWidth;

    public void ChangeMaterial(Material lineMat)
    {
        if (line != null)
        {
            line.material = lineMat;
        }
    }

    public void Make(System.Collections.Generic.List<UnityEngine.Vector3> points)
    {
        if (lineStyle == null)
        {
            Debug.Log("Pulsing line style is null");
        }

        if (line != null)
        {
            VectorLine.Destroy(ref line);
        }

        UnityEngine.Vector3[] newPoints = points.ToArray();
        // numPoints takes the list size so Update's loops and the widths array match this line.
        numPoints = points.Count;

        line = lineStyle.MakeLine(name, newPoints);
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.name.Contains("Vectrosity"))
            {
                VectorLine.SetCamera(cam);
            }
        }

        line.layer = LayerMask.NameToLayer("NavNodes");

        firstWidth = maxWidth;
        secondWidth = minWidth;

        // A continuous line of n points has n - 1 segments, one width each.
        widths = new float[numPoints - 1];

        line.Draw3DAuto();
    }

    public void Make()
    {
        if (lineStyle == null)
        {
            Debug.Log("Pulsing line style is null");
        }

        if (targetObj == null)
        {
            Debug.Log("Pulsing line target is null");
        }

        if (line != null)
        {
            VectorLine.Destroy(ref line);
        }

        points = new Vector3[numPoints];
        points[0] = gameObject.transform.position;
        points[numPoints - 1] = targetObj.transform.position;

        // init start to target
        for (int i = 1; i < numPoints - 1; i++)
        {
            // Interior points lie on the straight start-to-target segment at fraction i /
            // numPoints.
            float ratio = (float)i / (float)numPoints;
            points[i] = (1.0f - ratio) * points[0] + ratio * points[numPoints - 1];
        }

        line = lineStyle.MakeLine(name, points);
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.name.Contains("Vectrosity"))
            {
                VectorLine.SetCamera(cam);
            }
        }

        line.layer = LayerMask.NameToLayer("NavNodes");

        firstWidth = maxWidth;
        secondWidth = minWidth;

        widths = new float[numPoints - 1];

        line.Draw3DAuto();

        Debug.Log("Created pulsing line");
    }

    // Update is called once per frame
    void Update()
    {
        if (line == null)
        {
            return;
        }

        // Reapplied every frame so the scrolling LineStyle.textureOffset shows on this line.
        line.continuousTexture = lineStyle.continuousTex;
        line.SetTextureScale(lineStyle.textureScale, lineStyle.textureOffset);

        if (mode == Mode.NONE)
        {
            return;
        }

        if (mode == Mode.BOTH || mode == Mode.PULSING)
        {
            // pulseSpeed is applied per frame, not per second; with min 1, max 3 and speed 0.2 the
            // widths reach the bounds after about 10 frames and the direction flips.
            if (pulse)
            {
                firstWidth += pulseSpeed;
                secondWidth -= pulseSpeed;

                if (firstWidth >= maxWidth || secondWidth <= minWidth)
                {
                    pulse = false;
                }
            }
            else
            {
                firstWidth -= pulseSpeed;
                secondWidth += pulseSpeed;

                if (secondWidth >= maxWidth || firstWidth <= minWidth)
                {
                    pulse = true;
                }
            }
        }

        if (mode == Mode.BOTH || mode == Mode.PULSING)
        {
            // init alternating points
            for (int i = 0; i < numPoints - 1; i += 2)
            {
                widths[i] = secondWidth;
            }

            // init other alternating points
            for (int i = 1; i < numPoints - 1; i += 2)
            {
                widths[i] = firstWidth;
            }
        }

        if (mode == Mode.MOVING || mode == Mode.BOTH)
        {
            // In BOTH this overwrites the alternating pattern: every third segment from
            // pulsePointOffset % 3 gets firstWidth, so offset 1 widens segments 1, 4, 7. In MOVING
            // the widths stay at maxWidth and minWidth, because the pulse step is skipped.
            for (int i = 0; i < numPoints - 1; i++)
            {
                if ((i % pointSpace) == (pulsePointOffset % pointSpace))
                {
                    widths[i] = firstWidth;
                }
                else
                {
                    widths[i] = secondWidth;
                }
            }

            // counter starts at 0, so the offset advances on the first call and then on every
            // fifth.
            if (counter % 5 == 0)
            {
                pulsePointOffset++;
                if (pulsePointOffset == numPoints)
                {
                    pulsePointOffset = 0;
                }
            }

            counter++;
        }

        line.SetWidths(widths);
        line.smoothWidth = smoothWidth;
    }

    void OnDestroy()
    {
        if (line != null)
        {
            VectorLine.Destroy(ref line);
        }
    }
}
