/*
 * Base component for edit-mode tools, run in the editor as well as in play mode. A created flag
 * ties the steps together: Start builds once, Update calls Run only while built, and Recreate or
 * destruction tears down first. HandleEvent turns GUI input into a camera ray for the overridable
 * handlers.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditBlock : MonoBehaviour {

	[HideInInspector]
	public bool created;
	
	protected void Start() {
		if(!created) {
			Create();
		}
	}

    public void Update() {
        if(created) {
            Run();
        }
    }
    
    public void Recreate() {
		if(created) {
			Demolish();
		}
		Create();
    }

	/// <summary>
	/// Overrides must call base, or the created flag never changes and Run never fires.
	/// </summary>
	public virtual void Create() {
		created = true;
    }
    
    public virtual void Demolish() {
		created = false;
    }
    
    protected virtual void Run() {
    }
    
    public virtual void HandleEvent(Event curEvent) {
        // GUI positions run from the top left; the ray wants screen positions from the bottom left.
        Ray mouseRay = Camera.main.ScreenPointToRay(new Vector3(curEvent.mousePosition.x, Screen.height - curEvent.mousePosition.y, 0));
        // Drags share the move handler; other event types are ignored.
        switch(curEvent.type) {
            case UnityEngine.EventType.MouseDown: HandleMouseDown(curEvent.mousePosition, mouseRay, curEvent.button); break;
            case UnityEngine.EventType.MouseMove: case UnityEngine.EventType.MouseDrag: HandleMouseMove(curEvent.mousePosition, mouseRay); break;
            case UnityEngine.EventType.KeyDown: HandleKeyDown(curEvent.keyCode); break;
            case UnityEngine.EventType.KeyUp: HandleKeyUp(curEvent.keyCode); break;
        }
    }
    
    protected virtual void HandleMouseDown(Vector2 mousePosition, Ray mouseRay, int button) {
    }
    
    protected virtual void HandleMouseMove(Vector2 mousePosition, Ray mouseRay) {
    }
    
    protected virtual void HandleKeyDown(KeyCode key) {
    }
    
    protected virtual void HandleKeyUp(KeyCode key) {
    }
    
    void OnDestroy() {
        // Demolish runs here even if Create never did.
        Demolish();
    }

}
