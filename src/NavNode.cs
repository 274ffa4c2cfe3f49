/*
 * A waypoint in a navigation graph of linked nodes. CNR_Init turns the inspector list NodeObjects
 * into ConnectedNodes. Navigators register on a node through AddRobber and RemoveRobber, which
 * keep a count for each navigator. Interact, ReachNode and WaitingAtNode pass arrivals to the
 * node's target building or to neighbouring obstacle buildings, depending on nodeType. A STAR node
 * can be collected once; collecting it hides its diamond visual and shows a 2D danger icon. Open
 * and Close start one of two actions and stop the other.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * NavNode attached to GameObject to designate NavPoint
 */
public class NavNode : CNR_Object
{
	/// <summary>
	/// Values are numbered explicitly. TOTAL equals the count of the types before it.
	/// </summary>
	[HideInInspector]
	public enum NodeType
	{
		DEFAULT		= 0,
		HIDEOUT 	= 1,
		BANK		= 2,
		POWERUP_01 	= 3,
		POWERUP_02 	= 4,
		POWERUP_03	= 5,
		STOPPER		= 6,
		STAR		= 7,
		OBSTACLE	= 8, // Special Obstacle type
		COPS_ONLY	= 9,
		TOTAL		= 10
	};
	
	public List<GameObject> NodeObjects;
	/// <summary>
	/// Stays null until CNR_Init builds it, so GetConnectedNodes, ReachNode and WaitingAtNode need
	/// init to have run.
	/// </summary>
	protected List<NavNode> ConnectedNodes;
	
	/// <summary>
	/// Set by Interact or RemoveStar so that a star node is collected only once.
	/// </summary>
	private bool m_bGotStar = false;
	
	public Action openAction;
	public Action closeAction;
	
	public Material pathedMaterial;
	private	Material defaultMaterial;

    public GameObject m_diamondPickupParticle;
    public Material m_diamondReplaceMaterial;
    public MeshRenderer m_iconRenderer;

	private GameObject mDangerDiamond2D;
		
	[Serializable]
	public class NavRobber
	{
		public Navigator nav;
		/// <summary>
		/// Number of times this navigator has been added without a matching RemoveRobber.
		/// </summary>
		public int count;
	}
	
	public float waitTime 			 = 0;
	public NodeType nodeType 		 = NodeType.DEFAULT;
	public GameObject targetBuilding;
	public List<NavRobber> navigatingRobbers = new List<NavRobber>();
	
	public string reachTutorialEvent = string.Empty;
	
	public List<NavNode> GetConnectedNodes(){ return ConnectedNodes; }
	
	public void ResetMaterial()
	{
		if(m_iconRenderer && defaultMaterial)
		{
			m_iconRenderer.material = defaultMaterial;
		}
	}
	
	void Awake()
	{
		if(m_diamondReplaceMaterial != null)
		{
			// The icon is created only when a replace material is assigned. It starts hidden at
			// the node's position and is shown when the star is taken.
			mDangerDiamond2D = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/2DIcons/DangerDiamond_2D"));
			if(mDangerDiamond2D != null)
			{
				mDangerDiamond2D.transform.position = gameObject.transform.position;
				mDangerDiamond2D.SetActive(false);
			}
		}
	}

	public float GetWaitTime( Navigator actor )
	{
		// Nodes without a target building have no wait.
		if(targetBuilding != null)
		{
			CNR_Building building = targetBuilding.GetComponent<CNR_Building>();
			return building.GetWaitTime(actor);
		}
		return 0;
	}
	
	/**
	 * assign external references
	 */
	protected override void CNR_Init()
	{
		// Rebuilt on each init. Null links are skipped with a warning, and links without a NavNode
		// are logged as errors and skipped. The base init runs after the list is ready.
		ConnectedNodes = new List<NavNode>();
		foreach ( GameObject link in NodeObjects )
		{
			if (!link)
			{
				Debug.LogWarning( "Neighbour node is null in " + name );
				continue;
			}

			NavNode node = link.GetComponent<NavNode>();
			if (node)
			{
				ConnectedNodes.Add( node );
			}
			else
			{
				Debug.LogError( "NodeObject " + link.name + " Does Not Contain a NavNode Component!");
			}
		}
		base.CNR_Init();
		
		if(m_iconRenderer)
		{
			// Captures the icon's material before anything changes it, so ResetMaterial can
			// restore it.
			defaultMaterial = m_iconRenderer.material;
		}
	}
	
	protected override void CNR_Update()
	{
		if ( IsVerified() )
		{
		}
	}
	
	/**
	 * Call interact for the most relative target
	 */
	public override void Interact(CNR_Object actorIn)
	{
		// actor at the node
		Robber robber = actorIn.GetComponent<Robber>();
		// if wheel man is at node, his blood brother the accomplice(every robber) will know
		Robber wheelMan = GetWheelMan();
		if(wheelMan && robber)
		{
			robber.FoundAccomplice(wheelMan);
		}
		// if robber stand on hide out node. notice robber
		if(robber)
		{
			// Set for every node type, including DEFAULT, so leaving a hideout for any node clears
			// the flag.
			robber.isOnHideout = nodeType == NodeType.HIDEOUT;
		}
		// A DEFAULT node never enters a building or gives a star.
		if ( nodeType == NodeType.DEFAULT) return;
		// uses to enter the near building
		if ( targetBuilding )
		{
			CNR_Building building = targetBuilding.GetComponent<CNR_Building>();
			if ( building )
			{
				building.EnterBuilding(actorIn);
			}
		}
		else if ( robber != null && !robber.IsAccomplice && nodeType == NodeType.STAR && !m_bGotStar)
		{
			m_bGotStar = true;
			GetGameManager().AddStar();
			ParticleSystem system = GetComponentInChildren<ParticleSystem>();
			if (system)
			{
				system.Stop();
			}

            // When the parent has a renderer, the diamond is the parent mesh. It is hidden and the
            // pickup particle spawns at the parent. Otherwise the icon renderer is hidden and the
            // 2D icon moves to the node.
            if(gameObject.transform.parent.renderer != null)
            {
				if(mDangerDiamond2D != null)
				{
					mDangerDiamond2D.SetActive(true);
				}
                gameObject.transform.parent.renderer.enabled = false;

                if (m_diamondPickupParticle) {
                    Instantiate(m_diamondPickupParticle, gameObject.transform.parent.position, m_diamondPickupParticle.transform.rotation);
                }
            }  
			else
			{
				if(m_iconRenderer)
				{
					if(mDangerDiamond2D != null)
					{
						mDangerDiamond2D.SetActive(true);
						mDangerDiamond2D.transform.position = gameObject.transform.position;
					}
					m_iconRenderer.enabled = false;
				}
				
				if(m_diamondPickupParticle)
				{
					Instantiate(m_diamondPickupParticle, gameObject.transform.position, m_diamondPickupParticle.transform.rotation);
				}
			}
		}
	}
    
    /// <summary>
    /// Marks the star as taken and hides its visuals like Interact does, but does not add a star to
    /// the game manager or spawn a particle.
    /// </summary>
    public void RemoveStar()
    {
        if (nodeType == NodeType.STAR)
        {
            m_bGotStar = true;
            ParticleSystem system = GetComponentInChildren<ParticleSystem>();
            if (system)
            {
                system.Stop();
            }
			
            if (gameObject.transform.parent.renderer != null)
            {
				if(mDangerDiamond2D != null)
				{
					mDangerDiamond2D.SetActive(true);
				}
                gameObject.transform.parent.renderer.enabled = false;
            }
			else if(m_iconRenderer)
			{
				if(mDangerDiamond2D != null)
				{
					mDangerDiamond2D.SetActive(true);
				}
				m_iconRenderer.enabled = false;
			}
            

        }
    }
	
	/**
	 * I am robber Reach you then interact with your fancy interface
	 */
	public void ReachNode(CNR_Object actorIn)
	{	
		// Sends the tutorial event only when one is set.
		if( reachTutorialEvent.Length > 0 && reachTutorialEvent != string.Empty )
		{
			GameManager.SendTutorialEvent(reachTutorialEvent);
		}

		if ( targetBuilding && nodeType != NodeType.DEFAULT )
		{
			CNR_Building building = targetBuilding.GetComponent<CNR_Building>();
			if (building)
			{
				building.ReachBuilding(actorIn, this);
			}
		}
		
		// Only obstacle neighbours flagged as blockers are triggered, with this node passed as the
		// approach point.
		foreach ( NavNode node in ConnectedNodes )
		{
			if ( node && node.nodeType == NodeType.OBSTACLE )
			{
				ObstacleBuilding obstacle = node.targetBuilding.GetComponent<ObstacleBuilding>();
				if ( obstacle && obstacle.blockerObstacle )
				{
					obstacle.ReachTrigger( actorIn, this );
				}
			}
		}
	}
	
	/**
	 * I am robber waitting for you to turn on the switch
	 */
	public void WaitingAtNode(CNR_Object actorIn)
	{		
		// Unlike ReachNode, this triggers every obstacle neighbour without the blocker check.
		foreach ( NavNode node in ConnectedNodes )
		{
			if ( node && node.nodeType == NodeType.OBSTACLE )
			{
				node.targetBuilding.GetComponent<ObstacleBuilding>().ReachTrigger( actorIn, this ); 
			}
		}
	}
	
	/**
	 * Get first robber in Queue
	 */
	public CNR_Object GetFirstRobber()
	{
		if ( navigatingRobbers.Count > 0 )
		{
			CNR_Object firstRobber = navigatingRobbers[0].nav;
			
			// Keeps the entry with the highest SelectedPriority. The strict comparison keeps the
			// earlier one on ties, so priorities 2, 5, 5 return the second entry.
			for ( int i = 1; i < navigatingRobbers.Count; ++i)
			{
				if(firstRobber.GetComponent<Robber>().SelectedPriority() < 
					navigatingRobbers[i].nav.GetComponent<Robber>().SelectedPriority())
				{
					firstRobber = navigatingRobbers[i].nav;
				}
			}
			
			return firstRobber;
		}
		
		return null;
	}
	
	public Robber GetWheelMan()
	{
		// Returns the first registered navigator whose Robber is a wheel man.
		foreach(NavRobber robber in navigatingRobbers)
		{
			Robber rob = robber.nav.GetComponent<Robber>();
			if(rob && rob.robberType == RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN)
			{
				return rob;
			}	
		}
		
		return null;
	}
	
	/**
	 * GETOUT! YOU ARE DONE!
	 */
	public void RemoveRobber(Navigator toRemove)
	{		
		int count = navigatingRobbers.Count;
		for( int i = 0; i < count; ++i )
		{
			if (navigatingRobbers[i].nav == toRemove)
			{
				// Example: a navigator added twice and removed once stays at count 1. Entries are
				// unique, since AddRobber merges repeats, so stopping at the first match is
				// enough.
				navigatingRobbers[i].count--;
				if(navigatingRobbers[i].count <= 0)
				{
					navigatingRobbers.RemoveAt(i);
				}
				
				break;
			}
		}
	}
	public void RemoveAllRobberCounts(Navigator toRemove)
	{
		int count = navigatingRobbers.Count;
		for( int i = 0; i < count; ++i )
		{
			if (navigatingRobbers[i].nav == toRemove)
			{
				// Drops the entry whatever its count.
				navigatingRobbers.RemoveAt(i);				
				break;
			}
		}
	}
	
	/**
	 * YOUR THE MAN
	 */
	public void AddRobber(Navigator toAdd)
	{
		int count = navigatingRobbers.Count;
		for( int i = 0; i < count; ++i )
		{
			// A repeat add only raises the count.
			if (navigatingRobbers[i].nav == toAdd)
			{
				navigatingRobbers[i].count++;
				return;
			}
		}
		
		// Else. This he's the first one
		NavRobber robber = new NavRobber();
		robber.nav = toAdd;
		robber.count = 1;
		
		navigatingRobbers.Add(robber);

	}
	
	/**
	 * Is this node satisfy the robber we passed in
	 */
	public bool IsReachable(GameObject intruder)
	{
		// Any node that is not an obstacle is reachable. An obstacle without an ObstacleBuilding
		// is not.
		if ( nodeType != NodeType.OBSTACLE )
		{
			return true;
		}
		
		ObstacleBuilding obstacle = targetBuilding.GetComponent<ObstacleBuilding>();
		if ( obstacle )
		{
			return obstacle.IsRecheable(intruder);
		}
		return false;
	}
	
	/**
	 * Is this node satisfy the robber we passed in
	 */
	public bool IsInteractable(GameObject intruder)
	{
		// Only obstacle nodes can be interacted with.
		if ( nodeType != NodeType.OBSTACLE )
		{
			return false;
		}
		
		ObstacleBuilding obstacle = targetBuilding.GetComponent<ObstacleBuilding>();
		if ( obstacle )
		{
			return obstacle.IsInteractable(intruder);
		}
		return false;
	}
	
	public void Open()
	{
		// Open and Close each start one action and stop the other, so at most one of them is left
		// running by these calls.
		if ( openAction )
		{
			openAction.StartAction(name + "-" + GetType().ToString());
		}
		if ( closeAction )
		{
			closeAction.StopAction();
		}

		return;
	}
	
	public void Close()
	{
		if ( openAction )
		{
			openAction.StopAction();
		}
		if ( closeAction )
		{
			closeAction.StartAction(name + "-" + GetType().ToString());
		}
		
		return;
	}
}
