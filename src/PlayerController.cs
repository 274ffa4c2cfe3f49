/*
 * Keeps the player's current navigation node and a list of nodes taken from that node's four
 * neighbours. When GameManager raises its start event, the player is placed on the current node.
 * The instance that woke last is exposed through Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
    public NavigationNode m_currentNavigationNode;

    public List<NavigationNode> m_navigationNodes = new List<NavigationNode>();

    private static PlayerController m_instance = null;
    private void Awake()
    {
        m_instance = this;

        // Subscribes on every Awake; unsubscribed in OnDestroy.
        GameManager.m_onStart0 += OnStart0;
        GameManager.m_onResume0 += OnResume0;
    }

    private void OnDestroy()
    {
        GameManager.m_onStart0 -= OnStart0;
        GameManager.m_onResume0 -= OnResume0;
    }

    private void OnStart0()
    {
        // m_currentNavigationNode must be assigned before the start event fires.
        transform.position = m_currentNavigationNode.transform.position;
    }

    private void OnResume0()
    {

    }

    public void AddNode(NavigationNode navigationNode)
    {
        if (m_navigationNodes.Contains(navigationNode) == false)
        {
            // Only a direct neighbour of the current node is added, and a node already in the list
            // is ignored. The current node must be set.
            if (navigationNode == m_currentNavigationNode.m_leftNode ||
                navigationNode == m_currentNavigationNode.m_rightNode ||
                navigationNode == m_currentNavigationNode.m_topNode ||
                navigationNode == m_currentNavigationNode.m_bottomNode)
            {
                m_navigationNodes.Add(navigationNode);
                Debug.Log(navigationNode.name + " added to list");
            }
        }
    }

    public static PlayerController Instance
    {
        get
        {
            return m_instance;
        }
    }
}
