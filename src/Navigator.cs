/*
 * Moves a game object along a list of NavNode waypoints and lets robbers build that list one node
 * at a time. CNR_Init gathers nodes from NavNodeObjList, snaps the object to the first node and
 * may start patrolling. CNR_Update then calls GoToNextNode once and UpdateMovement every frame
 * while isPatroling. UpdateMovement interpolates from curNode to nextNode and hands back to
 * GoToNextNode on arrival, which waits, checks reachability and picks the next node.
 * ComputeNodeCosts stores hop counts and back-pointers keyed by node name, which CanReach and
 * ComputeShortestPathToNode read.
 */
using UnityEngine;
using System.Collections.Generic;

public class Navigator : CNR_Object
{
	/// <summary>
	/// World units per second along a segment: UpdateMovement adds Time.deltaTime * speed / dist to
	/// deltaSpeed, so with speed 3 a 6-unit segment takes 2 seconds.
	/// </summary>
	public float speed = 3.0f;
	[HideInInspector]
	public float m_NormalSpeed = 3.0f;

	private float speedMultiplier = 1.0f;

	/// <summary>
	/// When true, picking the second-to-last node in AddToNavNodeList removes the tail node; when
	/// false that backtrack is refused and nothing changes.
	/// </summary>
	public bool bWaitToRun = false;
	[HideInInspector]
	public List<GameObject> NavNodeObjList;
	public bool autoNavigate = true;
	/// <summary>
	/// True wraps curNodeIndex back to 0 after the last node; false drops each passed node from the
	/// front of NavNodeList and ends the patrol at the last node unless a Detector is attached.
	/// </summary>
	public bool bShouldLoop = true;

	protected NavNode startingNode;
	
	[HideInInspector]
	public List<NavNode> NavNodeList;

	public List<NavNode> GetNavNodeList()
	{
		return NavNodeList;
	}

	public string sndMoveStart;
	public string sndMoveLoop;
	public string sndMoveEnd;

	private Vector3 lastPosition;
	private bool moving = false;
	/// <summary>
	/// Interpolation fraction from curNode to nextNode, reset to 0 on each arrival; IsMoving treats
	/// anything above .001 as moving.
	/// </summary>
	protected float deltaSpeed;
	/// <summary>
	/// Index into NavNodeList of the node being headed for; when not looping it stays at 0 while
	/// the list shifts under it.
	/// </summary>
	private int curNodeIndex = 0;

	protected NavNode curNode;
	protected NavNode prevNode;
	protected NavNode nextNode;

	[HideInInspector]
	public Vector3 m_lastNodePosition = Vector3.zero;

	/// <summary>
	/// Time spent at the current node, grown each call to GoToNextNode until it reaches that node's
	/// wait time.
	/// </summary>
	private float curWaitTime = 0;

	public bool isPatroling;
	/// <summary>
	/// Makes CNR_Update call GoToNextNode once at patrol start so nextNode is set before
	/// UpdateMovement runs.
	/// </summary>
	private bool hasBegun = false;

	private bool m_bIsStuck = false;
	private NavNode m_stuckNode;

	/// <summary>
	/// GoToNextNode runs every frame while waiting at a node, so this keeps ReachNode from firing
	/// more than once per node.
	/// </summary>
	private NavNode lastReachedNode;

	public bool IsPatroling { get { return isPatroling; } }
	protected NavNode lastRemovedNode = null;
	
	//for chasing
	protected List<NavNode> ApproachNodeList;
	protected List<NavNode> EscapeNodeList;
	
	/// <summary>
	/// Hop count from the start node, keyed by GameObject name, so nodes sharing a name share one
	/// entry.
	/// </summary>
	protected Dictionary<string, int> costs;

	protected Dictionary<string, NavNode> previousNode;

	protected Navigator chaseNavigator;
	protected NavNode chaseCurrentNode;

	/// <summary>
	/// Seeds the route with the other navigator's current node; CNR_Update then appends each new
	/// nextNode of the other, so this route trails it. NavNodeList must already exist (after
	/// CNR_Init).
	/// </summary>
	public void SetChase(Navigator other)
	{
		chaseNavigator = other;
		if (chaseNavigator.curNode != null)
		{
			NavNodeList.Add(chaseNavigator.curNode);
		}
		chaseCurrentNode = other.curNode;
	}
	
	public NavNode GetCurrentNode()
	{
		return curNode;
	}

	public NavNode GetLastNodeInList()
	{
		return NavNodeList[NavNodeList.Count - 1];
	}

	public void EmergencyInit()
	{
		bEnabled = true;
		CNR_Init();
	}

	/// <summary>
	/// The node under the object is appended to NavNodeObjList before the copy loop, so it ends up
	/// last in NavNodeList while the object is moved to the first entry.
	/// </summary>
	protected override void CNR_Init()
	{
	    base.CNR_Init();
		isPatroling = false;
		
		NavNodeList = new List<NavNode>();
		
		Robber my_robber_component = GetComponent<Robber>();

		AddInitialNode(false);

		// Needs at least one entry in NavNodeObjList; a null first entry skips the whole node
		// collection.
		if(NavNodeObjList[0])
		{
			if(NavNodeObjList[0].GetComponent<NavNode>())
			{
				startingNode = NavNodeObjList[0].GetComponent<NavNode>();
				foreach(GameObject gameObj in NavNodeObjList)
				{
					if(gameObj == null)
					{
						Debug.Log("Null object in list for navigator "+gameObject.name);
						continue;
					}
					NavNode currentNode = gameObj.GetComponent<NavNode>();
					NavNodeList.Add(currentNode);
					if(my_robber_component)
						currentNode.AddRobber(this);
				}

				gameObject.transform.position = NavNodeList[0].gameObject.transform.position;
				base.CNR_Init();
			}
			else
			{
				Debug.LogError("NavNodeObjList Does Not Contain a NavNode Components!");
			}
		}
	
		if(IsVerified())
		{
			AutoNavigate();
		}

		speed *= speedMultiplier;

		// Costs are computed from the tail of NavNodeList, or from curNode if the list is empty.
		ComputeNodeCosts();
		lastPosition = gameObject.transform.position;
	}
	
	/// <summary>
	/// Takes the first NavNode among the objects LevelBuilder reports at this position; if there is
	/// none, neither list changes.
	/// </summary>
	public void AddInitialNode(bool straightToNodeList)
	{
		NavNode initialNode = null;

		GameObject[] objs = LevelBuilder.Instance.GetObjectsAt(transform.position, true);
		foreach(GameObject obj in objs)
		{
			if(obj.GetComponent<NavNode>())
			{
				initialNode = obj.GetComponent<NavNode>();
				break;
			}
		}
		if(!initialNode)
			return;

		if(straightToNodeList)
			NavNodeList.Add(initialNode);
		else
			NavNodeObjList.Add(initialNode.gameObject);
	}

	/// <summary>
	/// Stops following any chase target, halts patrolling and clears the route through Cancel.
	/// </summary>
	public void KillRouteAfterNode(GameObject nodeObjectIn)
	{
		chaseNavigator = null;
		Stop();
		Cancel();
	}

	protected override void CNR_Update()
	{
		if(GetGameManager().GetLevelComplete())
			return;
		
		if (chaseNavigator != null)
		{
			// Comparing with the last copied node means each new nextNode of the chased navigator
			// is appended once, not every frame.
			if (chaseNavigator.nextNode != chaseCurrentNode)
			{
				if (chaseNavigator.nextNode != null)
				{
					NavNodeList.Add(chaseNavigator.nextNode);
				}
				chaseCurrentNode = chaseNavigator.nextNode;
			} 
		}
		
		if(isPatroling)
		{
			if(!hasBegun)
			{
				GoToNextNode();
				hasBegun = true;
			}
			
			UpdateMovement();
		}

		UpdateVisualizer();
	}
	
	void UpdateVisualizer()
	{
	}

	public virtual void Run()
	{
		isPatroling = true;
	}
	
	/// <summary>
	/// Leaves the route as curNode followed by its first connected node; with nextNode equal to
	/// curNode the first UpdateMovement sees a zero-length segment and advances at once.
	/// </summary>
	public void StartNewPatrol(int numNodes)
	{
		NavNodeList.Clear();
		nextNode = curNode;
		NavNodeList.Add(curNode);
		NavNodeList.Add((curNode.GetConnectedNodes())[0]);
	}
	
	public void Stop()
	{
		isPatroling = false;
	}
	
	private void AutoNavigate()
	{
		if(NavNodeList[0])
		{
			curNode = NavNodeList[0];
			if(autoNavigate)
				isPatroling = true;
		}
	}
	
	/// <summary>
	/// Sound names must be non-null because their Length is read.
	/// </summary>
	public override void Cancel()
	{
		if(NavNodeList != null)
		{
			NavNodeList.Clear();
			Stop ();

			if(sndMoveEnd.Length > 0)
			{
				GameManager.PlaySound(sndMoveEnd);
			}
			if(sndMoveLoop.Length > 0)
			{
				GameManager.StopSound(sndMoveLoop);
			}
			moving = false;
		}
	}
	
	public void SetNavNodeList(List<NavNode> listIn)
	{
		NavNodeList.Clear();
		foreach(NavNode nn in listIn)
		{
			NavNodeList.Add(nn);
		}
	}

	public void ResetPath()
	{
		lastRemovedNode = null;
	}
	
	public void AddToNavNodeListNoQs(NavNode nodeIn)
	{
		NavNodeList.Add(nodeIn);
	}
	
	/// <summary>
	/// Returns true only when nodeIn is appended. With [A,B,C], passing B counts as a backtrack: C
	/// is removed if bWaitToRun, and false is returned either way. Passing A, which is in the list
	/// but not second-to-last, falls through to the adjacency checks like a new node. A non-empty
	/// list accepts only nodes connected to its tail.
	/// </summary>
	public bool AddToNavNodeList(NavNode nodeIn)
	{
		Robber pRobber = gameObject.GetComponent<Robber>();
		
		if(NavNodeList.Contains(nodeIn))
		{
			//break out of this method if we do not have more than 1 node in the list
			if(NavNodeList.Count < 2)
				return false;
			
			NavNode lastElement = NavNodeList[NavNodeList.Count - 1];
			NavNode secondToLastElement = NavNodeList[NavNodeList.Count - 2];
			
			//if the previous node the robber is trying to backtrack to is the last node visited
			if(nodeIn == secondToLastElement)
			{
				if(bWaitToRun)
				{
					lastRemovedNode = lastElement;
					if(lastRemovedNode.nodeType == NavNode.NodeType.POWERUP_01)
						GetGameManager().SetSnatchReady(false);
					NavNodeList.RemoveAt(NavNodeList.Count-1);
					// Only a leader robber asks the GameManager to remove the node, and only when
					// no earlier copy of it is still in the route.
					if(pRobber && !pRobber.IsAccomplice && NavNodeList.Contains(lastRemovedNode) == false)
					{
						GetGameManager().RemoveNode(lastRemovedNode);
					}
					Robber wm = lastRemovedNode.GetWheelMan();
					if(pRobber && wm && wm != pRobber)
					{
						pRobber.SetExtraPath(false, null, wm);
					}
					lastRemovedNode.gameObject.layer = LayerMask.NameToLayer("NavNodes");
					lastRemovedNode.RemoveRobber(this);
				}
				return false;
			}
		}
		
		//I can move to this node if the last element of my node list can connect to it
		if(NavNodeList.Count >= 1) 
		{
			//bail if we are not next to each other
			if(NavNodeList[NavNodeList.Count-1].GetConnectedNodes().Contains(nodeIn) == false)
				return false;
			//bail if the last node is a cops only node
			if(NavNodeList[NavNodeList.Count-1].nodeType == NavNode.NodeType.COPS_ONLY)
			{
				return false;
			}
			// The old last two nodes go back to the NavNodes layer before the new tail is put on
			// the Robbers layer.
			NavNodeList[NavNodeList.Count-1].gameObject.layer = LayerMask.NameToLayer("NavNodes");
			if(NavNodeList.Count > 1) {
				NavNodeList[NavNodeList.Count - 2].gameObject.layer = LayerMask.NameToLayer("NavNodes");
			}
		}

		if(pRobber.IsAccomplice == false && nodeIn.nodeType == NavNode.NodeType.STAR)
		{
			GetGameManager().PlayDiamondSound();
		}
		else
		{
			GetGameManager().PlayNodeSound();
		}

		if(pRobber)
		{
			GameManager.SendTutorialEvent("MovedRobber");
			if(!pRobber.IsAccomplice)
			{
				GameManager.SendTutorialEvent("MovedLeader");
			}
			else
			{
				GameManager.SendTutorialEvent("MovedAccomplice");
				GameManager.SendTutorialEvent("Moved"+pRobber.robberType);
			}

			nodeIn.gameObject.layer = LayerMask.NameToLayer("Robbers");
			nodeIn.AddRobber(this);

			if(pRobber && NavNodeList.Count > 0)
			{
				NavNode prevNode = NavNodeList[NavNodeList.Count - 1];
				if(prevNode.nodeType == NavNode.NodeType.COPS_ONLY) {
					return false;
				}
			}
		}
		
		NavNodeList.Add(nodeIn);
		return true;
	}
	
	public bool IsStuck
	{
		get {return m_bIsStuck;}
	}
	
	public NavNode StuckNode
	{
		get { return m_stuckNode;}
	}
	
	/// <summary>
	/// Called on arrival at curNode and again every frame while waiting. A negative wait time holds
	/// the object at the node on every call. Looping over [A,B,C], the index runs 0,1,2,0. Without
	/// looping, A is dropped when leaving it, B when leaving B, and at C the list is [C], so
	/// nextNode stays C and patrolling ends unless a Detector exists.
	/// </summary>
	private void GoToNextNode()
	{
		if(lastReachedNode != curNode && gameObject.tag == "ROBBER")
		{
			curNode.ReachNode(this);
			lastReachedNode = curNode;
		}

		Robber pRobber = gameObject.GetComponent<Robber>();
		
		float waitTime = curNode.GetWaitTime(this);
		if(waitTime < 0)
			return;
		
		if(curWaitTime < waitTime)
		{
			curWaitTime+= Time.deltaTime;
			return;
		}
		
		int nextIndex = curNodeIndex+1;
		if(nextIndex >= NavNodeList.Count)
			nextIndex = 0;

		// Checked before the index moves; a blocked node marks the navigator stuck and points
		// nextNode back at the current index, so no advance happens until it opens.
		if(NavNodeList[nextIndex].IsReachable(gameObject) == false)
		{
			m_bIsStuck = true;
			m_stuckNode = NavNodeList[nextIndex];
			nextNode = NavNodeList[curNodeIndex];
			return;
		}

		m_bIsStuck = false;
		curWaitTime = 0;

		if(pRobber)
		{
			GetGameManager().PlayNodeSound();
		}

		// Keeps the node before curNode so corner handling sees the previous, current and next
		// nodes.
		NavNode pRealPrevNode = prevNode;
		prevNode = curNode;
		if(curNodeIndex < NavNodeList.Count-1)
		{
			if(bShouldLoop)
			{
				curNodeIndex++;
			}
			else
			{
				m_lastNodePosition = NavNodeList[0].transform.position;
				NavNodeList.RemoveAt(0);
			}
		}
		else
		{
			if(bShouldLoop)
				curNodeIndex = 0;
			else
			{
				// If this navigator doesn't have detectors, then stop running it.
				Detector p_det = GetComponent<Detector>();
				if(p_det == null)
					isPatroling = false;
			}
		}
		// The node being entered is opened and the one being left is closed.
		if(curNodeIndex < NavNodeList.Count)
		{
			nextNode = NavNodeList[curNodeIndex];
			nextNode.Open();
			curNode.Close();
			if(pRobber)
			{
				pRobber.CheckAndHandleCorner(pRealPrevNode, curNode, nextNode);
			}
		}

		if(curNode)
		{
			EnterTarget(curNode);
		}
	}
	
	/// <summary>
	/// Runs every frame while patrolling and passes control to GoToNextNode whenever a node is
	/// reached.
	/// </summary>
	protected virtual void UpdateMovement()
	{
		if(!nextNode)
		{
			Debug.Log("No next node for "+name);
			UpdateMoveSounds();
			return;
		}
		
		Vector3 curNodePos = new Vector3(curNode.gameObject.transform.position.x, curNode.gameObject.transform.position.y, curNode.gameObject.transform.position.z);
		Vector3 nextNodePos = new Vector3(nextNode.gameObject.transform.position.x, nextNode.gameObject.transform.position.y, nextNode.gameObject.transform.position.z);

		// Check if this node is closed.
		if(nextNode.IsReachable(gameObject) == false)
		{
			gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, curNodePos, Time.deltaTime * speed);
			if((gameObject.transform.position - curNodePos).sqrMagnitude < 0.1f)
			{
				Robber pRobber = gameObject.GetComponent<Robber>();
				if(pRobber)
				{
					if(pRobber.IsAccomplice)
					{
						NavNodeList.Clear();
						NavNodeObjList.Clear();
						curNode = null;
						nextNode = null;
					}
					else
					{
						m_bIsStuck = true;
						m_stuckNode = nextNode;
					}
				}
			}

			UpdateMoveSounds();	

			return;
		}

		Vector3 distance = curNodePos - nextNodePos;
		
		float dist = distance.magnitude;
		
		// A zero-length segment, such as nextNode equal to curNode, counts as arrival without
		// interpolating.
		if(dist < .01f)
		{
			curNode = nextNode;
			GoToNextNode();				
			UpdateMoveSounds();	

			return;
		}
        
		lastPosition = gameObject.transform.position;
		deltaSpeed += Time.deltaTime * speed / dist;
		
		// Lerping between the fixed node positions, not from the current position, keeps motion on
		// the straight line between nodes.
		gameObject.transform.position = Vector3.Lerp(curNodePos, nextNodePos, deltaSpeed);
		
		if(gameObject.tag == "COP")
		{
			// distance runs from nextNode to curNode, so forward points back toward the node being
			// left.
			gameObject.transform.forward = distance.normalized;
		}
		
		// Vector3.Lerp clamps t to 1, so any overshoot still lands exactly on nextNode before the
		// reset.
		if(deltaSpeed >= 1.0f)
		{
			deltaSpeed = 0;

			if(!nextNode)
			{
				isPatroling = false;
				return;
			}

			curNode = nextNode;
			
			GoToNextNode();
			return;
		}

		UpdateMoveSounds();
	}
	
	/// <summary>
	/// Only robbers play move sounds. The start and end sounds fire only when IsMoving changes.
	/// Arrival returns before this runs, so moving straight on keeps the loop sound going. It ends
	/// only when a frame gets here with deltaSpeed at 0, such as while waiting at a node.
	/// </summary>
	protected void UpdateMoveSounds()
	{
		if(!gameObject.GetComponent<Robber>())
		{
			return;
		}

		float sqDelta = GetSqMovementAmount();

		if(moving == false && IsMoving())
		{
			if(sndMoveStart.Length > 0)
			{
				GameManager.PlaySound(sndMoveStart);
			}
			if(sndMoveLoop.Length > 0)
			{
				GameManager.PlaySound(sndMoveLoop);
			}
			moving = true;
		}
		if(moving == true && IsMoving() == false)
		{
			if(sndMoveEnd.Length > 0)
			{
				GameManager.PlaySound(sndMoveEnd);
			}
			if(sndMoveLoop.Length > 0)
			{
				GameManager.StopSound(sndMoveLoop);
			}
			moving = false;
		}

		lastPosition = gameObject.transform.position;
	}

	/// <summary>
	/// Squared distance since lastPosition was last stored, which happens in UpdateMoveSounds,
	/// UpdateMovement and CNR_Init.
	/// </summary>
	public float GetSqMovementAmount()
	{
		return (gameObject.transform.position - lastPosition).sqrMagnitude;
	}

	public bool IsMoving()
	{
		return (deltaSpeed > .001f);
	}
	
	public override void React()
	{
		Stop();
	}
	
	/// <summary>
	/// The start node costs 0, and a depth-first walk gives each neighbour the current cost plus
	/// one. A node is walked again when a cheaper cost is found, so final values are minimum hop
	/// counts. Example: S joins A and B, and A joins B. The walk S→A→B gives B a cost of 2, then
	/// reaching B straight from S lowers it to 1 with S as its predecessor.
	/// </summary>
	public void ComputeNodeCosts(NavNode startNode = null)
	{	
		if(startNode == null)
		{
			if(NavNodeList.Count > 0)
				startNode = NavNodeList[NavNodeList.Count - 1];
			else
				startNode = curNode;
		}

		costs = new Dictionary<string, int>();
		previousNode = new Dictionary<string, NavNode>();
		costs.Add (startNode.name, 0);
		recursiveNodeCost(startNode, 1);
	}
	
	private void recursiveNodeCost (NavNode currentNode, int currentCost)
	{
		if(currentNode == null)
			return;

		foreach(GameObject nn in currentNode.NodeObjects)
		{
			NavNode neighbourNode = nn.GetComponent<NavNode>();
			if(!neighbourNode)
				continue;

			int nodeCostValue;
			if (costs.TryGetValue(nn.name, out nodeCostValue))
			{
				if (currentCost < nodeCostValue)
				{
					costs[nn.name] = currentCost;
					previousNode[nn.name] = currentNode;
					
					recursiveNodeCost (neighbourNode, currentCost + 1);
				}
			}
			else
			{
				costs.Add(nn.name, currentCost);
				previousNode.Add(nn.name, currentNode);
				
				recursiveNodeCost (neighbourNode, currentCost + 1);
			}
		}
	}
	
	/// <summary>
	/// Costs are built lazily on first use and not refreshed here, so reachability reflects the
	/// route tail at that time.
	/// </summary>
	public bool CanReach(Navigator other)
	{	
		if(costs == null)
			ComputeNodeCosts();
		
		NavNode nn = other.GetCurrentNode();
		if(costs.ContainsKey(nn.name))
			return true;
		
		return false;
	}	
	
	/// <summary>
	/// Rebuilds NavNodeList by walking back-pointers from the target toward the old tail, inserting
	/// each node at the front. Target←P1←P2←end gives [end,P2,P1,target]. Each node on the walk
	/// must have a predecessor entry, so costs must have been computed from that tail.
	/// </summary>
	public void ComputeShortestPathToNode(NavNode ourTarget)
	{
		print ("COMPUTING!");
		print ("NOW RECREATING: ");
		if (previousNode == null)
		{
			ComputeNodeCosts();
		}
		
		NavNode tempNode = ourTarget;
		NavNode ending = NavNodeList[NavNodeList.Count - 1];
		NavNodeList.Clear();
		
		if (tempNode != null) 
		{
			print ("Adding " +tempNode.name);
			NavNodeList.Add(tempNode);
			if (previousNode.ContainsKey(tempNode.name) == true)
			{
				tempNode = previousNode[tempNode.name];
			}
		}
		
		int index = 0;
		while (tempNode != ending && tempNode != null)
		{
			print ("Inserting " +tempNode.name);
			NavNodeList.Insert(index, tempNode);
			tempNode = previousNode[tempNode.name];
		}
		print ("Inserting " +ending.name);
		NavNodeList.Insert(index, ending);
	}
	
	public void dumpNodes()
	{
		for (int i = 0; i < NavNodeList.Count; i++)
		{
		}
	}
	
	/// <summary>
	/// Returns zero without both nodes; world z is placed in the y component and world y in z
	/// before normalizing.
	/// </summary>
	public Vector3 GetDirection()
	{
		if(nextNode == null || curNode == null)
			return Vector3.zero;
		
		Vector3 curNodePos = new Vector3(curNode.gameObject.transform.position.x, curNode.gameObject.transform.position.z, curNode.gameObject.transform.position.y);
		Vector3 nextNodePos = new Vector3(nextNode.gameObject.transform.position.x, nextNode.gameObject.transform.position.z, nextNode.gameObject.transform.position.y);
		
		Vector3 diff = nextNodePos - curNodePos;
		return diff.normalized;
	}
}
