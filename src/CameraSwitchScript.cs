/*
 * Cycles the main camera through a list of viewpoints when Space is pressed, easing it from the
 * previous viewpoint to the next over several frames. Start builds camPosList in this order: a
 * snapshot of the camera's starting pose at index 0, then each object in camObjList, then, when
 * b_followPlayer is set, one "Follow" viewpoint parented to each ROBBER-tagged object.
 * ToggleCameraPos chooses the next index and reparents the camera. Update then interpolates
 * position and rotation while switchCamera is true. Any toggle that arrives before the current
 * move finishes is ignored.
 */
using UnityEngine;
using System.Collections.Generic; // List...

public class CameraSwitchScript : MonoBehaviour {

	private Camera mainCamera;
	public List<GameObject> camObjList;
	private List<Transform> camPosList;
	private Transform nextCamTransform;
	private Vector3 nextCamPosition; 
	private Quaternion nextCamRotation;
	private Transform lastCamTransform;
	private Vector3 lastCamPosition; 
	private Quaternion lastCamRotation;

	private int curCam;
	private float moveScale = 7f;
	private float curLerpTime; 

	private Vector3 mainCameraPos;
	private Quaternion mainCameraRot;
	
	private Vector3 fieldCameraPos;
	private Quaternion fieldCameraRot;
	
	/// <summary>
	/// Fifteen units straight above the robber that a follow viewpoint is attached to.
	/// </summary>
	private Vector3 followCamOffset = new Vector3(0f, 15f, 0f);
	/// <summary>
	/// A 90-degree turn about the x axis, which makes a follow viewpoint look straight down.
	/// </summary>
	private Quaternion followCamRot = new Quaternion(0.7071f, 0f, 0f, 0.7071f);
	
	private bool switchCamera;
	
	/// <summary>
	/// Index that ToggleOnStart lands on, and where the cycle wraps back to after the last
	/// viewpoint.
	/// </summary>
	private int firstCamera = 0;
	
	private bool b_followPlayer;
	
	public void ToggleCameraPos() {
		
		if (switchCamera == false) {
			lastCamTransform = camPosList[curCam];
		
			// Wraps around the list. With three viewpoints and curCam at 2, the increment gives 3,
			// which is reset to firstCamera.
			++curCam;
			if (curCam >= camPosList.Count) {
				curCam = firstCamera;
			}

			nextCamTransform = camPosList[curCam];
			
			// A "Follow" viewpoint is a child of a robber, so parenting the camera to it makes the
			// camera move with that robber. Every other viewpoint puts the camera back under the
			// object named CameraHolder.
			if (nextCamTransform.gameObject.name == "Follow") {
				Debug.Log("Following Robber");
				UnityEngine.Camera.mainCamera.gameObject.transform.parent = nextCamTransform.gameObject.transform;
			} else {
				UnityEngine.Camera.mainCamera.gameObject.transform.parent = GameObject.Find("CameraHolder").transform;
			}	
			
			// Restarts the interpolation from the previous viewpoint. Update performs the actual
			// move while the flag is set.
			curLerpTime = 0f;
			switchCamera = true;

		}
	}
	
	private void ToggleOnStart() {
		// Starting one below firstCamera means the increment inside ToggleCameraPos lands exactly
		// on firstCamera. This is only called when firstCamera > 0, so curCam is never negative
		// when the list is indexed.
		curCam = firstCamera - 1;
		ToggleCameraPos();
	}
	
	// Use this for initialization
	void Start () {
	
		camPosList = new List<Transform>();
		
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		// A separate object holds the starting pose so that index 0 stays fixed while the real
		// camera moves.
		GameObject go = new GameObject();
		go.transform.position = mainCamera.transform.position;
		go.transform.rotation = mainCamera.transform.rotation;
		camPosList.Add(go.transform);
		
		foreach (GameObject fieldCameraObj in camObjList) {
			camPosList.Add(fieldCameraObj.transform);
		}

		if (b_followPlayer) {
			GameObject[] objArray = GameObject.FindGameObjectsWithTag("ROBBER");
			foreach (GameObject obj in objArray) {
				GameObject go2 = new GameObject();
				go2.transform.position = obj.transform.position + followCamOffset;
				go2.transform.rotation = followCamRot;
				go2.name = "Follow";
				go2.transform.parent = obj.transform;
				camPosList.Add(go2.transform);
			}	
		}
		
		// Only logs an error. The list still holds the starting snapshot and any follow
		// viewpoints.
		if (camObjList.Count == 0) {
			Debug.LogError("No Field Camera Obj Found!");
		}
		
		// With firstCamera at 0, the camera simply stays at its starting pose and no transition
		// runs.
		if (firstCamera > 0) {
			ToggleOnStart();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Space)) {
			ToggleCameraPos();
		}

		if (switchCamera) {
			
			moveScale = 5f;
			// With speedScale 0.5 the two branches together give sin(pi*t). For example, t=0.25
			// gives about 0.71 and t=0.5 gives 1, so the move is fastest midway and slow at both
			// ends.
			float speedScale = 0.5f;
			float moveSpeed = curLerpTime;
			if (curLerpTime < speedScale) {
				moveSpeed = Mathf.Sin( (Mathf.PI / 2f) / speedScale * curLerpTime);
			} else if (curLerpTime >= (1f - speedScale)) {
				moveSpeed = Mathf.Sin( (Mathf.PI / 2f) / speedScale * (1f - curLerpTime));
			}
			else {
				moveSpeed = 1f;
			}
			
			// Position and rotation follow curLerpTime directly. The easing only changes how fast
			// curLerpTime advances.
			UnityEngine.Camera.mainCamera.transform.position = 
				Vector3.Lerp(lastCamTransform.position, nextCamTransform.position, curLerpTime);
			UnityEngine.Camera.mainCamera.transform.rotation = 
				Quaternion.Slerp(lastCamTransform.rotation, nextCamTransform.rotation, curLerpTime);

			// At t=0 the sine is 0. Without this floor, curLerpTime would never leave zero and the
			// move would stall.
			if (moveSpeed < 0.01f) {
				moveSpeed = 0.01f;
			}

			// Example: deltaTime 0.02 × moveScale 5 × moveSpeed 1 advances t by 0.1 in one frame.
			curLerpTime = curLerpTime + Time.deltaTime * moveScale * moveSpeed;
			// The move ends as soon as t reaches 1. This clears switchCamera, so the next toggle
			// is accepted again.
			if (curLerpTime >= 1f) {
				curLerpTime = 0f;
				switchCamera = false;
				moveSpeed = 1f;
			}

		}

	}
	
	/// <summary>
	/// Leaves the starting overview (index 0) for the next viewpoint. Does nothing if another
	/// viewpoint is already current.
	/// </summary>
	public void SetActionView() {
		if (curCam == 0) {
			ToggleCameraPos();
		}
	}
}
