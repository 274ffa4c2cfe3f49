/*
 * Builds a graph of links between the child mission objects, taken from MissionManager reward
 * lists plus hand-added links. Each frame it turns stick or D-pad input into a move to the linked
 * mission that lies most nearly in that direction. Start collects the children and links each
 * mission to every reward mission that is not LOCKED, then appends m_addConnections. Update
 * ignores input while a popup is showing or while a panel other than the level-selection one is
 * showing. The chosen mission is entered by starting its LevelSelection action.
 */
using UnityEngine;
using Cinema;
using System.Collections.Generic;

public class MissionNavigator : MonoBehaviour
{
    /// <summary>
    /// Snapshot of the direct children taken in Start; objects added later cannot be navigated to.
    /// </summary>
    private List<GameObject> m_children;

    /// <summary>
    /// A one-way record, but GetMissionFromDirection matches either end, so every link can be
    /// walked both ways.
    /// </summary>
    public class Connection
    {
        public string m_fromName;
        public string m_toName;
    }
    private List<Connection> m_connections;

    /// <summary>
    /// Serializable subclass so the add and remove lists can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class FakeConnection : Connection
    {
    }

    public List<FakeConnection> m_addConnections;

    public List<FakeConnection> m_removeConnections;

    /// <summary>
    /// Half-width, in degrees, of the cone around the input direction in which a neighbour can be
    /// picked.
    /// </summary>
    public float m_toleranceAngle = 45.0f;

    private void Start()
    {
        m_children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            m_children.Add(child.gameObject);
        }

        m_connections = new List<Connection>();

        for (int i = 0; i < m_children.Count; ++i)
        {
            string name = m_children[i].name;
            string[] reward = MissionManager.Get().GetRewardMissions(name);

            foreach (string r in reward)
            {
                // Empty reward names and rewards that are still LOCKED make no link, so locked
                // missions cannot be reached through rewards. A reward that is not a child is
                // skipped later during lookup.
                if (r != string.Empty && MissionManager.Get().GetMissionState(r) != LevelSelection.LevelSelectState.LOCKED)
                {
                    Connection cn = new Connection();
                    cn.m_fromName = name;
                    cn.m_toName = r;
                    m_connections.Add(cn);
                }
            }
        }

        // Hand-added links skip the lock check, and duplicates of reward links are kept.
        foreach (FakeConnection f in m_addConnections)
        {
            Connection cn = new Connection();
            cn.m_fromName = f.m_fromName;
            cn.m_toName = f.m_toName;
            m_connections.Add(cn);
        }
    }

    private void Update()
    {
        string panelName = PanelManager.Get().CurrentPanelName();

        // Prevent mission select from clobbering level select's input
        if (panelName != "LevelSelectionPanel")
        {
            // On any other panel, a panel that is showing takes the input and navigation stops for
            // this frame.
            Panel m_panel = PanelManager.Get().GetCurrentShowingPanel();
            if (m_panel && m_panel.IsShowing())
            {
                return;
            }
        }   

        if (VirtualController.Get().IsLeftStickPressed() || VirtualController.Get().IsDPadPressed())
        {
            if (CameraSystem.IsPopupShowing())
            {
                return;
            }

            // When both are pressed, the left stick wins over the D-pad.
            Vector2 vec = VirtualController.Get().IsLeftStickPressed() ? VirtualController.Get().GetLeftStick().normalized : VirtualController.Get().GetVecFromDPad().normalized;
         
            string name = LevelSelection.GetCurrentName();
            // A null result means no neighbour lies within the tolerance cone, and the selection
            // stays put.
            GameObject go = GetMissionFromDirection(vec, name);
            if (go != null)
            {                
                LevelSelection ls = go.GetComponent<LevelSelection>();
                ls.StartAction(this.name + "-" + this.GetType().ToString());
            }
        }
    }

    /// <summary>
    /// Linear search over the snapshot by name; returns null when there is no match.
    /// </summary>
    private GameObject GetGameObject(string name)
    {
        foreach (GameObject go in m_children)
        {
            if (go.name == name)
            {
                return go;
            }
        }

        return null;
    }

    /// <summary>
    /// Links work in both directions. The pick is the neighbour most closely aligned with the input
    /// within m_toleranceAngle; at 45° the dot product must be above about 0.707. The result is
    /// null when nothing qualifies, a missing selected child throws, and a link to a missing child is skipped.
    /// </summary>
    private GameObject GetMissionFromDirection(Vector2 direction, string name)
    {
        GameObject selected = GetGameObject(name);

        float toleranceCos = Mathf.Cos(m_toleranceAngle * Mathf.Deg2Rad);
        float max = -1.0f;
        GameObject ret = null;

        foreach (Connection cn in m_connections)
        {
            string connectedName = string.Empty;
            if (cn.m_fromName == name)
            {
                connectedName = cn.m_toName;
            }
            else if (cn.m_toName == name)
            {
                connectedName = cn.m_fromName;
            }

            if (connectedName != string.Empty)
            {
                GameObject connected = GetGameObject(connectedName);
                if (connected == null)
                {
                    continue;
                }

                // Only x and y are compared, so depth differences between mission objects have no
                // effect.
                Vector2 start = new Vector2(selected.transform.position.x, selected.transform.position.y);
                Vector2 end = new Vector2(connected.transform.position.x, connected.transform.position.y);
                Vector2 dir = end - start;
                
                // With the default 45 degrees, a neighbour 30 degrees off the input scores about
                // 0.866 and qualifies, while one 60 degrees off scores 0.5 and is rejected.
                float dot = Vector2.Dot(direction.normalized, dir.normalized);
                
                // The comparison is strict, so on a tie the link found first is kept.
                if (dot > toleranceCos && dot > max)
                {
                    max = dot;
                    ret = connected;
                }
            }
        }

        return ret;
    }
}
