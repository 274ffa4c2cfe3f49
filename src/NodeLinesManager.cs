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

    }

    protected override void Run() {

    }

    public override void Demolish() {

    }

    public void UpdateLines(GameObject nodesContainer, GameObject actorsContainer) {
    }
}
