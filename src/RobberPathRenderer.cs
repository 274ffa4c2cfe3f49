/*
 * Draws a robber's planned route as a Vectrosity line. Start creates the line and registers this
 * as the robber's path renderer if none is set. Each Update rebuilds the points from the
 * navigator's node list: either the whole path starting at the robber's position (fullLine), or
 * only the segment given to SetSegment. The line turns grey when another robber is selected while
 * a path is in progress. It is redrawn only when its first or last point moves or when
 * ToggleRevealPath marks it dirty.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;


public class RobberPathRenderer : MonoBehaviour
{	
	public LineStyle lineStyle;
	public Navigator navObj;

	public bool fullLine = true;

	private int lineSize;
	private VectorLine navLine;
	private NavNode startPoint;
	private NavNode endPoint;
	private int lineCapacity = 10;
	
	private bool pathDirty;
	private Vector3 prevStart;
	private Vector3 prevEnd;


	public void SetSegment(NavNode start, NavNode end)
	{
		// A segment turns off full-line mode; a null end means the segment runs to the end of the
		// path.
		fullLine = false;
		startPoint = start;
		endPoint = end;
	}

	public bool IsEmpty()
	{
		return startPoint == null && endPoint == null;
	}	

	void Start()
	{		
		if(!navObj) return;
		Robber robber = navObj.GetComponent<Robber>();
		if(robber && !robber.pathRenderer) robber.pathRenderer = this;

		// The line starts with room for ten points and grows in Update when needed.
		Vector3[] dots = new Vector3[lineCapacity];
		navLine = lineStyle.MakeLine(name, dots);
		
		foreach(Camera camera in Camera.allCameras)
		{
			// Each camera whose name contains "Vectrosity" is set as the line camera in turn, so
			// the last match wins.
			if(camera.name.Contains("Vectrosity"))
			{
				VectorLine.SetCamera(camera);
			}
		}
		
		navLine.Draw3D();
	}
	
	void Update()
	{
		if(!navObj) return;
		Robber robber = navObj.GetComponent<Robber>();
		if (robber)
		{
			// Hidden robbers and drivers get no visible line.
			navLine.active = robber.IsShowing();
		}
		if(robber && robber.IsDriver)
			navLine.active = false;
		
		List<NavNode> nodeList = navObj.GetNavNodeList();
		if(nodeList == null || nodeList.Count == 0)
		{
			if(navLine != null)
				navLine.active = false;
			
			return;
		}
		
		// Draw path only if active
		if (!navLine.active) return;
		
		// In full mode the robber's position comes first. In segment mode it comes first only when
		// the segment starts at the first node and this is not the robber's extra renderer.
		List<Vector3> dots = new List<Vector3>();
		if (fullLine) {
			startPoint = nodeList[0];
			endPoint = null;
			dots.Add(navObj.transform.position);
		} else if(robber && startPoint == nodeList[0] && robber.extraPathRenderer != this) {
			dots.Add(navObj.transform.position);
		}

		// Make sure our startPoint is on our current path, update if necessary
		if (startPoint != null && !ContainsNodeBetween(startPoint, null, endPoint, nodeList)) {
			startPoint = nodeList[0];
		}

		// There will never be an end without a start
		if (!IsEmpty()) {
			// If the segment's end has left the path, no nodes are drawn; a null end draws through
			// to the last node, and null nodes are skipped.
			if (endPoint == null || nodeList.Contains(endPoint)) {
				bool start = false;
				foreach (NavNode node in nodeList) {
					if (!node) continue;
					if (node == startPoint) start = true;
					if (start) dots.Add(node.transform.position);
					if (node == endPoint) break;
				}
			}
		}
		
		// Capacity only grows. For example, 14 points resize the line to 14, and a later 8 keep 14
		// while drawEnd limits drawing to index 7.
		if (dots.Count > lineCapacity) {
			lineCapacity = dots.Count;
			navLine.Resize(lineCapacity);
		}
		lineSize = dots.Count;
		for (int i = 0; i < lineSize; i++) {
			navLine.points3[i] = dots[i];
		}
		bool empty = lineSize == 0;
		navLine.drawEnd = empty ? 0 : lineSize-1;

		Vector3 start3 = empty ? Vector3.zero : dots[0];
		Vector3 end3 = empty ? Vector3.zero : dots[dots.Count-1];

		if (!pathDirty) {
			// Once set, pathDirty stays set until a redraw clears it, so flags set by
			// ToggleRevealPath survive until the next redraw.
			pathDirty = start3 != prevStart || end3 != prevEnd;
		}

		// The line keeps its own color and depth 2 unless a path is in progress for another
		// selected robber; then it turns grey at depth 1.
		if (!Robber.PathInProgress || !Robber.m_lastSelected || Robber.m_lastSelected == navObj) {
			navLine.vectorObject.renderer.material.color = navLine.material.color;
			navLine.depth = 2;
		} else {
			navLine.vectorObject.renderer.material.color = Color.grey;
			navLine.depth = 1;
		}
		navLine.vectorObject.renderer.material.SetFloat("_texOffset", lineStyle.textureOffset);

		// The ends are stored before the dirty check, so the next frame compares against this
		// frame's points.
		prevStart = start3;
		prevEnd = end3;

		// Color and texture offset are applied every frame, but the costly Draw3D runs only when
		// dirty.
		if (!pathDirty) return;

		navLine.SetTextureScale(lineStyle.textureScale);
		
		foreach(Camera camera in Camera.allCameras)
		{
			if(camera.name.Contains("Vectrosity"))
			{
				VectorLine.SetCamera(camera);
			}
		}
				
		navLine.layer = LayerMask.NameToLayer("NavNodes");
		navLine.Draw3D();

		pathDirty = false;
	}
	
	/// <summary>
	/// Tells whether checkNode appears from startNode (or the list start when null) up to and
	/// including endNode (or the list end when null). For example, in [A, B, C] with end B,
	/// checking C returns false.
	/// </summary>
	bool ContainsNodeBetween(NavNode checkNode, NavNode startNode, NavNode endNode, List<NavNode> nodeList) {
		bool start = false;
		foreach (NavNode node in nodeList) {
			if (!startNode || startNode == node) start = true;
			if (start && checkNode == node) return true;
			if (node == endNode) break;
		}
		return false;
	}

	void OnDestroy()
	{
		VectorLine.Destroy(ref navLine);
	}
	
	public static void OnRevealPath()
	{
		ToggleRevealPath(true);
	}
	
	public static void OnDisabledRevealPath()
	{
		ToggleRevealPath(false);
	}
	
	/// <summary>
	/// Enabling marks both renderers of each showing robber dirty, so they redraw on the next
	/// Update. Disabling hands off to the robber's own OnDisabledRevealPath. Null entries and
	/// owners are skipped.
	/// </summary>
	static void ToggleRevealPath(bool enabled) {
		if (InventoryManager.Get()==null) {
			Debug.LogError("Error in { RobberPathRenderer.cs }. Unable to retreive reference to InventoryManager! Robber paths will not be redrawn!.");
			return;
		}
		
		List<RobberInfo> currentRobberList = InventoryManager.Get().Robbers;
		if (currentRobberList==null) {
			Debug.LogError("Error in { RobberPathRenderer.cs }. Unable to retreive reference to the list of active robbers! Robber paths will not be redrawn!.");
			return;
		}
		
		for(int i=0; i < currentRobberList.Count; i++) {
			if((currentRobberList[i]!=null) && (currentRobberList[i].GetOwner()!=null)) {

				Robber scriptRobber = currentRobberList[i].GetOwner().GetComponent<Robber>();
				if ((scriptRobber!=null) && (scriptRobber.IsShowing())) {
					if (enabled) {
						if (scriptRobber.pathRenderer!=null) scriptRobber.pathRenderer.pathDirty = true;
						if (scriptRobber.extraPathRenderer!=null) scriptRobber.extraPathRenderer.pathDirty = true;
					} else {
						scriptRobber.OnDisabledRevealPath();
					}
				}
			}
		}
	}
	
}
