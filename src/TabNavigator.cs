/*
 * Drives the tab buttons with the right stick and the Cross button. Each Update picks the item
 * array for the current scene and syncs a static index to the tab whose TabSelected panel is
 * PanelManager's current panel. It then handles up and down moves between tabs, left and right on
 * the current tab, and Cross to activate it. Every tab is triggered through its InputAction with
 * DoAction(true). Moves skip tabs that are off screen or hidden behind another collider as seen
 * from the GUICamera.
 */
using UnityEngine;

public class TabNavigator : MonoBehaviour
{
    public GameObject[] m_selectionMenuItems = new GameObject[0]; 
    public GameObject[] m_gameMenuItems = new GameObject[0];
    GameObject[] m_menuItems;
    /// <summary>
    /// Static, so it is shared by every TabNavigator and persists across scene loads until
    /// OnBeganExecutionPhase resets it.
    /// </summary>
    static int m_menuItemsIndex = 0;

    void Start()
    { }

    void Update()
    {
        // Same scene name that BoroughSelect uses for level selection.
        if (Application.loadedLevelName == "2_Selection")
        {
            m_menuItems = m_selectionMenuItems;
        }
        else
        {
            m_menuItems = m_gameMenuItems;
        }

        string currentPanelName = PanelManager.Get().CurrentPanelName();

        // m_menuItemsIndex must be a valid index into whichever array was just picked. If no tab
        // matches the current panel, the index is left as it was.
        if (GetPanelName(m_menuItems[m_menuItemsIndex]) != currentPanelName)
        {
            for (int index = 0; index < m_menuItems.Length; ++index)
            {
                if (GetPanelName(m_menuItems[index]) == currentPanelName)
                {
                    if (index != m_menuItemsIndex)
                    {
                        m_menuItemsIndex = index;
                    }

                    break;
                }
            }
        }

        // Stick input is ignored while a panel is animating in or out.
        if (VirtualController.Get().IsRightStickPressed() &&
            !PanelManager.Get().IsAnimatingIn() &&
            !PanelManager.Get().IsAnimatingOut())
        {
            Vector2 vec = VirtualController.Get().GetRightStick().normalized;
            VirtualController.Direction dir = VirtualController.StickToDirection4Way(vec);

            if (dir == VirtualController.Direction.DOWN)
            {
                // Moves do not wrap: down stops at the last tab, up at the first, and a blocked
                // neighbour cancels the move.
                if (m_menuItemsIndex < m_menuItems.Length - 1 && !IsButtonBlocked(m_menuItemsIndex + 1))
                {
                    ++m_menuItemsIndex;
                    InputAction a = m_menuItems[m_menuItemsIndex].GetComponent<InputAction>();
                    a.DoAction(true);
                }
            }
            else if (dir == VirtualController.Direction.UP)
            {
                if (m_menuItemsIndex > 0 && !IsButtonBlocked(m_menuItemsIndex - 1))
                {
                    --m_menuItemsIndex;
                    InputAction a = m_menuItems[m_menuItemsIndex].GetComponent<InputAction>();
                    a.DoAction(true);
                }
            }

            if (dir == VirtualController.Direction.LEFT)
            {
                // Tab i is paired with PanelManager's panel i + 1. LEFT fires the current tab when
                // that panel is current but not showing, RIGHT when it is showing.
                if (PanelManager.Get().CurrentPanelName() == PanelManager.Get().m_panels[m_menuItemsIndex + 1].name && 
                    !PanelManager.Get().GetCurrentShowingPanel().GetComponent<Panel>().IsShowing() &&
                    !IsButtonBlocked(m_menuItemsIndex))
                {
                    InputAction a = m_menuItems[m_menuItemsIndex].GetComponent<InputAction>();
                    a.DoAction(true);
                }
            }
            else if (dir == VirtualController.Direction.RIGHT)
            {
                if (PanelManager.Get().CurrentPanelName() == PanelManager.Get().m_panels[m_menuItemsIndex + 1].name &&
                    PanelManager.Get().GetCurrentShowingPanel().GetComponent<Panel>().IsShowing() &&
                    !IsButtonBlocked(m_menuItemsIndex))
                {
                    InputAction a = m_menuItems[m_menuItemsIndex].GetComponent<InputAction>();
                    a.DoAction(true);
                }
            }
        }

        // Cross fires the current tab only when its paired panel is current and showing, no panel
        // is animating, and the pause panel is not up.
        if (VirtualController.Get().GetButtonPressed(VirtualController.Button.Cross) &&
            !PanelManager.Get().IsAnimatingIn() &&
            !PanelManager.Get().IsAnimatingOut() &&
            PanelManager.Get().CurrentPanelName() == PanelManager.Get().m_panels[m_menuItemsIndex + 1].name &&
            PanelManager.Get().CurrentPanelName() != "PausePanel" &&
            PanelManager.Get().GetCurrentShowingPanel().GetComponent<Panel>().IsShowing())
        {
            // Check to see if we are viewing robber items in the store.  If we are, lock out tab selection 
            bool bSelectTab = true;
            if (PanelManager.Get().CurrentPanelName() == "StorePanel")
            {                
                // In the store, tab selection is locked while robber items are viewed; with no
                // Store instance it is allowed.
                bSelectTab = Store.Get() ? !Store.Get().IsViewingRobberItems() : true;
            }

            if (bSelectTab)
            {
                InputAction a = m_menuItems[m_menuItemsIndex].GetComponent<InputAction>();
                a.DoAction(true);
            }
        }
    }

    /// <summary>
    /// Returns an empty string when the object has no TabSelected or no panel set.
    /// </summary>
    string GetPanelName(GameObject go)
    {
        TabSelected tabSelected = go.GetComponent<TabSelected>();
        if (tabSelected != null && tabSelected.m_panel != null)
        {
            return tabSelected.m_panel.name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Casts a ray from the GUICamera toward the object, limited to the distance to it. The object
    /// is blocked only when something else is hit first. It is not blocked when there is no camera
    /// or nothing is hit, and the debug ray is drawn red or green.
    /// </summary>
    public bool IsBlocked(GameObject GO)
    {
        bool bIsBlocked = false;

        GameObject cameraGameObject = GameObject.Find("GUICamera");
        if (cameraGameObject != null)
        {
            Camera camera = cameraGameObject.GetComponent<Camera>();
            if (camera != null)
            {
                Vector3 offset = Vector3.zero;
                offset = GO.transform.position - cameraGameObject.transform.position;
                Ray ray = new Ray(cameraGameObject.transform.position, offset.normalized);

                RaycastHit hit;
                bool hitCollider = Physics.Raycast(ray, out hit, offset.magnitude);

                bIsBlocked = hitCollider && (hit.collider.gameObject != GO);

                if (bIsBlocked)
                {
                    Debug.DrawRay(ray.origin, ray.direction * offset.magnitude, Color.red);
                }
                else
                {
                    Debug.DrawRay(ray.origin, ray.direction * offset.magnitude, Color.green);
                }
            }
        }

        return bIsBlocked;
    }

    /// <summary>
    /// Counts as off screen when the GUICamera or its Camera is missing, or when the projected
    /// point falls outside the screen width and height.
    /// </summary>
    public bool IsOffScreen(GameObject GO)
    {
        bool bIsOffScreen = true;

        GameObject cameraGameObject = GameObject.Find("GUICamera");
        if (cameraGameObject != null)
        {
            Camera camera = cameraGameObject.GetComponent<Camera>();
            if (camera != null)
            {
                Vector3 screenPos = new Vector3();
                screenPos = camera.WorldToScreenPoint(GO.transform.position);

                if (screenPos.x >= 0 && screenPos.x < Screen.width && screenPos.y >= 0 && screenPos.y < Screen.height)
                {
                    return false;
                }
            }
        }

        return bIsOffScreen;
    }

    /// <summary>
    /// Returns true when any tab is off screen or occluded; the loop stops at the first off-screen
    /// tab.
    /// </summary>
    public bool IsAnyButtonBlocked()
    {
        bool bAnyButtonIsOffScreen = false;

        for (int index = 0; index < m_menuItems.Length; ++index)
        {
            if (IsOffScreen(m_menuItems[index]))
            {
                bAnyButtonIsOffScreen = true;
                break;
            }
            if (IsBlocked(m_menuItems[index]))
            {
                bAnyButtonIsOffScreen = true;
            }
        }

        return bAnyButtonIsOffScreen;
    }

    /// <summary>
    /// An index out of range, or a null array, counts as not blocked.
    /// </summary>
    bool IsButtonBlocked(int index)
    {
        if (m_menuItems != null && index >= 0 && index < m_menuItems.Length)
        {
            return IsOffScreen(m_menuItems[index]) ||
                   IsBlocked(m_menuItems[index]);
        }
        
        return false;
    }

    /// <summary>
    /// Returns tab navigation to the first tab.
    /// </summary>
    public static void OnBeganExecutionPhase()
    {
        m_menuItemsIndex = 0;
    }
}
