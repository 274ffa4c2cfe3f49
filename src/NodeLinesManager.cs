using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Utility to connect all scene lines and create a grid
/// </summary>
public class NodeLinesManager : EditBlock {
    [HideInInspector]
    public LevelBuilder levelBuilder;
    [HideInInspector]
    public GameObject lineBox;
    [HideInInspector]
    public Material nodeLineMat;
    [HideInInspector]
    public Material bankLineMat;
    [HideInInspector]
    public Material copLineMat;

    /// <summary>
    /// Serialized so the line list survives editor reloads.
    /// </summary>
    [SerializeField]
    private List<VectorLine> activeLines = new List<VectorLine>();
    private float width = 5.0f;

    public override void Create() {
        lineBox = new GameObject("LineBox");
        lineBox.transform.parent = transform;

        base.Create();
    }

    protected override void Run() {
        // 3D lines face the camera they were drawn for, so they are redrawn as the scene view moves
        foreach (VectorLine line in activeLines) {
            line.Draw3D();
        }
    }

    public override void Demolish() {
        ClearLines();

        base.Demolish();
    }

    /// <summary>
    /// Replaces the drawn lines: one a link between two nodes, one from each bank to each of its alarms,
    /// one along each cop's route.
    /// </summary>
    public void UpdateLines(GameObject nodesContainer, GameObject actorsContainer) {
        ClearLines();

        List<NavNode> drawn = new List<NavNode>();
        foreach (NavNode node in nodesContainer.GetComponentsInChildren<NavNode>()) {
            drawn.Add(node);
            foreach (GameObject adjNodeObj in node.NodeObjects) {
                // each link is drawn once, from the node met first
                if (adjNodeObj && !drawn.Contains(adjNodeObj.GetComponent<NavNode>())) {
                    AddLine("NodeLine", nodeLineMat, node.transform.position, adjNodeObj.transform.position);
                }
            }
        }

        foreach (Bank_Building bank in nodesContainer.GetComponentsInChildren<Bank_Building>()) {
            foreach (Security_Building alarm in bank.alarmBuildings) {
                if (alarm) {
                    AddLine("BankLine", bankLineMat, bank.transform.position, alarm.transform.position);
                }
            }
        }

        foreach (Cop cop in actorsContainer.GetComponentsInChildren<Cop>()) {
            List<Vector3> route = new List<Vector3>();
            foreach (GameObject routeNode in cop.GetComponent<Navigator>().NavNodeObjList) {
                if (routeNode) {
                    route.Add(routeNode.transform.position);
                }
            }
            if (route.Count > 1) {
                AddLine("CopLine", copLineMat, route.ToArray());
            }
        }
    }

    private void AddLine(string name, Material material, params Vector3[] points) {
        VectorLine line = new VectorLine(name, points, material, width, LineType.Continuous, Joins.Weld);
        line.vectorObject.transform.parent = lineBox.transform;
        line.Draw3D();
        activeLines.Add(line);
    }

    private void ClearLines() {
        for (int i = 0; i < activeLines.Count; i++) {
            VectorLine line = activeLines[i];
            VectorLine.Destroy(ref line);
        }
        activeLines.Clear();
    }
}
