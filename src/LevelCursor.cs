using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// A 3d version of the mouse cursor used to build a level inside the unity scene,
/// which keeps track of modifications via events
/// </summary>
public class LevelCursor : EditBlock {

    /// <summary>
    /// Negative values are the special modes and share the int range with cursorModes indices
    /// 0..Count-1, so currentMode runs from -4 up to cursorModes.Count-1.
    /// </summary>
    private enum SpecialModes {
        MINIMUM = -4,
        /// <summary>
        /// TRAVERSAL equals MINIMUM, so cycling backwards past TRAVERSAL wraps to the last
        /// cursorModes entry.
        /// </summary>
        TRAVERSAL = -4,
        ACCOMPLICE = -3,
        DEFAULT = -2,
        ERASER = -1
    }

    // Singular Cursors
    public GameObject defaultCursor;
    public GameObject eraserCursor;

    // Defined Cursors, single object
    public List<GameObject> cursorModes = new List<GameObject>();

    // Defined Cursors, many objects to switch between
    public List<GameObject> accomplices = new List<GameObject>();
    public List<GameObject> traversalNodes = new List<GameObject>();

    /// <summary>
    /// Index into accomplices or traversalNodes, depending on which special mode is active; it is
    /// shared, so switching between the two lists can carry a stale index that SwitchToCursor wraps
    /// back to 0.
    /// </summary>
    [SerializeField, HideInInspector]
    private int curSubCycle = 0;

    [HideInInspector]
    public LevelBuilder levelBuilder;

    [SerializeField, HideInInspector]
    private GameObject currentCursor;

    [HideInInspector, SerializeField]
    private int currentMode;

    [SerializeField, HideInInspector]
    private GameObject snappedObject;

    [SerializeField, HideInInspector]
    private bool dragOngoing = false;

    private Navigator selectedCop = null;
    private Bank_Building selectedBank = null;

    [HideInInspector, SerializeField]
    private List<NavNode> dragPoints = new List<NavNode>();
    /// <summary>
    /// Undo history; undoneStack holds events popped by undo, and any new connection clears it so
    /// redo cannot replay over newer edits.
    /// </summary>
    [HideInInspector, SerializeField]
    private Stack<LevelEvent> eventStack = new Stack<LevelEvent>();
    [HideInInspector, SerializeField]
    private Stack<LevelEvent> undoneStack = new Stack<LevelEvent>();

    [SerializeField]
    private VectorLine tempLine = null;

    public override void Create() {
        if (!defaultCursor || !eraserCursor) {
            Debug.LogError("The cursor has no default or eraser object");
            return;
        }

        // The cursor object is a child, so raycasts against it are filtered out in
        // HandleMouseMove.
        currentCursor = (GameObject)Instantiate(defaultCursor);
        currentCursor.transform.position = transform.position;
        currentCursor.transform.rotation = transform.rotation;
        currentCursor.transform.parent = gameObject.transform;
        currentMode = (int)SpecialModes.DEFAULT;
        currentCursor.SetActive(true);

        dragOngoing = false;

        base.Create();
    }

    protected override void Run() {
        if (levelBuilder == null) {
            return;
        }

        base.Run();

        if (dragOngoing) {
            UpdateDrag();
        }
    }

    public override void Demolish() {
        base.Demolish();
    }

    protected override void HandleMouseMove(Vector2 mousePosition, Ray mouseRay) {
        base.HandleMouseMove(mousePosition, mouseRay);

        RaycastHit hit;
        if (Physics.Raycast(mouseRay, out hit)) {
            GameObject hitObject = hit.transform.gameObject;

            // Return if we're trying to hit ourselves
            if (hitObject.transform == gameObject.transform) {
                return;
            }

            // Return if we hit the cursor's children
            Transform[] cursorChildren = GetComponentsInChildren<Transform>();
            foreach (Transform child in cursorChildren) {
                if (child == hitObject.transform) {
                    return;
                }
            }

            // Non-default modes snap only straight onto a node hit; default mode snaps to the grid
            // and then to any node found there, clearing the snap otherwise.
            if (hitObject.GetComponent<NavNode>() && currentMode != (int)SpecialModes.DEFAULT) {
                Snap(hitObject);
            } else if (currentMode == (int)SpecialModes.DEFAULT) {
                NavNode tmpNode = null;
                gameObject.transform.position = levelBuilder.GetGridPosition(hit.point, out tmpNode);
                if (tmpNode) {
                    Snap(tmpNode.gameObject);
                } else {
                    snappedObject = null;
                }
            }
        }
    }

    protected override void HandleKeyDown(KeyCode key) {
        base.HandleKeyDown(key);

        if (levelBuilder == null) {
            return;
        }

        switch (key) {
            case KeyCode.A:
                // Cycle backwards through the cursor modes
                CycleCursor(false);
                break;
            case KeyCode.S:
                // Cycle forwards through the cursor modes
                CycleCursor(true);
                break;
            case KeyCode.K:
                // Rotate
                if (currentMode == (int)SpecialModes.TRAVERSAL) {
                    // If we're using the traversal node stuff, rotate in 45 degree increments
                    currentCursor.transform.Rotate(0, 45, 0);
                } else {
                    currentCursor.transform.Rotate(0, 90, 0);
                }
                break;
            case KeyCode.D:
                // Execute
                Execute();
                break;
            case KeyCode.J:
                // Cycle Through sub-cycle type
                SubCycle();
                break;
            case KeyCode.L:
                // Drag
                if(!dragOngoing) {
                    StartDrag();
                }
                break;
            case KeyCode.Alpha1:
                SwitchToCursor((int)SpecialModes.DEFAULT);
                break;
            case KeyCode.Alpha2:
                SwitchToCursor((int)SpecialModes.ERASER);
                break;
            case KeyCode.Alpha3:
                SwitchToCursor(0);
                break;
            case KeyCode.Alpha4:
                SwitchToCursor(1);
                break;
            case KeyCode.Alpha5:
                SwitchToCursor(2);
                break;
            case KeyCode.Alpha6:
                SwitchToCursor(3);
                break;
            case KeyCode.Alpha7:
                SwitchToCursor(4);
                break;
            case KeyCode.Alpha8:
                SwitchToCursor(5);
                break;
            case KeyCode.Alpha9:
                if (currentMode != (int)SpecialModes.TRAVERSAL) {
                    SwitchToCursor((int)SpecialModes.TRAVERSAL);
                } else {
                    SubCycle();
                }
                break;
            case KeyCode.Alpha0:
                if (currentMode != (int)SpecialModes.ACCOMPLICE) {
                    SwitchToCursor((int)SpecialModes.ACCOMPLICE);
                } else {
                    SubCycle();
                }
                break;
            case KeyCode.Z:
                // Undo
                if (eventStack.Count > 0) {
                    // Null events are dropped rather than moved to the redo stack.
                    LevelEvent tmpModel = eventStack.Pop();

                    if (tmpModel != null) {
                        tmpModel.UndoEvent();
                        undoneStack.Push(tmpModel);
                    }
                }
                break;
            case KeyCode.Y:
                // Redo
                if (undoneStack.Count > 0) {
                    LevelEvent tmpModel = undoneStack.Pop();

                    if (tmpModel != null) {
                        tmpModel.DoEvent();
                        eventStack.Push(tmpModel);
                    }
                }
                break;
        }
    }

    protected override void HandleKeyUp(KeyCode key) {
        base.HandleKeyUp(key);

        if (levelBuilder == null) {
            return;
        }

        switch (key) {
            case KeyCode.L:
                if (dragOngoing) {
                    EndDrag();
                }
                break;
        }
    }

    /**
     * Simple method to cycle between the different tools currently
     * available to the cursor.
     */
    private void CycleCursor(bool forward) {
        if(forward) {
            currentMode++;

            // With three cursorModes, forward from 2 wraps to -4 and backward from -4 wraps to 2.
            if(currentMode >= cursorModes.Count) {
                currentMode = (int)SpecialModes.MINIMUM;
            }
        } else {
            currentMode--;

            if(currentMode < (int)SpecialModes.MINIMUM) {
                currentMode = cursorModes.Count - 1;
            }
        }

        SwitchToCursor(currentMode);
    }

    /**
     * Method to cycle the sub-cycles of specialized modes.
     */
    private void SubCycle() {
        // Check which mode we're in
        if(currentMode == (int)SpecialModes.ACCOMPLICE) {
            curSubCycle++;
            if (curSubCycle >= accomplices.Count) {
                curSubCycle = 0;
            }

            SwitchToCursor(currentMode);
            return;
        } else if(currentMode == (int)SpecialModes.TRAVERSAL) {
            curSubCycle++;
            if (curSubCycle >= traversalNodes.Count) {
                curSubCycle = 0;
            }

            SwitchToCursor(currentMode);
            return;
        }
    }

    /**
     * Method to switch to a specific mode of the cursor.
     */
    private void SwitchToCursor(int id) {
        // Check bounds
        if (id >= cursorModes.Count || id < (int)SpecialModes.MINIMUM) {
            return;
        }

        // Destroy old cursor mode object
        if (currentCursor) {
            // DestroyImmediate is used because this runs in the editor scene, where deferred
            // Destroy would leave the old cursor until the next frame.
            DestroyImmediate(currentCursor);
        }

        GameObject nextObject;

        // Check for special modes
        switch (id) {
            case (int)SpecialModes.DEFAULT:
                // Default Cursor
                nextObject = defaultCursor;
                break;
            case (int)SpecialModes.ERASER:
                // Eraser Cursor
                nextObject = eraserCursor;
                break;
            case (int)SpecialModes.ACCOMPLICE:
                // Accomplice selection
                if (curSubCycle >= accomplices.Count) {
                    curSubCycle = 0;
                }

                nextObject = accomplices[curSubCycle];
                break;
            case (int)SpecialModes.TRAVERSAL:
                // Traversal Node Selection
                if(curSubCycle >= traversalNodes.Count) {
                    curSubCycle = 0;
                }

                nextObject = traversalNodes[curSubCycle];
                break;
            default:
                // Regular Main Cursors
                nextObject = cursorModes[id];
                break;
        }

        // Create new object
        currentCursor = (GameObject)Instantiate(nextObject);
        currentCursor.transform.position = transform.position;
        currentCursor.transform.parent = gameObject.transform;
        currentCursor.SetActive(true);

        // Extra care to dirty the level
        levelBuilder.DirtyEverything(currentCursor);
        levelBuilder.DirtyEverything(gameObject);

        currentMode = id;

        // New cursor instances must follow the builder's lock state or they stay editable while
        // the level is locked.
        if (levelBuilder.IsLocked) {
            levelBuilder.LockObject(currentCursor);
        }
    }

    /**
     * Method to snap this object (cursor) to a navigation node.
     */
    public void Snap(GameObject obj) {
        snappedObject = obj;

        if (obj.collider) {
            // The box centre is in the collider's local space and is converted here to a world
            // position.
            if (obj.collider.GetType() == typeof(BoxCollider)) {
                transform.position = obj.collider.transform.TransformPoint(((BoxCollider)obj.collider).center);
            } else {
                transform.position = obj.collider.transform.position;
            }
        } else {
            transform.position = obj.transform.position;
        }
    }

    /**
     * Method called upon pressing the interaction key.
     */
    private void Execute() {
        NavNode node = GetSnappedNode();
        if (!node || currentMode == (int)SpecialModes.DEFAULT) {
            return;
        }

        if (currentMode == (int)SpecialModes.ERASER) {
            // Take the node and what stands on it off the map
            levelBuilder.RemoveFromMap(node);
            levelBuilder.UpdateNodeLines();
            return;
        }

        GameObject prefab = GetCursorPrefab(currentMode);
        if (prefab.GetComponentInChildren<NavNode>()) {
            // Node types replace the snapped node, undoable like a connection
            LevelEvent op = new LevelEventReplaceNode(levelBuilder, node.gameObject, prefab, currentCursor.transform.rotation);
            op.DoEvent();

            undoneStack.Clear();
            eventStack.Push(op);
        } else {
            // Accomplices and cops are placed on the node
            levelBuilder.AddToActors((GameObject)Instantiate(prefab, node.transform.position, currentCursor.transform.rotation));
            levelBuilder.UpdateNodeLines();
        }
    }

    /**
     * Method to start a dragging action
     */
    private void StartDrag() {
        // A drag can only begin while the cursor is snapped to a node.
        NavNode segmentStart = GetSnappedNode();
        if(!segmentStart) {
            return;
        }

        // If we're connecting nodes, all good
        if(currentMode != (int)SpecialModes.DEFAULT) {
            // Atempt to find the type of node we're placing
            NavNode cursorNode = GetComponentInChildren<NavNode>();

            // Check if we're trying to configure a cop / bank
            if (GetComponentInChildren<Cop>()) {
                GameObject selCop = levelBuilder.GetCopAt(snappedObject.transform.position);
                if(!selCop) {
                    return;
                }

                selectedCop = selCop.GetComponent<Navigator>();
                if(!selectedCop) {
                    return;
                }

                selectedCop.NavNodeObjList.Clear();
                levelBuilder.UpdateNodeLines();

                // Remember, not possible to place a cop with another node type on same tile
            } else if (cursorNode && cursorNode.nodeType == NavNode.NodeType.BANK) {
                // If the start node is not a BANK we don't care, plus we don't connect alarms to alarms, so do nothing
                if(segmentStart.nodeType == NavNode.NodeType.BANK) {
                    // Take the bank component and move on
                    selectedBank = segmentStart.GetComponentInChildren<Bank_Building>();
                    if(!selectedBank) {
                        return;
                    }
                }
            } else {
                // Return, do not support other managed types yet
                return;
            }
        }
        
        // Reset stuff
        dragPoints = new List<NavNode>();
        dragPoints.Add(segmentStart);
        dragOngoing = true;
    }

    private void UpdateDrag() {
        // In cop or bank modes nothing is recorded unless a cop or bank was picked at drag start.
        if (currentMode != (int)(SpecialModes.DEFAULT) && !selectedCop && !selectedBank) {
            return;
        }

        // If we moved off snapped nodes we don't give a shit
        NavNode curSnappedNode = GetSnappedNode();
        if(!curSnappedNode) {
            return;
        }

        // This is the latest point so far; skipping it avoids duplicate consecutive points while
        // the cursor rests on one node.
        NavNode lastNode = dragPoints[dragPoints.Count - 1];
        if(curSnappedNode == lastNode) {
            return;
        }

        // Keep adding them until the drag ends
        dragPoints.Add(curSnappedNode);

        // If we do, end this segment right away
        if(currentMode == (int)SpecialModes.DEFAULT) {
            EndDrag();
            StartDrag();
        } else if(dragPoints.Count >= 2) {
            // Create a line between them
            Vector3[] lineArray = new Vector3[dragPoints.Count];
            for (int i = 0; i < dragPoints.Count; i++) {
                lineArray[i] = dragPoints[i].transform.position;
            }

            if (tempLine == null) {
                // Green previews an alarm path, red a patrol route.
                VectorLine.SetLineParameters(selectedBank ? Color.green : Color.red, null, 4.0f, 0.0f, 1, LineType.Continuous, Joins.Weld);
                tempLine = VectorLine.MakeLine("Temp Line", lineArray);
                tempLine.vectorObject.transform.parent = gameObject.transform.parent;
                tempLine.Draw3D();
            } else {
                tempLine.Resize(lineArray);
                tempLine.Draw3D();
            }
        }
    }

    private void EndDrag() {
        // Cops we define a set of paths
        if (currentMode != (int)SpecialModes.DEFAULT) {
            if (selectedCop) {
                selectedCop.NavNodeObjList = new List<GameObject>();
                foreach (NavNode node in dragPoints) {
                    // Correct cop position
                    selectedCop.NavNodeObjList.Add(node.gameObject);
                }

                // Remember to dirty our stuff
                levelBuilder.DirtyEverything(selectedCop.gameObject);

                // Unlock cop
                selectedCop = null;

            } else if (selectedBank) {
                // The alarm path must end on a node holding a Security_Building; otherwise only
                // the bank is dirtied and nothing links.
                NavNode securityNode = GetSnappedNode();
                if (securityNode) {
                    Security_Building secBuilding = securityNode.GetComponentInChildren<Security_Building>();
                    if (secBuilding) {
                        // Set bank we're pointing to
                        secBuilding.SetBank(selectedBank.gameObject);

                        // Set path nodes
                        secBuilding.pathToBank = new List<NavNode>();
                        foreach (NavNode node in dragPoints) {
                            secBuilding.pathToBank.Add(node);
                        }

                        // Add it to bank
                        selectedBank.AddAlarm(secBuilding);

                        // And dirty
                        levelBuilder.DirtyEverything(secBuilding.gameObject);
                    }
                }

                // Lastly, dirty the selected bank too
                levelBuilder.DirtyEverything(selectedBank.gameObject);

                // Unlock bank
                selectedBank = null;
            }

        } else {
            // add them to the actual object
            for (int i = 0; i < dragPoints.Count - 1; i++) {
                // Create a level event to take care of creating and undoing this, and then execute it!
                NavNode beginNode = dragPoints[i];
                NavNode endNode = dragPoints[i + 1];

                LevelEvent op = new LevelEventConnection(levelBuilder, beginNode, endNode);
                op.DoEvent();

                undoneStack.Clear();
                eventStack.Push(op);
            }
        }

        // Destroy that damn line
        if (tempLine != null) {
            DestroyImmediate(tempLine.vectorObject); // Easy Lines is stupid
            tempLine = null;
        }

        levelBuilder.UpdateNodeLines();
        dragPoints.Clear();
        dragOngoing = false;
    }

    /// <summary>
    /// Looks on the snapped object first, then its children, since a node may sit under a building
    /// object.
    /// </summary>
    private NavNode GetSnappedNode() {
        if (!snappedObject) {
            return null;
        }

        NavNode snappedNode = snappedObject.GetComponent<NavNode>();
        if (!snappedNode) {
            snappedNode = snappedObject.GetComponentInChildren<NavNode>();
        }

        return snappedNode;
    }

    /// <summary>
    /// Same mapping as SwitchToCursor, but without its bounds or sub-cycle wrapping.
    /// </summary>
    private GameObject GetCursorPrefab(int id) {
        switch (id) {
            case (int)SpecialModes.DEFAULT:
                return defaultCursor;
            case (int)SpecialModes.ERASER:
                return eraserCursor;
            case (int)SpecialModes.ACCOMPLICE:
                return accomplices[curSubCycle];
            case (int)SpecialModes.TRAVERSAL:
                return traversalNodes[curSubCycle];
            default:
                return cursorModes[id];
        }
    }

    public void ClearEventStacks() {
        eventStack.Clear();
        undoneStack.Clear();
    }
}
