/*
 * Draws, once at Start, a circle around this object and a straight line to each reward mission
 * object that MissionManager lists under this object's name. Each line begins offsetLength from
 * this centre and stops the same distance short of the mission object, so it meets the circle.
 * Every line and the circle are put on the GUI layer and parented to this object.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class MissionLine : MonoBehaviour
{
    public LineStyle lineStyle;

    private List<VectorLine> rewardLines;
    private VectorLine circle;

    // Use this for initialization
    void Start()
    {
        rewardLines = new List<VectorLine>();

        string[] missions = MissionManager.Get().GetRewardMissions(this.name);

        Vector3 startPos = gameObject.transform.position;
        Vector3 circleCenter = startPos;

        float offsetLength = 1.0f;
        if (gameObject.renderer)
        {
            // A renderer half-width of 2 gives a radius of 2.4; without a renderer the radius is
            // 1.
            offsetLength = gameObject.renderer.bounds.extents.x * 1.2f;
        }

        int layer = LayerMask.NameToLayer("GUI");

        foreach (string missionName in missions)
        {
            GameObject go = GameObject.Find(missionName);
            // Missions with no object of that name get no line.
            if (go)
            {
                Vector3 direction = (go.transform.position - startPos).normalized;

                Vector3[] points = new Vector3[2];
                points[0] = startPos + (direction * offsetLength);
                points[1] = go.transform.position - (direction * offsetLength);
                rewardLines.Add(lineStyle.MakeLine("Line" + this.name + "To" + missionName, points));
            }
        }

        foreach (VectorLine vl in rewardLines)
        {
            vl.layer = layer;
            vl.vectorObject.transform.parent = gameObject.transform;
            vl.Draw3D();
        }

        // The 30-element array only sets the point count; MakeCircle fills in the positions.
        circle = lineStyle.MakeLine("Circle" + this.name, new Vector3[30], LineType.Continuous);
        circle.MakeCircle(circleCenter, offsetLength);
        circle.layer = layer;
        circle.vectorObject.transform.parent = gameObject.transform;
        circle.Draw3D();
    }
}
