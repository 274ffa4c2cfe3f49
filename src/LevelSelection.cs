/*
 * Drives one mission marker on the borough map. Start reads the mission's state from
 * MissionManager, seeds PlayerPrefs defaults, and sets the marker's material and bonus icons. It
 * then selects the marker if it is unlocked or nothing is selected yet. Selecting records the
 * marker in a static, moves it and its children to the FG layer, starts the Relay found above it,
 * and moves the selection ring onto it; ClearCurrentSelection puts the previous marker back on the
 * GUI layer.
 */
using UnityEngine;

public class LevelSelection : Action {
	/// <summary>
	/// Order matters: Complete treats every state from COMPLETED_0 upward as complete, so completed
	/// states belong after it and others before it.
	/// </summary>
	public enum LevelSelectState
	{
		LOCKED,
		UNLOCKED,
		COMPLETED_0,
		COMPLETED_1,
		COMPLETED_2,
		COMPLETED_3,
	};
	
	public Material m_lockedMat;
	public Material m_unlockedMat;
	public Material m_completedMat;
    public GameObject m_bonusDiamond1;
    public GameObject m_bonusDiamond2;
    public GameObject m_bonusDiamond3;

    public Texture2D m_bonusCompletedTexture;
    public Texture2D m_bonusIncompleteTexture;


	private Action m_selectedAction;
	private Action m_lockedAction;
	
	/// <summary>
	/// Shared by all markers; the OnDestroy of any marker clears it, even when another marker holds
	/// the selection.
	/// </summary>
	private static Transform m_currentSelection = null;
	private GameObject selectionRing;
	/// <summary>
	/// Overwritten in Start with the mission's cash from MissionManager and used as this level's
	/// default stored amount.
	/// </summary>
	private int m_minHaulAmount = 2000;
	
	/// <summary>
	/// Mission lookups and PlayerPrefs keys all use the GameObject's name.
	/// </summary>
	private string m_levelName
	{
		get { return gameObject.name; }
	}
	
	public static void ClearCurrentSelection() {
		if ( m_currentSelection ) {
			m_currentSelection.gameObject.layer = LayerMask.NameToLayer( "GUI" );
			
			// GetComponentsInChildren also returns the selection itself, so its layer is set
			// twice.
			Transform[] allChildren = m_currentSelection.GetComponentsInChildren<Transform>();
			foreach ( Transform child in allChildren ) {
				if ( child ) {
					child.gameObject.layer = LayerMask.NameToLayer( "GUI" );
				}
			}
			
			m_currentSelection = null;
		}
	}
	
	public static string GetCurrentName() {
        if (m_currentSelection)
        {
            return m_currentSelection.name;
        }
        else
        {
            return null;
        }
	}
	
	
	void Start() {
		if ( !selectionRing ) {
			selectionRing = GameObject.FindGameObjectWithTag( "SELECT_RING" );
		}
		
		// The Relay comes from the parent, or from the grandparent when the parent has none, and
		// serves as both the selected and the locked action.
		Relay relayHolder = transform.parent.GetComponent<Relay>();
		if ( null == relayHolder ) {
			relayHolder = transform.parent.parent.GetComponent<Relay>();
		}
		
		if ( !m_selectedAction && relayHolder )
			m_selectedAction = relayHolder;
		
		if ( !m_lockedAction && relayHolder )
			m_lockedAction = relayHolder;
		
        m_minHaulAmount = MissionManager.Get().GetCash(m_levelName);
		
		// Set intital states
		if ( !PlayerPrefs.HasKey ( LevelSelectState.COMPLETED_0.ToString() ) ) {
			PlayerPrefs.SetInt( LevelSelectState.COMPLETED_0.ToString(), 0 );
		}
        if (!PlayerPrefs.HasKey(m_levelName+LevelSelectState.COMPLETED_0.ToString()))
        {
            PlayerPrefs.SetInt(m_levelName + LevelSelectState.COMPLETED_0.ToString(), m_minHaulAmount);
        }

		// First level Exception
		if ( StringTranslator.GetString( "FIRST_LEVEL" ) == m_levelName && MissionManager.Get().GetMissionState( m_levelName ) == LevelSelectState.LOCKED ) {
			MissionManager.Get().SetMissionState( m_levelName, LevelSelectState.UNLOCKED );
		}

        m_bonusDiamond1.SetActive(true);
        m_bonusDiamond2.SetActive(true);
        m_bonusDiamond3.SetActive(true);
		
		// Each unlocked marker selects itself as it starts, so among several markers the one whose
		// Start runs last keeps the selection.
		if ( Locked() ) {
			renderer.material = m_lockedMat;

            m_bonusDiamond1.SetActive(false);
            m_bonusDiamond2.SetActive(false);
            m_bonusDiamond3.SetActive(false);

			// The half open door is evil
			renderer.enabled = false;
		}
		else if ( Complete() ) {
			renderer.material = m_completedMat;
			renderer.enabled = true;
            UpdateBonusIconTextures();

		}
		else if ( Unlocked() ) {

			renderer.enabled = true;
            UpdateBonusIconTextures();

			renderer.material = m_unlockedMat;
			BeginAction();
		}
		
		
		// Locked markers return straight away from BeginAction, so this selects a completed marker
		// only when nothing holds the selection yet.
		if ( m_currentSelection == null ) {
			BeginAction();
		}
	}

    private void UpdateBonusIconTextures()
    {


        // Each diamond shows the completed or incomplete texture for its own goal: time, item use,
        // then calling card.
        if (MissionManager.Get().DidCompleteTimeGoal(m_levelName))
        {
            m_bonusDiamond1.renderer.material.mainTexture = m_bonusCompletedTexture;
        }
        else
        {
            m_bonusDiamond1.renderer.material.mainTexture = m_bonusIncompleteTexture;
        }

        if (MissionManager.Get().DidCompleteItemUseGoal(m_levelName))
        {
            m_bonusDiamond2.renderer.material.mainTexture = m_bonusCompletedTexture;
        }
        else
        {
            m_bonusDiamond2.renderer.material.mainTexture = m_bonusIncompleteTexture;
        }

        if (MissionManager.Get().DidCompleteCallingCardGoal(m_levelName))
        {
            m_bonusDiamond3.renderer.material.mainTexture = m_bonusCompletedTexture;
        }
        else
        {
            m_bonusDiamond3.renderer.material.mainTexture = m_bonusIncompleteTexture;
        }
    }
	
	protected override void OnDestroy() {
		m_currentSelection = null;
		
		base.OnDestroy();
	}
	
	protected override void BeginAction() {


		// Don't select locked missions
		if ( Locked() )
			return;
		
		ClearCurrentSelection();
        ConnectionLine lineHolder = GetComponent<ConnectionLine>();
        // A ConnectionLine whose status is not the enum's default sends play to the level through
        // BoroughSelect's go action, and the selection stays empty after the clear above.
        if (lineHolder && lineHolder.GetStatus() != default(ConnectionLine.Status) && !Locked())
        {
            // score screen directing flow
            BoroughSelect.Instance.m_goLevelAction.StartAction(this);
        }
        else{
            // Go to mission screen        

            SetMissionContent.SetActiveLevel(m_levelName);
        m_currentSelection = transform;
        gameObject.layer = LayerMask.NameToLayer("FG");

        // Loop through all selection children
        Transform[] allChildren = GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child)
            {
                child.gameObject.layer = LayerMask.NameToLayer("FG");
            }
        }

        if (Locked())
        {
            m_lockedAction.StartAction(this);
        }
        else
        {
            m_selectedAction.StartAction(this);
        }

        // The ring found in Start is moved onto this marker.
        if (selectionRing)
        {
            selectionRing.transform.position = transform.position;
        }
        }
	}

    public bool Locked()
    {
        return MissionManager.Get().GetMissionState( m_levelName ) == LevelSelectState.LOCKED;
    }

    public bool Unlocked()
    {
        return MissionManager.Get().GetMissionState( m_levelName ) == LevelSelectState.UNLOCKED;
    }

    public bool Complete()
    {
        return MissionManager.Get().GetMissionState( m_levelName ) >= LevelSelectState.COMPLETED_0;
    }
	
	public static void UpdateLevelDescription() {
		// Re-runs the current marker's locked or selected action so its texts are set again, then
		// refreshes the briefing panel's mission content if that panel is found. ChangeLanguage
		// calls this after switching languages.
		LevelSelection levelSelectHolder = m_currentSelection != null ? m_currentSelection.GetComponent<LevelSelection>() : null;
		if ( levelSelectHolder != null ) {
			if ( levelSelectHolder.Locked() ) {
				levelSelectHolder.m_lockedAction.StartAction( levelSelectHolder );
			}
			else {
				levelSelectHolder.m_selectedAction.StartAction( levelSelectHolder );
			}
		}

        GameObject briefingHolder = GameObject.Find( "BriefingPanel" );
        SetMissionContent content = briefingHolder != null ? briefingHolder.GetComponentInChildren<SetMissionContent>() : null;
		if ( content != null ) {
			content.UpdateLevelDescription();
		}
	}
}
