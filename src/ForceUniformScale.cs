using UnityEngine;

/// <summary>
/// Reparents this object under a generated holder with uniform scale, then makes the holder follow
/// the old parent's position and rotation each frame.
/// </summary>
public class ForceUniformScale : MonoBehaviour 
{
		GameObject oldParent;
		GameObject newParent;
		public bool flip = false;
	
		// Use this for initialization
		void Start()
		{
				//keep track of our parent
				oldParent = transform.parent.gameObject;
			
				//set us to a new parent (because we dont want crazy scale/rotation from our old parent)
				newParent = new GameObject(name+"_parent");
				newParent.transform.position = oldParent.transform.position;
				newParent.transform.rotation = oldParent.transform.rotation;
				// Detach before scaling the holder so the later reparent is applied against the
				// holder's transform alone.
				transform.parent=null;
			
				//Scale so we're uniform to match our parent
				float scaleVal = transform.localScale.x;
				// Only local X is used, so a local scale of (2,1,3) gives a holder scaled (2,2,2).
				newParent.transform.localScale = new Vector3(scaleVal,scaleVal,scaleVal);
			
				//set us to be a child of our new parent.
				transform.parent = newParent.transform;
		}
	
		// Update is called once per frame
		void Update()
		{
				//update our new transform and rotation (position)
				if(oldParent != null)
				{
						newParent.transform.position = oldParent.transform.position;

						// With flip set, the holder is turned an extra 180 degrees about X on top
						// of the old parent's rotation.
						newParent.transform.rotation = oldParent.transform.rotation * (flip?Quaternion.Euler(new Vector3(180,0,0)):Quaternion.identity);
						// Hides the renderer while the old parent is inactive, since this object
						// no longer inherits its active state.
						renderer.enabled = oldParent.activeInHierarchy;
				}
		}
}
