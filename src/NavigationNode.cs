/*
 * A navigation point with four neighbour links, registered on Awake in a static dictionary keyed
 * by its GameObject's instance ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationNode : MonoBehaviour 
{
	[HideInInspector]
	public static Dictionary<int, NavigationNode> m_navigationNodes = new Dictionary<int, NavigationNode>();

	public NavigationNode m_leftNode;
	public NavigationNode m_rightNode;
	public NavigationNode m_topNode;
	public NavigationNode m_bottomNode;
	
	void Awake()
	{
		m_navigationNodes.Add(gameObject.GetInstanceID(), this);
	}
}
