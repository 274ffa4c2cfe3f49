/*
 * Keeps one UI panel at a time on screen, chosen by name from the panels in m_panels, and tracks
 * it in m_curShowingPanel. Opening a panel first animates out the current one. Closing a panel
 * then leads to the scene's next step: in the "2_Selection" scene the level selection panel comes
 * back, and in other scenes a briefing-first sequence runs until the briefing has been closed
 * once. The back button reaches CloseCurrentPanel through the GameManager "Panel" delegate and
 * back context. The tab helpers find a panel by name and pass the call on to its Tab or
 * TabSelected component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelManager : MonoBehaviour
{
	public List<GameObject> m_panels; // panels that switch in and out
	public GameObject m_tabHolder; // gameObject that holds all the panel tabs.
    /// <summary>
    /// The offset is added in world units and the anchor is a fraction of the camera's half-width,
    /// used in Start to place m_tabHolder.
    /// </summary>
    public Vector2 m_tabOffset = Vector2.zero;
    public Vector2 m_tabAnchor = Vector2.zero;
    /// <summary>
    /// The panel treated as current. AnimateOutPanel leaves it pointing at the panel it just
    /// animated out, so a non-null value does not by itself mean the panel is visible.
    /// </summary>
    private GameObject m_curShowingPanel;
    /// <summary>
    /// Set only by the first instance to run Start; later instances leave it unchanged.
    /// </summary>
    private static PanelManager m_instance;

    /// <summary>
    /// True only while AnimateInPanel runs, so its nested AnimateOutPanel call skips the level
    /// selection guard and the follow-up flow that would otherwise open another panel.
    /// </summary>
    private bool m_isAnimatingIn = false;
    /// <summary>
    /// Reset on each level load and set once the briefing has been closed, or at once when saved
    /// nav paths exist; until then, closing a panel pushes the player back to the briefing.
    /// </summary>
    private bool m_closedTabsOnce = false;

    private string m_sndAnimateIn = "sx_menu_swipein_01";
    private string m_sndAnimateOut = "sx_menu_swipeout_01";
    private Transform m_nonTouchCollider;

    Vector3 m_originalPos;

    /// <summary>
    /// Returns null until some instance has run Start.
    /// </summary>
    public static PanelManager Get()
    {
        return m_instance;
    }
	/// <summary>
	/// The tab holder's x is set to the camera's x plus anchor times half-width plus offset. With
	/// aspect 1.5, size 5, anchor.x -1, offset.x 0.5 and camera x 0, that is 0.5 - 7.5 + 0 = -7.0,
	/// the left edge of the view moved in by half a unit.
	/// </summary>
	void Start () 
    {
        if (m_instance == null)
        {
            m_instance = this;
        }

        Camera mainCamera = GameObject.Find("FG_Camera").GetComponent<Camera>();
        float left = m_tabOffset.x + (mainCamera.aspect * mainCamera.orthographicSize * m_tabAnchor.x) + mainCamera.transform.position.x;

        Vector3 pos = m_tabHolder.transform.position;
        pos.x = left;
        m_tabHolder.transform.position = pos;

        // The panel hidden here is the briefing in "2_Selection" and the level selection panel
        // elsewhere; it and its tab parent are both deactivated.
        string panelName = "LevelSelectionPanel";
        if (Application.loadedLevelName == "2_Selection")
        {
            panelName = "BriefingPanel";
        }
        GameObject startingPanel = GetPanel(panelName); 

        if (startingPanel)
        {
            startingPanel.SetActive(false);
            startingPanel.GetComponent<Panel>().GetTabParent().SetActive(false);
        }

        if (!guiBar)
        {
            guiBar = GameObject.Find("GUIBar");
        }

		// Registers the back-button handler under the same "Panel" key that AnimateInPanel sets as
		// the back context and AnimateOutPanel and OnDestroy remove.
		GameManager.Instance.AddBackDelegate("Panel", CloseCurrentPanel);
	}

	private void CloseCurrentPanel()
	{
        if (m_curShowingPanel != null)
        {
            AnimateOutPanel(m_curShowingPanel.gameObject.name);
        }		
	}

    /// <summary>
    /// Linear search by GameObject name; if names repeat the first match wins, and an unknown name
    /// gives null.
    /// </summary>
    public GameObject GetPanel(string panelName)
    {
        for (int i = 0; i < m_panels.Count; ++i)
        {
            if (m_panels[i].name == panelName)
            {
                return m_panels[i];
            }
        }

        return null;
    }
	public bool IsAnimatingIn()
	{
		// With no current panel, this and IsAnimatingOut both return false.
		if (m_curShowingPanel != null && m_curShowingPanel.GetComponent<Panel>().IsAnimatingIn())
		{
			return true;
		}
		return false;
	}
	public bool IsAnimatingOut()
	{
		if (m_curShowingPanel != null && m_curShowingPanel.GetComponent<Panel>().IsAnimatingOut())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A call made while the current panel is still animating in is ignored. Asking for the panel
	/// that is already current reuses it instead of closing it.
	/// </summary>
	public void AnimateInPanel(string panelName)
	{
        m_isAnimatingIn = true;
        GameObject newPanel = null;
        
        if (m_curShowingPanel != null)
        {
			if (m_curShowingPanel.GetComponent<Panel>().IsAnimatingIn())
			{
				m_isAnimatingIn = false;
				return;
			}

			if (m_curShowingPanel.name == panelName)
			{
				newPanel = m_curShowingPanel;
			}
			else
			{
				m_curShowingPanel.GetComponent<Panel>().DeSelected();
				// This call sets m_curShowingPanel to the outgoing panel, which is why the
				// reference is cleared right after.
				AnimateOutPanel(m_curShowingPanel.name);
			}
        }

        GameManager.PlaySound(m_sndAnimateIn);
		m_curShowingPanel = null;

        if (newPanel == null)
        {
            newPanel = GetPanel(panelName);
        }

		if (newPanel != null)
		{
			m_curShowingPanel = newPanel;
			newPanel.GetComponent<Panel>().AnimateIn();
			if (newPanel.name == "BriefingPanel")
			{
				if (!m_closedTabsOnce)
				{
					PulseTab(newPanel.name);
				}
				// Logs a custom event with the level name, level index and translated job name;
				// skipped when AdManager.Apmetrix is null.
				if (AdManager.Apmetrix != null)
				{
					AdManager.Apmetrix.logEvent(EventType.CUSTOM, new string[] { "Looked at briefing screen", Application.loadedLevelName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, LevelManager.GetLoadedLevelIndex(), StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)), SystemInfo.deviceUniqueIdentifier });
				}
			}
			else if (newPanel.name == "StorePanel")
			{
				if (AdManager.Apmetrix != null)
				{
					AdManager.Apmetrix.logEvent(EventType.CUSTOM, new string[] { "Looked at store", Application.loadedLevelName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, LevelManager.GetLoadedLevelIndex(), StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)), SystemInfo.deviceUniqueIdentifier });
				}
			}
		}

        m_isAnimatingIn = false;

		// Opening the level selection panel does not take over the back button; any other panel
		// does.
		if (panelName != "LevelSelectionPanel")
		{
			GameManager.Instance.SetCurBackContext("Panel");
		}
	}

	/// <summary>
	/// If the named panel is current and still animating, the call is ignored. A panel that is not
	/// current is still found by name and animated out.
	/// </summary>
	public void AnimateOutPanel(string panelName)
	{
        GameObject panel = null;

        if (m_curShowingPanel != null)
        {
            // In "2_Selection" the level selection panel cannot be closed directly; only
            // AnimateInPanel, with m_isAnimatingIn set, can replace it.
            if (!m_isAnimatingIn && m_curShowingPanel.name == "LevelSelectionPanel" && Application.loadedLevelName == "2_Selection")
            {
                return; // Can't close the select level panel in the briefing screen.
            }

            if (m_curShowingPanel.name == panelName)
            {
                if (m_curShowingPanel.GetComponent<Panel>().IsAnimating())
                {
                    return;
                }
                panel = m_curShowingPanel;
            }
        }

        m_curShowingPanel = null;

        if (panel == null)
        {
            panel = GetPanel(panelName);
        }

        if (panel != null)
        {
            
            panel.GetComponent<Panel>().AnimateOut();
            panel.GetComponent<Panel>().DeSelected();
            m_curShowingPanel = panel;
        }

		GameManager.Instance.RemoveBackContext("Panel");

        // Skipped when called from AnimateInPanel, because a new panel is already on its way in.
        if (!m_isAnimatingIn)
        {
            if (Application.loadedLevelName == "2_Selection")
            {
                AnimateInPanel("LevelSelectionPanel");
            }
            else
            {
				GameManager.PlaySound(m_sndAnimateOut);

				PopupCreator.ShowNextPopup();
				// Before the briefing has been closed once, closing any other panel reopens the
				// briefing and pulses its tab. Closing the briefing starts the tutorial, shows the
				// GUI bar, moves to the plan camera and activates the store tab.
				if (!m_closedTabsOnce)
				{
					if (panelName != "BriefingPanel")
					{
						AnimateInPanel("BriefingPanel");
						PulseTab("BriefingPanel");
					}
					else
					{
						if (GameManager.Instance.m_tutorialMng)
						{
							GameManager.Instance.m_tutorialMng.StartRun();
						}
						
						if (guiBar) { guiBar.SetActive(true); }
						CameraSystem.Instance.GoToPlanCamera();
                        ActiveTab("StorePanel");
						m_closedTabsOnce = true;
					}
				}

            }
        }
	}

	/// <summary>
	/// In scenes other than "2_Selection", the briefing flow runs only when the NavPathSaver on
	/// GameManager has no saved paths; otherwise the tutorial manager is looked up and started
	/// right away.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
        m_closedTabsOnce = false;

        if (Application.loadedLevelName == "2_Selection")
        {
            AnimateInPanel("LevelSelectionPanel");
        }
        else
        {
			bool doTutorial = true;
			if (GameManager.Instance)
			{
				NavPathSaver navSave = GameManager.Instance.GetComponent<NavPathSaver>();
				if (navSave && navSave.GetNumSavePaths() > 0)
				{
					doTutorial = false;
				}
			}

			if (doTutorial)
			{
				AnimateInPanel("BriefingPanel");
				// The store tab stays inactive until the briefing is first closed, when
				// AnimateOutPanel activates it again.
				DeactiveTab("StorePanel");
				PulseTab("BriefingPanel");

                guiBar = GameObject.Find("GUIBar");
                if (guiBar) { guiBar.SetActive(false); }
			}
			else
			{
				m_closedTabsOnce = true;
				GameManager.Instance.FindTutorialManager(false);
				if (GameManager.Instance.m_tutorialMng)
				{
					GameManager.Instance.m_tutorialMng.StartRun();
				}
			}
        }
	}

    IEnumerator WaitForPreviousPanel()
    {
        yield return new WaitForSeconds(0.2f);
        if(CNR_GameManager.isPlayerInJail)
        {
            Debug.Log("Player was in Jail . bringing in panel ");
            Store.Get().ShowCategory(null);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Each tab helper does nothing when the panel, its Panel component, the tab object or the
    /// tab's script is missing. Show and hide use GetTabParent with Tab; the others use GetTab with
    /// TabSelected.
    /// </summary>
    public void HidePanelTab(string panelName)
    {
        GameObject panel = GetPanel(panelName);
        if (panel)
        {
            Panel panelscript = panel.GetComponent<Panel>();
            if (panelscript)
            {
                GameObject tab = panelscript.GetTabParent();
                if (tab)
                {
                    Tab tabscript = tab.GetComponent<Tab>();
                    if (tabscript)
                    {
                        tabscript.AnimateOut();
                    }
                }
            }
        }
    }

    public void ShowPanelTab(string panelName)
    {
        GameObject panel = GetPanel(panelName);
        if (panel)
        {
            Panel panelscript = panel.GetComponent<Panel>();
            if (panelscript)
            {
                GameObject tab = panelscript.GetTabParent();
                if (tab)
                {
                    Tab tabscript = tab.GetComponent<Tab>();
                    if (tabscript)
                    {
                        tabscript.AnimateIn();
                    }
                }
            }
        }
    }

    public void ActiveTab(string panelName)
    {
        GameObject panel = GetPanel(panelName);
        if (panel)
        {
            Panel panelscript = panel.GetComponent<Panel>();
            if (panelscript)
            {
                GameObject tab = panelscript.GetTab();
                if (tab)
                {
                    TabSelected tabscript = tab.GetComponent<TabSelected>();
                    if (tabscript)
                    {
                        tabscript.ActiveTab();
                    }
                }
            }
        }
    }

    public void DeactiveTab(string panelName)
    {
        GameObject panel = GetPanel(panelName);
        if (panel)
        {
            Panel panelscript = panel.GetComponent<Panel>();
            if (panelscript)
            {
                GameObject tab = panelscript.GetTab();
                if (tab)
                {
                    TabSelected tabscript = tab.GetComponent<TabSelected>();
                    if (tabscript)
                    {
                        tabscript.DeactiveTab();
                    }
                }
            }
        }
    }

    public void PulseTab(string panelName)
    {
        GameObject panel = GetPanel(panelName);
        if (panel)
        {
            Panel panelscript = panel.GetComponent<Panel>();
            if (panelscript)
            {
                GameObject tab = panelscript.GetTab();
                if (tab)
                {
                    TabSelected tabscript = tab.GetComponent<TabSelected>();
                    if (tabscript)
                    {
                        tabscript.Pulse();
                    }
                }
            }
        }
    }

    public void StopPulseTab(string panelName)
    {
        GameObject panel = GetPanel(panelName);
        if (panel)
        {
            Panel panelscript = panel.GetComponent<Panel>();
            if (panelscript)
            {
                GameObject tab = panelscript.GetTab();
                if (tab)
                {
                    TabSelected tabscript = tab.GetComponent<TabSelected>();
                    if (tabscript)
                    {
                        tabscript.StopPulse();
                    }
                }
            }
        }
    }

    private void StartExecution()
    {
        HidePanelTab("StorePanel");
        HidePanelTab("AccomplicePanel");
        HidePanelTab("BriefingPanel");
    }

	private void OnDestroy()
	{
        GameManager.Instance.RemoveBackDelegate("Panel");
		GameManager.Instance.RemoveBackContext("Panel");
	}

    /// <summary>
    /// Returns null when no panel is current or when the current object has no Panel component.
    /// </summary>
    public Panel GetCurrentShowingPanel()
    {
        if (m_curShowingPanel)
        {
            return m_curShowingPanel.GetComponent<Panel>();
        }

        return null;

    }

    /// <summary>
    /// Found by name in Start if unset, and again on each non-selection level load that runs the
    /// briefing flow.
    /// </summary>
    GameObject guiBar;

    /// <summary>
    /// Acts only on panels that have a Panel component and a Menu somewhere in their children, and
    /// toggles based on the panel's IsShowing.
    /// </summary>
    public void TogglePanel(string panelName) 
    {
        GameObject panel = GetPanel(panelName);
        if (panel)
        {
            Panel panelScript = panel.GetComponent<Panel>();
            if (panelScript && panelScript.GetComponentInChildren<Menu>())
            {
                if (!panelScript.IsShowing())
                {
                    AnimateInPanel(panelName);
                }
                else
                {
                    AnimateOutPanel(panelName);
                }
            }
        }
    }

    /// <summary>
    /// Empty string when no panel is current.
    /// </summary>
    public string CurrentPanelName()
    {
        string ret = string.Empty;

        if (m_curShowingPanel != null)
        {
            ret = m_curShowingPanel.gameObject.name;
        }

        return ret;
    }

    /// <summary>
    /// Returns null when any link from panel to tab to TabSelected is missing.
    /// </summary>
    public TabSelected GetTabSelected(string panelName)
    {
        TabSelected tabSelected = null;
        GameObject panel = Get().GetPanel(panelName);
        if (panel != null)
        {
            Panel panelComp = panel.GetComponent<Panel>();
            if (panelComp != null)
            {
                GameObject tab = panelComp.GetTab();
                if (tab != null)
                {
                    tabSelected = tab.GetComponent<TabSelected>();
                }
            }
        }

        return tabSelected;
    }

    /// <summary>
    /// Makes the pause panel current without animating it, so later AnimateInPanel or back-button
    /// calls close it first. Does nothing when no instance exists.
    /// </summary>
    public static void OnBeganExecutionPhase()
    {
        if (Get() != null)
        {
            Get().m_curShowingPanel = Get().GetPanel("PausePanel");
        }
    }

    /// <summary>
    /// True only when the named panel is current and reports itself as showing; false when no
    /// instance exists.
    /// </summary>
    public static bool IsPanelOpen(string panelName)
    {
        bool isOpen = false;

        if (Get() != null)
        {
            Panel panel = Get().GetCurrentShowingPanel();
            if (panel != null)
            {
                if (Get().CurrentPanelName() == panelName && panel.IsShowing())
                {
                    isOpen = true;
                }
            }
        }

        return isOpen;
    }
}
