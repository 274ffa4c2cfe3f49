using UnityEngine;

/// <summary>
/// Simple class that counts for whenever a node needs to be changed to another type,
/// which requires more than just switching a script, and have to undo/redo capable
/// </summary>
public class LevelEventReplaceNode : LevelEvent {
    private GameObject oldObject;
    private GameObject objPrefab;
    private GameObject objInstance;

    /// <summary>
    /// Rotation restored onto the old object on undo.
    /// </summary>
    private Quaternion rotation;

    public LevelEventReplaceNode(LevelBuilder theBuilder, GameObject theOldObj,
                                    GameObject newObjPrefab, Quaternion newNodeRotation) {
        oldObject = theOldObj;
        node = oldObject.GetComponent<NavNode>();
        builder = theBuilder;
        objPrefab = newObjPrefab;
        rotation = newNodeRotation;
    }

    public GameObject NewObject {
        get {
            return objInstance;
        }
    }

    public override void DoEvent() {
        Debug.Log("LEVEL EDITOR: Doing NodeReplacement event");

        if (!Done) {
            base.DoEvent();

            if (oldObject && objPrefab) {
                // place the new node where the old one stands, taking its parent, flags and name
                objInstance = (GameObject)UnityEngine.Object.Instantiate(objPrefab, oldObject.transform.position, rotation);
                objInstance.transform.parent = oldObject.transform.parent;
                objInstance.hideFlags = oldObject.hideFlags;
                objInstance.name = oldObject.name;

                // the new node takes over the old node's connections and joins the map
                NavNode newNode = objInstance.GetComponent<NavNode>();
                if (node && newNode) {
                    builder.ReplaceNode(node, newNode);
                    builder.AddToMap(objInstance);
                }

                // hide the old node, kept for undo until the map is updated
                builder.AddToOld(oldObject);
                oldObject.hideFlags = HideFlags.HideInHierarchy;

                builder.DirtyEverything(objInstance);
                builder.UpdateNodeLines();
            }
        }
    }

    public override void UndoEvent() {
        Debug.Log("LEVEL EDITOR: Undoing NodeReplacement event");

        if (Done) {
            base.UndoEvent();

            if (oldObject && objInstance) {
                // revert old node with new node
                oldObject.transform.rotation = rotation;
                // The old object takes the new instance's place, parent, flags and name before
                // that instance is destroyed.
                oldObject.transform.position = objInstance.transform.position;
                oldObject.transform.parent = objInstance.transform.parent;

                // unhide the object and rename
                oldObject.hideFlags = objInstance.hideFlags;
                oldObject.name = objInstance.name;

                // copy over the connections (if any) from the previous node
                NavNode newNode = objInstance.GetComponent<NavNode>();
                if (node && newNode) {
                    // Connections move from the replacement back onto the old node before it
                    // rejoins the map.
                    builder.ReplaceNode(newNode, node);
                    builder.AddToMap(oldObject);
                }

                // destroy the "new" node instance (placed by default by builder)
                UnityEngine.Object.DestroyImmediate(objInstance);

                builder.DirtyEverything(oldObject);
                builder.UpdateNodeLines();
            }
        }
    }
}
