/*
 * Builds and edits a level grid in the editor. Create spawns the folders and prefab instances,
 * then a grid of NavNode objects whose names "NavNode{x}x{y}" carry their grid coordinates. Later
 * steps such as removal, renumbering, row changes and Cleanup parse those names back to find
 * nodes. Objects taken off the map are parked in a hidden "Old" folder, and UpdateMap destroys
 * that folder before it redraws lines, rescales the ground and reapplies the lock state for the
 * current mode. Robber paths are kept per level in a static table, saved to and loaded from JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

[ExecuteInEditMode]
public class LevelBuilder : EditBlock
{
	public static LevelBuilder Instance = null;
	
	#region Building
	public enum BuilderMode
	{
		EDITOR,
		DEVELOPER
	}
	
	[SerializeField]
	private Vector3 gridStartPos = new Vector3();
	public ConstructionKit toolkit;
	
	public Vector2 gridSize;
	[SerializeField]
	private Vector2 nodeOffset;
	public Vector2 NodeOffset { get{ return nodeOffset; } }
	
	[SerializeField]
	private bool isLocked = false;
	public bool IsLocked { get { return isLocked; } }

	public Material nodeLineMat;
	public Material bankLineMat;
	public Material copLineMat;
	private bool showDebugLines = true;

	#region OptimalPaths
	/// <summary>
	/// Keyed by level name and shared by every builder. RegisterOptimalPath and LoadOptimalPaths
	/// fill it, and SaveOptimalPaths writes all of it.
	/// </summary>
	private static Dictionary<string, List<NavPathSaver.PathInfo>> optimalPaths = new Dictionary<string, List<NavPathSaver.PathInfo>>();
	#endregion
	
	#region LevelObjects
	[SerializeField]
	private List<GameObject> objects = new List<GameObject>();	
	[SerializeField]
	private LevelCursor cursor = null;
	[SerializeField]
	private NodeLinesManager nodesLineManager = null;
	
	[SerializeField]
	private GameObject levelFolder = null;
	[SerializeField]
	private GameObject gameplayFolder = null;
	[SerializeField]
	private GameObject mapFolder = null;
	[SerializeField]
	private GameObject actorsFolder = null;
	[SerializeField]
	private GameObject gameplayManager = null;
	[SerializeField]
	private GameObject linesFolder = null;
	[SerializeField]
	private GameObject oldFolder = null;
	[SerializeField]
	private GameObject cameraAndControls = null;
	[SerializeField]
	private GameObject thePlane = null;
	
	[SerializeField]
	private BuilderMode curMode = BuilderMode.EDITOR;
	public BuilderMode CurMode { get { return curMode; } }
	
	public RobberInfo.ACCOMPLICE_TYPE leaderType = RobberInfo.ACCOMPLICE_TYPE.LEADER;
	public RobberInfo.ACCOMPLICE_TYPE defaultLeader = RobberInfo.ACCOMPLICE_TYPE.LEADER;
	#endregion
	
	/// <summary>
	/// EDITOR locks the tracked objects, the cursor and the node line box, and DEVELOPER unlocks
	/// them. forceSwitch reapplies the flags even when the mode is unchanged, which UpdateMap and
	/// Demolish rely on after objects are added or removed.
	/// </summary>
	public void SwitchMode(BuilderMode mode, bool forceSwitch)
	{
		if(curMode == mode && !forceSwitch) return;
		
		if(mode == BuilderMode.EDITOR)
		{
			Lock();
			if(cursor)
			{
				LockObject(cursor.gameObject);
			}
			if(nodesLineManager)
			{
				LockObject(nodesLineManager.lineBox);
			}
			LockObject(levelFolder.gameObject);
		}
		else if(mode == BuilderMode.DEVELOPER)
		{
			Unlock();
			if(cursor)
			{
				UnlockObject(cursor.gameObject);
			}
			if(nodesLineManager)
			{
				UnlockObject(nodesLineManager.lineBox);
			}
			UnlockObject(levelFolder.gameObject);
		}
		
		if(cameraAndControls)
		{
		    DirtyEverything(cameraAndControls);
		}
		
		if(levelFolder)
		{
		    DirtyEverything(levelFolder);
		}
		
		curMode = mode;
	}
	#endregion
	
	#region EventResponses
	public override void Create()
	{
		// The editor-only folder (cursor and node lines, hidden by StartGame) and the level the game reads.
		levelFolder = AddFolder("Level", gameObject);
		// The cursor and node lines sit under the Level folder, so hiding that folder in StartGame
		// hides them too.
		cursor = AddInstance(toolkit.cursor, "Cursor", levelFolder).GetComponent<LevelCursor>();
		cursor.levelBuilder = this;
		nodesLineManager = AddFolder("NodeLines", levelFolder).AddComponent<NodeLinesManager>();
		nodesLineManager.levelBuilder = this;
		nodesLineManager.Create();

		AddInstance(toolkit.gameManager, "GameManager", null);
		// The GamePlay instance is both the gameplay manager and the parent of the Map, Actors and
		// Lines folders.
		gameplayManager = gameplayFolder = AddInstance(toolkit.gameplay, "GamePlay", null);
		mapFolder = AddFolder("Map", gameplayFolder);
		actorsFolder = AddFolder("Actors", gameplayFolder);
		linesFolder = AddFolder("Lines", gameplayFolder);
		cameraAndControls = AddInstance(toolkit.cameraAndControls, "CameraAndControls", null);
		thePlane = AddInstance(toolkit.groundPlane, "Ground", null);
		AddInstance(toolkit.scenery, "Scenery", null);

		// Nodes stand two node widths apart, leaving room for the half-step nodes of PopulateHalf, in a
		// grid centred on the builder.
		Vector3 nodeExtents = toolkit.basicNode.collider.bounds.extents;
		nodeOffset = new Vector2(nodeExtents.x * 4f, nodeExtents.z * 4f);
		// With gridSize (5,3) and node extents of 0.5, nodeOffset is (2,2) and the start is the
		// builder position minus (4,0,2). Node 0x0 then lands at -(4,0,2) and node 4x2 at
		// +(4,0,2). PopulateGrid and UpdateMap below need both values, so they must be set first.
		gridStartPos = transform.position - new Vector3((gridSize.x - 1) * nodeOffset.x, 0f, (gridSize.y - 1) * nodeOffset.y) / 2f;

		base.Create();
		PopulateGrid();
		UpdateMap();
	}

	private GameObject AddFolder(string name, GameObject parent)
	{
		GameObject folder = new GameObject(name);
		folder.transform.parent = parent.transform;
		objects.Add(folder);
		return folder;
	}

	private GameObject AddInstance(GameObject prefab, string name, GameObject parent)
	{
		// The instance is recorded in objects, so Lock, Unlock and Demolish reach it later.
		GameObject obj = (GameObject)Instantiate(prefab);
		obj.name = name;
		if(parent)
		{
			obj.transform.parent = parent.transform;
		}
		objects.Add(obj);
		return obj;
	}
	
	/// <summary>
	/// Loop values are floats, so a start of 0.5 produces half-step nodes named like
	/// "NavNode0.5x1". With start 0 and end 3, x runs 0, 1, 2.
	/// </summary>
	private void CreateNodes(float startX, float startY, float endX, float endY)
	{
		// One node per whole step from the start, end values exclusive as in RemoveNodes.
		for(float x = startX; x < endX; x++)
		{
			for(float y = startY; y < endY; y++)
			{
				CreateNode(new Vector3(gridStartPos.x + x * nodeOffset.x, gridStartPos.y, gridStartPos.z + y * nodeOffset.y)).name = "NavNode" + x + "x" + y;
			}
		}
	}
	
	/// <summary>
	/// Matching uses the coordinates parsed from node names, not positions. A range of x from 0 to
	/// 1 therefore also catches half-step nodes at x = 0.5.
	/// </summary>
	private void RemoveNodes(int startX, int startY, int endX, int endY)
	{
		NavNode[] nodes = mapFolder.GetComponentsInChildren<NavNode>();

		foreach(NavNode node in nodes)
		{
			if(!node) continue;

			Vector2 nodeGridPos = GetNodeGridPos(node.name);
			float gridX = nodeGridPos.x;
			float gridY = nodeGridPos.y;

			if(gridX >= startX && gridX < endX && gridY >= startY && gridY < endY)
			{
				RemoveFromMap(node);
			}
		}
	}
	
	/// <summary>
	/// Unlinks the node from its neighbours and from every Navigator's path, and moves it and any
	/// navigator standing on it into Old. Nothing is destroyed here; that waits until UpdateMap
	/// deletes the Old folder.
	/// </summary>
	public void RemoveFromMap(NavNode node)
	{
		GameObject[] actorsAtNode = GetNavigatorsAt(node.transform.position);
		foreach(GameObject actor in actorsAtNode)
		{
			if(actor)
				AddToOld(actor);
		}

		foreach(GameObject adjNodeObj in node.NodeObjects)
		{
			if(!adjNodeObj) continue;

			NavNode adjNode = adjNodeObj.GetComponent<NavNode>();
			if(adjNode)
			{
				adjNode.NodeObjects.Remove(node.gameObject);
			}
		}

		Navigator[] navs = actorsFolder.GetComponentsInChildren<Navigator>();

		foreach(Navigator nav in navs)
		{
			if(nav)
			{
				nav.NavNodeObjList.Remove(node.gameObject);
			}
		}

		AddToOld(node.gameObject);
	}
	
	public GameObject CreateNode(Vector3 position)
	{
		GameObject node = (GameObject)Instantiate(toolkit.basicNode, position, Quaternion.identity);
		objects.Add(node);
		AddToMap(node);
		return node;
	}
	
	/// <summary>
	/// Robbers are renamed "Robber" plus their type and get their own RobberPathRenderer, and cops
	/// get a CopPathRenderer. These renderers are added as components on the single Lines folder,
	/// and only for actors that have a LineStyle.
	/// </summary>
	public void AddToActors(GameObject actor)
	{
		actor.transform.parent = actorsFolder.transform;

		LineStyle lineStyle = actor.GetComponent<LineStyle>();
		if(lineStyle)
		{
			Robber robber = actor.GetComponent<Robber>();
			if(robber)
			{
				actor.name = "Robber" + robber.robberType;
				RobberPathRenderer renderer = (RobberPathRenderer)linesFolder.AddComponent(typeof(RobberPathRenderer));
				renderer.lineStyle = lineStyle;
				renderer.navObj = actor.GetComponent<Navigator>();
			}
			else if(actor.GetComponent<Cop>())
			{
				actor.name = "Cop";
				CopPathRenderer renderer = (CopPathRenderer)linesFolder.AddComponent(typeof(CopPathRenderer));
				renderer.lineStyle = lineStyle;
			}
		}

		DirtyEverything(gameplayManager);
		DirtyEverything(actor);

		// Keeps new actors hidden to match a builder that is already locked.
		if(isLocked)
		{
			LockObject(actor);
		}
	}
	
	public void AddToMap(GameObject node)
	{
		node.transform.parent = mapFolder.transform;

		DirtyEverything(node);
		DirtyEverything(mapFolder);

		if(isLocked)
		{
			LockObject(node);
		}
	}

	protected override void Run()
	{
		base.Run();
	}
	
	/// <summary>
	/// cursor holds the LevelCursor component, so this destroys that component. The cursor object
	/// itself is destroyed as part of objects.
	/// </summary>
	public override void Demolish()
	{
		base.Demolish();
		
		foreach(GameObject obj in objects)
		{
			DestroyImmediate(obj);
		}
		
		objects.Clear();
		DestroyImmediate(cursor);
		
		SwitchMode(curMode, true);
	}
	
	public override void HandleEvent(Event curEvent)
	{
		base.HandleEvent(curEvent);
		// Needs the cursor from Create, since there is no null check here.
		cursor.HandleEvent(curEvent);
	}
	#endregion
	
	#region Locking/Unlocking
	public void LockObject(GameObject obj)
	{
		// The early return also ends the recursion. GetComponentsInChildren includes obj's own
		// Transform, and by then obj already carries the flags.
		if(!obj || obj.hideFlags == (HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable))
		{
			return;
		}
		obj.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
		
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach(Transform child in children)
		{
			if(child)
			{
				LockObject(child.gameObject);
			}
		}
		
		DirtyEverything(obj);
	}
	
	public void UnlockObject(GameObject obj)
	{
		// As in LockObject, the flag check stops the call on obj's own Transform from recursing
		// again.
		if(!obj || obj.hideFlags == HideFlags.None)
		{
			return;
		}
		
		obj.hideFlags = HideFlags.None;
		
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach(Transform child in children)
		{
			if(child)
			{
				UnlockObject(child.gameObject);
			}
		}
		
		DirtyEverything(obj);
	}
	
	public void Lock()
	{
		foreach(GameObject obj in objects)
		{
			LockObject(obj);
		}
		
		isLocked = true;
		DirtyEverything(gameObject);
	}
	
	public void Unlock()
	{
		foreach(GameObject obj in objects)
		{
			UnlockObject(obj);
		}

		isLocked = false;
		Debug.Log("Unlocking the LevelBuilder");
		DirtyEverything(gameObject);
	}
	#endregion
	
	#region Grid Positioning
	/// <summary>
	/// Snaps a world position to the nearest half grid step and returns it. node is set to an
	/// existing Map node within 0.1 units of that point, or null if there is none.
	/// </summary>
	public Vector3 GetGridPosition(Vector3 position, out NavNode node)
	{
		Vector3 curPos = new Vector3();
		curPos.y = gridStartPos.y;
		
		// With a start x of 0 and an offset of 2, a position x of 2.6 gives 1.3, which rounds to
		// step 3 of 2, so 1.5 and a returned x of 3.
		float gridX = GetGridRow(position.x, 2);
		float gridZ = GetGridColumn(position.z, 2);
		
		curPos.x = gridStartPos.x + (gridX * NodeOffset.x);
		curPos.z = gridStartPos.z + (gridZ * NodeOffset.y);
		
		//check for ledge assignment
		bool placed = !(gridX == (int)gridX && gridZ == (int)gridZ);
		
		//eventually, we want to unify the ledge and normal placements into one type... for now, just force a ledge.
		if(!placed)
		{
			if(gridX == (int)gridX)
				gridX += 0.5f;
			else if(gridZ == (int)gridZ)
				gridZ += 0.5f;
			
			placed = true;
		}
		
		//attempt at preventing duplicates
		NavNode[] nodes = mapFolder.GetComponentsInChildren<NavNode>();
		node = null;
		
		foreach(NavNode curNode in nodes)
		{
			if(!curNode) continue;
			
			// A squared distance below 0.01 means within 0.1 world units. The same tolerance is
			// used in GetCopAt, GetObjectsAt and GetNavigatorsAt.
			if((curNode.gameObject.transform.position - curPos).sqrMagnitude < 0.01f)
			{
				node = curNode;
				break;
			}
		}
		
		return curPos;
	}

	public GameObject GetCopAt(Vector3 position)
	{
		Component[] cops = actorsFolder.GetComponentsInChildren(typeof(Cop));
		foreach(Component cop in cops)
		{
			if(!cop) continue;

			if((cop.gameObject.transform.position - position).sqrMagnitude < 0.01f)
			{
				return cop.gameObject;	
			}
		}
		return null;
	}
	
	/// <summary>
	/// Rounds to 1/steps of a cell and clamps to 0 through gridSize.x-1. Mathf.RoundToInt sends
	/// exact .5 values to the even integer.
	/// </summary>
	private float GetGridRow(float xPosition, int steps)
	{
		float gridX = (xPosition - gridStartPos.x) / NodeOffset.x;
		gridX = Mathf.RoundToInt(gridX * steps) / (float)steps;

		return Mathf.Clamp(gridX, 0f, gridSize.x-1);
	}
	
	private float GetGridColumn(float zPosition, int steps)
	{
		float gridZ = (zPosition - gridStartPos.z) / NodeOffset.y;
		gridZ = Mathf.RoundToInt(gridZ * steps) / (float)steps;

		return Mathf.Clamp(gridZ, 0f, gridSize.y-1);
	}
	#endregion

	public void UpdateNodeLines()
	{
		if(!nodesLineManager) return;

		nodesLineManager.UpdateLines(mapFolder, actorsFolder);
	}

	/// <summary>
	/// Sets the static Instance and picks the leader type. A non-empty mission value must be an
	/// ACCOMPLICE_TYPE name, because Enum.Parse throws for any other text.
	/// </summary>
	public void StartGame()
	{
		Instance = this;

		string mainRobberPref = MissionManager.Get().GetMainRobber(Application.loadedLevelName);
		if(mainRobberPref != string.Empty)
		{
			leaderType = (RobberInfo.ACCOMPLICE_TYPE)System.Enum.Parse(typeof(RobberInfo.ACCOMPLICE_TYPE), mainRobberPref);
		}
		else
		{
			leaderType = defaultLeader;
		}

		nodesLineManager.UpdateLines(mapFolder, actorsFolder);

		if(cursor)
		{
			cursor.gameObject.SetActive(false);
		}

		if(curMode == BuilderMode.DEVELOPER)
		{
			Unlock();
			if(cursor)
			{
				UnlockObject(cursor.gameObject);
			}
		}
		else if(curMode == BuilderMode.EDITOR)
		{
			Lock();
			if(cursor)
			{
				LockObject(cursor.gameObject);
			}
		}
		else
		{
			SwitchMode (BuilderMode.EDITOR, true);
			StartGame();
		}

		Robber[] robbers = actorsFolder.GetComponentsInChildren<Robber>();
		foreach(Robber robber in robbers)
		{
			if(robber.IsAccomplice)
			{
				robber.Hide();
			}
		}

		// Deactivating the Level folder hides the cursor and editor node lines during play.
		levelFolder.SetActive(false);
	}
		
	/// <summary>
	/// Only stops tracking the object, which is not destroyed.
	/// </summary>
	public void RemoveFromObjects(GameObject obj)
	{
		objects.Remove(obj);

		DirtyEverything(gameObject);
		DirtyEverything(gameplayManager);
	}
	
	/// <summary>
	/// Moves every link of oldNode to newNode on both sides and swaps oldNode for newNode in each
	/// Navigator path. oldNode keeps its own list.
	/// </summary>
	public void ReplaceNode(NavNode oldNode, NavNode newNode)
	{
		if(!oldNode || !newNode) return;

		// Clearing first stops links newNode already had from surviving next to the copied ones.
		newNode.NodeObjects.Clear();
		foreach(GameObject adjNode in oldNode.NodeObjects)
		{
			if(adjNode != null)
			{
				NavNode node = adjNode.GetComponent<NavNode>();
				newNode.NodeObjects.Add(node.gameObject);
				node.NodeObjects.Add(newNode.gameObject);
				node.NodeObjects.Remove(oldNode.gameObject);

				DirtyEverything(adjNode);
			}
		}
		
		Component[] actors = actorsFolder.GetComponentsInChildren(typeof(Navigator));

		foreach(Component actor in actors)
		{
			Navigator nav = (Navigator)actor;
			for(int i = 0; i < nav.NavNodeObjList.Count; i++)
			{
				if(nav.NavNodeObjList[i] == oldNode.gameObject)
				{
					nav.NavNodeObjList[i] = newNode.gameObject;
				}
			}

			DirtyEverything(nav.gameObject);
		}

		DirtyEverything(newNode.gameObject);
		DirtyEverything(mapFolder);
	}
	
	/// <summary>
	/// Searches every Transform under GamePlay, folders included. With includeNodes false, objects
	/// tagged NAVNODE are left out. The local list hides the objects field.
	/// </summary>
	public GameObject[] GetObjectsAt(Vector3 position, bool includeNodes)
	{
		List<GameObject> objects = new List<GameObject>();
		Transform[] temp = gameplayFolder.GetComponentsInChildren<Transform>();
		foreach(Transform obj in temp)
		{
			if(!obj) continue;
			
			if((obj.position - position).sqrMagnitude < 0.01f)
			{
				if(includeNodes || (!includeNodes && obj.tag != "NAVNODE"))
				{
					objects.Add(obj.gameObject);
				}
			}
		}
		
		return objects.ToArray();
	}
	
	public GameObject[] GetNavigatorsAt(Vector3 position)
	{
		List<GameObject> navigators = new List<GameObject>();
		Navigator[] temp = actorsFolder.GetComponentsInChildren<Navigator>();
		foreach(Navigator nav in temp)
		{
			if(!nav) continue;
			
			if((nav.transform.position - position).sqrMagnitude < 0.01f)
			{
				navigators.Add(nav.gameObject);
			}
		}
		
		return navigators.ToArray();
	}
	
	public void DirtyEverything(GameObject obj)
	{
		if(!obj) return;

	}

	#region Map Update
	public void UpdateMap()
	{
		// Objects named "Store", and each "VectorCam", are destroyed. The loop repeats because
		// GameObject.Find returns one match per call.
		GameObject temp = GameObject.Find("Store");
		if(temp)
		{
			DestroyImmediate(temp);
		}
		
		while(true)
		{
			temp = GameObject.Find("VectorCam");
			if(temp)
			{
				DestroyImmediate(temp);
			}
			else break;
		}
		
		if(!thePlane)
		{
			thePlane = GameObject.Find("Ground");
		}
		
		if(thePlane)
		{
			GameObject defaultPlane = toolkit.groundPlane;
			// A temporary ground instance is measured for its unscaled collider size, then
			// destroyed.
			GameObject test = (GameObject)Instantiate(defaultPlane);
			Vector3 boundExtents = (test.collider.bounds.extents - test.collider.bounds.center) * 2f;
			// The ground spans one extra cell in each axis. gridSize.x = 5 with an offset of 2
			// asks for 12 world units, divided by the measured width.
			Vector2 scale = new Vector2((gridSize.x + 1) * NodeOffset.x / boundExtents.x, (gridSize.y + 1) * NodeOffset.y / boundExtents.z);
		    thePlane.transform.localScale = new Vector3(scale.x, 0, scale.y);
			
		    DirtyEverything(thePlane);
			DestroyImmediate(test);
		}
		
		nodesLineManager.nodeLineMat = nodeLineMat;
		nodesLineManager.bankLineMat = bankLineMat;
		nodesLineManager.copLineMat = copLineMat;

		nodesLineManager.UpdateLines(mapFolder, actorsFolder);

		// This is where objects parked by AddToOld are actually destroyed.
		if(oldFolder)
		{
			objects.Remove(oldFolder);
			DestroyImmediate(oldFolder);
			oldFolder = null;
		}

		if(cursor)
	   		cursor.ClearEventStacks();

	   	if(!cameraAndControls)
		    cameraAndControls = GameObject.Find("CameraAndControls");
	    
		SwitchMode(curMode, true);
	}
	#endregion

	/// <summary>
	/// Creates the inactive Old folder on first use and tracks it, so UpdateMap can destroy it.
	/// </summary>
	public void AddToOld(GameObject obj)
	{
		if(!oldFolder)
		{
			oldFolder = AddFolder("Old", gameObject);
			oldFolder.SetActive(false);
		}

		if(obj)
		{
			Security_Building alarm = obj.GetComponentInChildren<Security_Building>();
			// An alarm building is detached from its bank before being parked, so the bank no
			// longer lists it.
			if(alarm && alarm.Bank)
			{
				alarm.Bank.RemoveAlarm(alarm);
			}
			obj.transform.parent = oldFolder.transform;
		}
	}

	/// <summary>
	/// Checks only the tracked top-level objects, not their children.
	/// </summary>
	public GameObject[] GetGameObjectsWithTag(string theTag)
	{
		List<GameObject> tagged = new List<GameObject>();
		foreach(GameObject obj in objects)
		{
			if(obj.tag == theTag)
			{
				tagged.Add(obj);
			}
		}

		return tagged.ToArray();
	}

    /// <summary>
    /// Shifts the number in each Map node's name by one, on x when isRow is true and on y
    /// otherwise. Renaming "NavNode0x2" on x with isAdding gives "NavNode1x2", which frees index 0
    /// for a new column.
    /// </summary>
    private void ChangeNodeNumeration(bool isAdding, bool isRow)
	{
		NavNode[] nodes = mapFolder.GetComponentsInChildren<NavNode>();

		foreach(NavNode node in nodes)
		{
			if(!node) continue;

			Vector2 nodeGridPos = GetNodeGridPos(node.name);

			if(isRow)
			{
				node.name = "NavNode" + (isAdding ? nodeGridPos.x + 1 : nodeGridPos.x - 1) + "x" + nodeGridPos.y;
			}
			else
			{
				node.name = "NavNode" + nodeGridPos.x + "x" + (isAdding ? nodeGridPos.y + 1 : nodeGridPos.y - 1);
			}
		}
	}

	private void MoveEverything(float x, float y, float z)
	{
		MoveEverything(new Vector3(x, y, z));
	}

	/// <summary>
	/// Shifts gridStartPos, the actors, the Map nodes and Scenery. The ground is rescaled by
	/// UpdateMap but not moved.
	/// </summary>
	private void MoveEverything(Vector3 offset)
	{
		gridStartPos += offset;

		Navigator[] actors = actorsFolder.GetComponentsInChildren<Navigator>();
		NavNode[] nodes = mapFolder.GetComponentsInChildren<NavNode>();

		foreach(Navigator actor in actors)
		{
			if(actor)
			{
				actor.transform.position += offset;
			}
		}

		foreach(NavNode node in nodes)
		{
			if(node)
			{
				node.transform.position += offset;
			}
		}

		GameObject scenery = GameObject.Find("Scenery");
		if(scenery)
		{
			scenery.transform.position += offset;
		}	
	}

	#region Cleanup
	/// <summary>
	/// The first pass breaks any link that passes over other nodes and rebuilds it as a chain
	/// through them. The second pass drops dead links and removes nodes left with none. Cops whose
	/// paths are now empty are removed, bank alarms are pruned, and the lines are redrawn.
	/// </summary>
	public void Cleanup()
	{	
		NavNode[] nodes = mapFolder.GetComponentsInChildren<NavNode>();
		foreach(NavNode node in nodes)
		{
	 		if(!node) continue;
				
			Queue<LevelEvent> events = new Queue<LevelEvent>();
			List<int> toRemove = new List<int>();

			for(int i = 0; i < node.NodeObjects.Count; i++)
			{
				if(node.NodeObjects[i])
				{
					GameObject adjObj = node.NodeObjects[i];
					List<NavNode> found = GetNodesBetween(node, adjObj.GetComponent<NavNode>());
					if(found.Count > 0)
					{
						// Indices are collected and removed afterwards in reverse, so earlier
						// removals do not shift later indices while the list is being read.
						toRemove.Add(i);
						adjObj.GetComponent<NavNode>().NodeObjects.Remove(node.gameObject);

						// Connections are queued and run only after this node's direct links are
						// removed. The chain is node, then found[0] through the last found node,
						// then the far neighbour.
						events.Enqueue(new LevelEventConnection(this, node, found[0]));
						events.Enqueue(new LevelEventConnection(this, found[found.Count-1], adjObj.GetComponent<NavNode>()));
						
						for(int j = 0; j < found.Count - 1; j++)
						{
							events.Enqueue(new LevelEventConnection(this, found[j], found[j+1]));
						}
					}
				}
			}
		
			for(int i = toRemove.Count - 1; i >= 0; i--)
			{
				node.NodeObjects.RemoveAt(toRemove[i]);
			}
			
			while(events.Count > 0)
			{
				events.Dequeue().DoEvent();
			}
		}

		//second pass, get rid of the unintentionals
		foreach(NavNode node in nodes)
		{
			if(!node) continue;
			List<int> toRemove = new List<int>();
			for(int i = 0; i < node.NodeObjects.Count; i++)
			{
				if(!node.NodeObjects[i])
				{
					toRemove.Add(i);
				}
			}
			for(int i = toRemove.Count - 1; i >=0; i--)
			{
				node.NodeObjects.RemoveAt(toRemove[i]);
			}

			DirtyEverything(node.gameObject);

			// Destroyed nodes stay in the nodes array but read as null under Unity's equality, so
			// the checks above skip them.
			if(node.NodeObjects.Count == 0)
			{
				RemoveFromObjects(node.gameObject);
				DestroyImmediate(node.gameObject);
			}
		}

		Cop[] cops = actorsFolder.GetComponentsInChildren<Cop>();

		foreach(Cop cop in cops)
		{
			if(!cop) continue;

			Navigator nav = cop.gameObject.GetComponent<Navigator>();
			if(!nav) continue;

			List<int> toRemove = new List<int>();

			for(int i = 0; i < nav.NavNodeObjList.Count; ++i)
			{
				if(!nav.NavNodeObjList[i])
				{
					toRemove.Add(i);
				}
			}

			for(int i = toRemove.Count - 1; i >= 0; --i)
			{
				nav.NavNodeObjList.RemoveAt(toRemove[i]);
			}

			if(nav.NavNodeObjList.Count == 0)
			{
				RemoveFromObjects(cop.gameObject);
				DestroyImmediate(cop.gameObject);
			}
		}

		Bank_Building[] mapBanks = mapFolder.GetComponentsInChildren<Bank_Building>();

		foreach(Bank_Building bank in mapBanks)
		{
			if(!bank) continue;
			bank.CleanAlarms();
		}

		UpdateNodeLines();
	}

	/// <summary>
	/// Expects the "NavNode" prefix (7 characters) followed by "x". For "NavNode3x1.5" the first
	/// 'x' is at index 8, giving 3 and 1.5.
	/// </summary>
	private Vector2 GetNodeGridPos(string nodeName)
	{
		Vector2 nodeGridPos = new Vector2();

		int separatorIndex = nodeName.IndexOf('x');
		string nodeX = nodeName.Substring(7, separatorIndex - 7);
		string nodeY = nodeName.Substring(separatorIndex+1);

		nodeGridPos.x = float.Parse(nodeX);
		nodeGridPos.y = float.Parse(nodeY);

		return nodeGridPos;
	}

	/// <summary>
	/// Scans cells from one's coordinates up to two's in half steps. It returns nothing unless
	/// two's coordinates are at least one's, and it leaves out both end nodes.
	/// </summary>
	List<NavNode> GetNodesBetween(NavNode one, NavNode two)
	{
		List<NavNode> nodes = new List<NavNode>();
		
		Vector2 nodePosOne = GetNodeGridPos(one.name);
		Vector2 nodePosTwo = GetNodeGridPos(two.name);

		for(float i = nodePosOne.x; i <= nodePosTwo.x; i += 0.5f)
		{
			for(float j = nodePosOne.y; j <= nodePosTwo.y; j += 0.5f)
			{
				// Found by name with GameObject.Find, which skips inactive objects such as those
				// parked in Old.
				GameObject temp = GameObject.Find("NavNode" + i + "x" + j);
				if(!temp) continue;

				Vector2 tmpPos = new Vector2(i, j);
				if(tmpPos == nodePosOne || tmpPos == nodePosTwo) continue;

				Vector2 dirToTwo = (nodePosTwo - nodePosOne).normalized;
				Vector2 dirToCandidate = (tmpPos - nodePosOne).normalized;
				// A dot product above 0.9995 keeps candidates within about 1.8 degrees of the
				// line. From 0x0 to 2x0, node 1x0 gives 1 and is kept, while 1x0.5 gives about
				// 0.894 and is skipped.
				if(Vector2.Dot(dirToTwo, dirToCandidate) > 0.9995f)
				{
					Debug.Log(temp.name + " found between " + one.name + " and " + two.name);
					nodes.Add(temp.GetComponent<NavNode>());
				}
			}
		}

		return nodes;
	}
	#endregion

	#region Generation Events
	/// <summary>
	/// Adds half-step nodes at the cell centres (x.5, y.5), at the vertical midpoints (x, y.5) and
	/// at the horizontal midpoints (x.5, y).
	/// </summary>
	public void PopulateHalf()
	{
		CreateNodes(0.5f, 0.5f, gridSize.x, gridSize.y);
		CreateNodes(0, 0.5f, gridSize.x, gridSize.y);
		CreateNodes(0.5f, 0, gridSize.x, gridSize.y);
	}

	public void PopulateGrid()
	{
		CreateNodes(0, 0, gridSize.x, gridSize.y);
	}
	#endregion

	#region AddRemoveDir
	public enum Direction
	{
		LEFT,
		RIGHT,
		TOP,
		BOTTOM
	}

	/// <summary>
	/// gridSize changes only after the switch, so the calls inside still see the old size.
	/// UpdateMap then rescales the ground and redraws the lines.
	/// </summary>
	public void AddRow(Direction dir)
	{
		Debug.Log("Adding row " + dir.ToString());

		Vector2 newGridSize = new Vector2(gridSize.x, gridSize.y);

		switch(dir)
		{
			case Direction.LEFT:
				newGridSize.x++;

				// Names move up first so the new column can take index 0. gridStartPos moves one
				// cell left to place it.
				ChangeNodeNumeration(true, true);

				gridStartPos.x -= nodeOffset.x;
				CreateNodes(0, 0, 1, (int)gridSize.y);
				// With an offset of 2, the grid grows by 2 on the left and everything shifts right
				// by 1 to stay centred on the builder. MoveEverything also moves gridStartPos.
				MoveEverything(nodeOffset.x / 2f, 0, 0);
				break;
			case Direction.RIGHT:
				newGridSize.x++;

				CreateNodes((int)gridSize.x, 0, (int)newGridSize.x, (int)gridSize.y);
				MoveEverything(-nodeOffset.x / 2f, 0, 0);
				break;
			case Direction.TOP:
				newGridSize.y++;

				ChangeNodeNumeration(true, false);

				gridStartPos.z -= nodeOffset.y;
				CreateNodes(0, 0, (int)gridSize.x, 1);
				MoveEverything(0, 0, nodeOffset.y / 2f);
				break;
			case Direction.BOTTOM:
				newGridSize.y++;

				CreateNodes(0, (int)gridSize.y, (int)gridSize.x, (int)newGridSize.y);
				MoveEverything(0, 0, -nodeOffset.y / 2f);
				break;
		}

		gridSize = newGridSize;

		UpdateMap();
	}

	public void RemoveRow(Direction dir)
	{
		Debug.Log("Removing row " + dir.ToString());

		Vector2 newGridSize = new Vector2(gridSize.x, gridSize.y);
		
		switch(dir)
		{
		case Direction.LEFT:
			newGridSize.x--;

			// Removed nodes are reparented to Old, so the renumbering below no longer finds them
			// under Map.
			RemoveNodes(0, 0, 1, (int)gridSize.y);
			
			ChangeNodeNumeration(false, true);

			gridStartPos.x += nodeOffset.x;
			MoveEverything(-nodeOffset.x / 2f, 0, 0);
			break;
		case Direction.RIGHT:
			newGridSize.x--;

			RemoveNodes((int)newGridSize.x, 0, (int)gridSize.x, (int)gridSize.y);
			MoveEverything(nodeOffset.x / 2f, 0, 0);
			break;
		case Direction.TOP:
			newGridSize.y--;

			RemoveNodes(0, 0, (int)gridSize.x, 1);

			ChangeNodeNumeration(false, false);

			gridStartPos.z += nodeOffset.y;
			MoveEverything(0, 0, -nodeOffset.y / 2f);
			break;
		case Direction.BOTTOM:
			newGridSize.y--;

			RemoveNodes(0, (int)newGridSize.y, (int)gridSize.x, (int)gridSize.y);
			MoveEverything(0, 0, nodeOffset.y / 2f);
			break;
		}
		
		gridSize = newGridSize;

		UpdateMap();
	}
	#endregion
	#region Optimal Paths
	/// <summary>
	/// Rebuilds this level's entry from scratch. The showing robber that is riding goes first,
	/// followed by every other showing robber, and then all levels are saved.
	/// </summary>
	public void RegisterOptimalPath()
	{
		string level = Application.loadedLevelName;
		if(optimalPaths.ContainsKey(level))
		{
			optimalPaths[level] = new List<NavPathSaver.PathInfo>();
		}
		else
		{
			optimalPaths.Add(level, new List<NavPathSaver.PathInfo>());
		}

		Robber[] robbers = actorsFolder.GetComponentsInChildren<Robber>();
		Robber mainRobber = null;
		foreach(Robber robber in robbers)
		{
			if(robber.IsShowing() && robber.IsRiding)
			{
				mainRobber = robber;
				break;
			}
		}
		if(mainRobber)
		{
			optimalPaths[level].Add(NavPathSaver.PathInfo.FromRobber(mainRobber));
		}
		foreach(Robber robber in robbers)
		{
			if(robber.IsShowing() && robber != mainRobber)
			{
				optimalPaths[level].Add(NavPathSaver.PathInfo.FromRobber(robber));
			}
		}

		SaveManager.Save("OptimalPaths",
		                 Application.dataPath + "/Resources/TextAssets/OptimalPaths.bytes", 
		                 SaveOptimalPaths, false);
	}

	public void RecoverOptimalPaths()
	{
		if(optimalPaths.ContainsKey(Application.loadedLevelName))
		{
			Robber[] robbers = actorsFolder.GetComponentsInChildren<Robber>();

			foreach(NavPathSaver.PathInfo path in optimalPaths[Application.loadedLevelName])
			{
				foreach(Robber robber in robbers)
				{
					// Only showing robbers whose type matches a saved path are replayed. Each
					// matching robber's old path and node counts are cleared before HoverOn walks
					// the saved node names.
					if(robber.IsShowing() && robber.robberType == path.type)
					{
						//prevent duplicates
						if(robber.robberType == RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN) 
							continue;

						foreach(NavNode node in robber.NavNodeList)
						{
							node.RemoveAllRobberCounts(robber);
						}
						robber.NavNodeList.Clear();

						foreach(string strName in path.lastPath)
						{
							GameObject node = GameObject.Find(strName);
							if(node)
							{
								robber.HoverOn(node.GetComponent<NavNode>());
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Cuts each matching robber's path back to its first node, then removes the robber from every
	/// node of the saved path and tells the game manager.
	/// </summary>
	public void ClearOptimalPaths()
	{
		// The manager is looked up by the MGMT tag before the level check, so it must exist even
		// when nothing is stored.
		CNR_GameManager manager = GameObject.FindGameObjectWithTag("MGMT").GetComponent<CNR_GameManager>();

		if(!optimalPaths.ContainsKey(Application.loadedLevelName)) return;

		Robber[] robbers = actorsFolder.GetComponentsInChildren<Robber>();
		foreach(NavPathSaver.PathInfo path in optimalPaths[Application.loadedLevelName])
		{
			foreach(Robber robber in robbers)
			{
				if(robber.IsShowing() && robber.robberType == path.type)
				{
					//prevent duplicates
					if(robber.robberType == RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN) 
						continue;
					if(robber.NavNodeList != null && robber.NavNodeList.Count > 1)
					{
						robber.NavNodeList.RemoveRange(1, robber.NavNodeList.Count-1);
					}

					foreach(string strName in path.lastPath)
					{
						GameObject node = GameObject.Find(strName);
						if(node)
						{
							node.GetComponent<NavNode>().RemoveRobber(robber);
							manager.RemoveNode(node.GetComponent<NavNode>());
						}
					}
				}
			}
		}
	}
	#endregion
	#region Serialization
	/// <summary>
	/// Produces {"levels":[{"name":level,"paths":[{"path":text}]}]}. Each path is stored as its
	/// ToString text and null entries are skipped. In SimpleJSON, index -1 appends to an array.
	/// </summary>
	public static JSONNode SaveOptimalPaths()
	{
		JSONClass jsonClass = new JSONClass();
		JSONClass levelEntry;
		JSONArray pathArray;
		JSONClass temp;
		JSONArray levelArray = new JSONArray();
		foreach(string level in optimalPaths.Keys)
		{
			levelEntry = new JSONClass();
			levelEntry["name"] = level;
			pathArray = new JSONArray();
			foreach(NavPathSaver.PathInfo path in optimalPaths[level])
			{
				if(path == null) continue;
				temp = new JSONClass();
				temp["path"] = path.ToString();
				pathArray[-1] = temp;
			}
			levelEntry["paths"] = pathArray;
			levelArray[-1] = levelEntry;
		}
		jsonClass["levels"] = levelArray;
		return jsonClass;
	}
	
	/// <summary>
	/// Replaces the whole table. A level name that appears twice makes Dictionary.Add throw.
	/// </summary>
	public static void LoadOptimalPaths(JSONNode node)
	{
		optimalPaths = new Dictionary<string, List<NavPathSaver.PathInfo>>();
		JSONArray levels = node["levels"].AsArray;
		for(int i = 0; i < levels.Count; ++i)
		{
			JSONNode mapInfo = levels[i];
			string levelName = (string)mapInfo["name"];

			List<NavPathSaver.PathInfo> pathInfo = new List<NavPathSaver.PathInfo>();
			JSONArray paths = mapInfo["paths"].AsArray;
			for(int j = 0; j < paths.Count; ++j)
			{
				JSONNode pathNode = paths[j];
				string path = (string)pathNode["path"];

				NavPathSaver.PathInfo optimalPath = NavPathSaver.PathInfo.FromString(path);
				pathInfo.Add(optimalPath);
			}
			optimalPaths.Add(levelName, pathInfo);
		}
	}
	#endregion
}
