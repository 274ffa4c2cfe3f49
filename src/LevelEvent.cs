using UnityEngine;

/// <summary>
/// Represents an event in the level editor, undo/redoable flags,
/// operations only on two nodes, max, for now at least
/// </summary>
public abstract class LevelEvent
{
    /// <summary>
    /// Guards against applying or reverting the same event twice when undo or redo repeats.
    /// </summary>
    private bool done;
    protected NavNode node;
    protected LevelBuilder builder;

    protected LevelEvent() {

    }

    /**
     * Method to perform the event
     */
    public virtual void DoEvent() {
        done = true;
    }

    /**
     * Method to undo the event
     */
    public virtual void UndoEvent() {
        done = false;
    }

    /**
     * Property that defines this event has been done
     */
    public bool Done {
        get {
            return done;
        }
    }
}
