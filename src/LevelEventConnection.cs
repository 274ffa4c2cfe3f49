/*
 * Makes an undoable two-way link between two nodes: DoEvent adds each node's object to the other's
 * NodeObjects and UndoEvent removes them, with the Done flag keeping either from running twice in
 * a row.
 */
using UnityEngine;

/**
 * This classs defines an event in the level editor that must make a connection
 * between two nodes.
 */
public class LevelEventConnection : LevelEvent {
    private NavNode targetNode;

    public LevelEventConnection(LevelBuilder theBuilder, NavNode nodeFrom, NavNode nodeTo) {
        node = nodeFrom;
        targetNode = nodeTo;
        builder = theBuilder;
    }

    public override void DoEvent() {
        Debug.Log("LEVEL EDITOR: Doing Connection event");

        // The flag is set before the node checks, so an event with a missing node, or the same
        // node at both ends, still counts as done and its undo changes nothing.
        if (!Done) {
            base.DoEvent();

            // add both NavNodes to the other's nodeObjList
            if (node && targetNode && node != targetNode) {
                // Contains checks keep a link that is already present from being listed twice.
                if (!node.NodeObjects.Contains(targetNode.gameObject)) {
                    node.NodeObjects.Add(targetNode.gameObject);
                }

                if (!targetNode.NodeObjects.Contains(node.gameObject)) {
                    targetNode.NodeObjects.Add(node.gameObject);
                }

                builder.DirtyEverything(node.gameObject);
                builder.DirtyEverything(targetNode.gameObject);

                // Lines are redrawn after both lists change so the shown links match them.
                builder.UpdateNodeLines();
            }
        }
    }

    public override void UndoEvent() {
        Debug.Log("LEVEL EDITOR: Undoing Connection event");

        if (Done) {
            base.UndoEvent();

            // remove both NavNodes from the other's nodeObjList
            if (node && targetNode && node != targetNode) {
                if (node.NodeObjects.Contains(targetNode.gameObject)) {
                    node.NodeObjects.Remove(targetNode.gameObject);
                }

                if (targetNode.NodeObjects.Contains(node.gameObject)) {
                    targetNode.NodeObjects.Remove(node.gameObject);
                }

                builder.DirtyEverything(node.gameObject);
                builder.DirtyEverything(targetNode.gameObject);

                builder.UpdateNodeLines();
            }
        }
    }
}
