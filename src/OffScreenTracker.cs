/*
 * Places an edge-of-screen indicator, in viewport coordinates, for a target outside a camera's
 * view. Each Update stores that position, or zero when the target is visible or not set, and
 * stamps the frame. A static list of trackers lets the last one to update in a frame group
 * indicators that lie close together and fan them around their shared center. SetTracker must run
 * first to give the target, camera, edge buffer and fields of view, and ShouldShow reports the
 * result.
 */
using UnityEngine;
using System.Collections.Generic;

public class OffScreenTracker : MonoBehaviour {

	/// <summary>
	/// Each tracker adds itself on its first Update; CheckEnd treats the whole list as one frame's
	/// set.
	/// </summary>
	static List<OffScreenTracker> allTrackers = new List<OffScreenTracker>();

	GameObject m_targetGO = null;
	Camera m_camera = null;
	Vector2 m_buffer = Vector2.zero;
	float xFov = 0;
	float yFov = 0;
	/// <summary>
	/// Zero means no indicator; other values are viewport positions.
	/// </summary>
	Vector3 m_position = Vector3.zero;
	int lastFrame = 0;

	static float spacing = 0.08f;
	static float groupedSpacing = 0.04f;

	protected void Update() {
		m_position = Vector3.zero;
		lastFrame = Time.frameCount;
		if (!allTrackers.Contains (this))
			allTrackers.Add (this);
		if (m_targetGO == null || m_camera == null) {
			CheckEnd();
			return;
		}
		Vector3 cameraToTarget = m_targetGO.transform.position - m_camera.transform.position;
		
		float dotRight 	= Vector3.Dot(m_camera.transform.right, cameraToTarget);
		float dotUp 	= Vector3.Dot(m_camera.transform.up, cameraToTarget);
		float dotFront 	= Vector3.Dot(m_camera.transform.forward, cameraToTarget);
		
		// Horizontal and vertical angles of the target off the view axis, tested against half of
		// each field of view.
		float angleWidth = Mathf.Atan(dotRight/dotFront) * Mathf.Rad2Deg;
		float angleHeight = Mathf.Atan(dotUp/dotFront) * Mathf.Rad2Deg;

		if (dotFront > 0 && Mathf.Abs(angleWidth) <= xFov*0.5f && Mathf.Abs(angleHeight) <= yFov*0.5f) {
			CheckEnd();
			return;
		}
		// Divides the horizontal component by the aspect ratio before the edge is picked.
		dotRight /= m_camera.aspect;
		
		Vector3 inScreenPosition = new Vector3(dotRight,dotUp,0);		
		
		
		// Compares the direction's x/y slope with the buffered viewport's to pick the edge it
		// reaches first. Example: buffer (0.1, 0.2) gives 0.9/0.8 = 1.125; direction (3, 1) has
		// slope 3, so x is scaled to the edge: (3, 1) * 0.9 / 3 * 0.5 = (0.45, 0.15), plus 0.5
		// gives (0.95, 0.65).
		float viewPortScreenRatio = ((1-m_buffer.x)/(1-m_buffer.y));
		
		
		float xyRatio = Mathf.Abs(inScreenPosition.x / inScreenPosition.y);
		
		
		if (xyRatio > viewPortScreenRatio){
			m_position = inScreenPosition * (1-m_buffer.x) / Mathf.Abs(inScreenPosition.x) * 0.5f;
		} else {
			m_position = inScreenPosition * (1-m_buffer.y) / Mathf.Abs(inScreenPosition.y) * 0.5f;
		}		
		m_position += new Vector3(0.5f,0.5f,0);
		CheckEnd();
		return;
	}

	private bool IndicatorsOverlap(OffScreenTracker lhs, OffScreenTracker rhs) {
		Vector3 posLHS = new Vector3 (lhs.m_position.x, lhs.m_position.y, 0);
		Vector3 posRHS = new Vector3 (rhs.m_position.x, rhs.m_position.y, 0);

		// Counts as overlap when the positions are within spacing, 0.08 viewport units, of each
		// other.
		return (posLHS - posRHS).sqrMagnitude <= (spacing * spacing);
	}

	private void PositionGroup(List<OffScreenTracker> trackers) {
		Vector3 centerPos = Vector3.zero;

		for (int i = 0; i < trackers.Count; i++) {
			centerPos += trackers[i].m_position;
		}

		centerPos /= trackers.Count;

		// Spreads members evenly on a circle of radius groupedSpacing / 2 around their average;
		// three trackers sit at 0, 120 and 240 degrees, 0.02 from the center.
		float degSlice = 360f / trackers.Count;

		Vector3 offset = Vector3.up * (groupedSpacing * 0.5f);

		for (int i = 0; i < trackers.Count; i++) {
			Vector3 vecOffset = Quaternion.Euler (0, 0, degSlice * i) * offset;
			trackers[i].m_position = centerPos + vecOffset;
		}
	}

	private void CheckEnd() {
		// Groups only once every tracker has updated this frame, so the work runs once, in the
		// last tracker's Update.
		for (int i = 0; i < allTrackers.Count; i++) {
			if (allTrackers[i].lastFrame != lastFrame)
				return;
		}

		if (allTrackers == null || allTrackers.Count < 2)
			return;

		List<OffScreenTracker>[] overLaps = new List<OffScreenTracker>[allTrackers.Count];

		// Merges overlapping pairs so trackers linked through a chain share one list, which
		// overLaps stores under each member's index.
		for (int i = 0; i < allTrackers.Count; i++) {
			if (allTrackers[i].m_position == Vector3.zero)
				continue;
			for (int x = i + 1; x < allTrackers.Count; x++) {
				if (allTrackers[x].m_position == Vector3.zero)
					continue;
				if (IndicatorsOverlap(allTrackers[i], allTrackers[x])) {
					List<OffScreenTracker> overlapGroup = overLaps[i];
					if (overlapGroup == null) {
						overlapGroup = overLaps[x];

						if (overlapGroup != null) {
							if (!overlapGroup.Contains(allTrackers[i]))
								overlapGroup.Add(allTrackers[i]);
						} else {
							overlapGroup = new List<OffScreenTracker>();
							overlapGroup.Add(allTrackers[i]);
							overlapGroup.Add(allTrackers[x]);
						}
					}
					else {
						if (overLaps[x] != null) {
							foreach(OffScreenTracker ost in overLaps[x]) {
								if (!overlapGroup.Contains(ost))
									overlapGroup.Add (ost);
							}
						} else if (!overlapGroup.Contains(allTrackers[x])){
							overlapGroup.Add (allTrackers[x]);
						}
					} 
					overLaps[i] = overlapGroup;
					overLaps[x] = overlapGroup;
				}
			}
		}

		List<List<OffScreenTracker>> orderedGroups = new List<List<OffScreenTracker>>();

		for (int i = 0; i < allTrackers.Count; i++) {
			// The same list can sit under several indices, so each group is positioned once.
			if (overLaps[i] != null && !orderedGroups.Contains(overLaps[i])) {
				PositionGroup(overLaps[i]);
				orderedGroups.Add(overLaps[i]);
			}
		}
	}

	private void CalcFovs() {
		if (m_camera == null) {
			xFov = 0;
			yFov = 0;
			return;
		}

		yFov = m_camera.fieldOfView;
		// Derives the horizontal field from the vertical one and the aspect ratio: 60 degrees at
		// 16:9 gives 2 * atan(tan 30° * 1.778), about 91.5 degrees.
		xFov = 2 * Mathf.Atan (Mathf.Tan (yFov * Mathf.Deg2Rad / 2) * m_camera.aspect) * Mathf.Rad2Deg;

		Debug.Log (xFov.ToString ());
	}
	
	public void SetTracker(GameObject target, Camera cam,  Vector2 bufferFromSide) {
		
		m_targetGO = target;
		m_camera = cam;
		m_buffer = bufferFromSide;

		CalcFovs ();
	}
	/// <summary>
	/// Returns false while the position is zero, meaning the target is on screen or not set.
	/// </summary>
	public bool ShouldShow(out Vector3 screenPosition) {
		screenPosition = m_position;
		if (m_position == Vector3.zero) {
			return false;
		}
		return true;
	}
}
