using UnityEngine;

[ExecuteInEditMode]
public class EditBlock : MonoBehaviour {

	[HideInInspector]
	public bool created;
	
	void Start() {
		if(!created) {
			Create();
		}
	}

    public void Update() {
        if(created) {
            Run();
        }
    }
    
    /// <summary>
    /// Demolishes first only if built, so overrides never tear down twice.
    /// </summary>
    public void Recreate() {
		if(created) {
			Demolish();
		}
		Create();
    }

	public virtual void Create() {
		created = true;
    }
    
    public virtual void Demolish() {
		created = false;
    }
    
    protected virtual void Run() {
    }
    
    public virtual void HandleEvent(Event curEvent) {
    }
    
    protected virtual void HandleMouseDown(Vector2 mousePosition, Ray mouseRay, int button) {
    }
    
    protected virtual void HandleMouseMove(Vector2 mousePosition, Ray mouseRay) {
    }
    
    protected virtual void HandleKeyDown(KeyCode key) {
    }
    
    protected virtual void HandleKeyUp(KeyCode key) {
    }
    
    /// <summary>
    /// Demolish runs even when never created; overrides must tolerate that.
    /// </summary>
    void OnDestroy() {
        Demolish();
    }

}
