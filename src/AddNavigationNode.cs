/*
 * When fired, hands the node registered under this GameObject's instance ID to the player
 * controller.
 */
using UnityEngine;

public class AddNavigationNode : Action
{	
	
	protected override void BeginAction ()
	{
		PlayerController.Instance.AddNode(NavigationNode.m_navigationNodes[gameObject.GetInstanceID()]);
	}
}
