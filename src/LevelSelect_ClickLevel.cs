/*
 * A level-select marker reads its saved progress from PlayerPrefs, using its Level number as the
 * key. Start turns that stored state into a marker material and a start-button look on the linked
 * mission panel, and for an unlocked level it places the level select's ring on this marker.
 * ClickLevel and UnclickLevel slide the panel in and out, and StartLevel loads the level.
 * SetLevelSelect must be called before Start runs on an unlocked marker, since Start and Update
 * then call into myLevelSelect. Stored states are 0 locked, 1 unlocked, and 2 to 4 complete with
 * one to three stars.
 */
using UnityEngine;

public class LevelSelect_ClickLevel : MonoBehaviour
{
	public Action mapInterruptionAction;
	public Material lockedMat;                                                                  // currently a drag and drop, changed during the course of this script's functions
	public Material unlockedMat;                                                                // " "
	public Material completeMat;                                                                // " "
	public Action m_startingAction = null;
	
	protected LevelSelect myLevelSelect;
	
	private bool b_levelClicked;
	/// <summary>
	/// Holds 0 to 4. Start reads it to pick a material and star count, and StartLevel requires it
	/// above 0.
	/// </summary>
	public int b_LevelState;                                                             // this represents the level state, used to compare/grab materials.
	public int Level;                                                                    // The level that this script is assigned to.  Drag/drop	
	
	public int _default_bLevelState;
	
	public GameObject MissionPanel;                                                                 // a prefab on the level select
	private MissionPanel myMissionPanelScript;
	
	public void SetLevelSelect(LevelSelect selectIn)
	{
		myLevelSelect = selectIn;
	}
	
    public int GetExpectedHaul()
    {
        return myMissionPanelScript.expectedHaul;
    }
     //clears all joy from the game--deletes the PlayerPrefs
	public void ResetUnlocks()
	{
		
		// This restores only this marker's default, leaving other levels' progress alone.
		PlayerPrefs.SetInt(Level.ToString(), _default_bLevelState);
		
	}
	
	public void UnlockAll()
	{
		// Only raises a locked level (0) to unlocked (1), so completed states 2 to 4 are kept.
		// PlayerPrefs.GetInt returns 0 for a missing key, so a level with no save is unlocked too.
		// This changes only the saved value, so b_LevelState picks it up on the next Start.
		if (PlayerPrefs.GetInt(Level.ToString()) == 0)
			PlayerPrefs.SetInt(Level.ToString(), 1);
	}
	public void SetUnlock(int valueIn)
	{
		// Once the state is 1, later values are ignored.
		if (b_LevelState != 1)
		{
		    Debug.Log("Level State 1: " + this.gameObject.name);
			b_LevelState = valueIn;
		}
	}
	
	private void SetAccessColors()
	{
	}
	
	private void Start()
	{
		if (MissionPanel != null)
		{
			if (MissionPanel.GetComponent<MissionPanel>())
			{
				myMissionPanelScript = MissionPanel.GetComponent<MissionPanel>();
			}
			else
			{
				Debug.LogError("No Mission Panel Found!");
			}
		}
		
		
		// The state is read after the panel script is found and before the material is chosen, so
		// the switch below sees the saved value.
		SetUnlock(PlayerPrefs.GetInt(Level.ToString()));
		
		if(myMissionPanelScript != null)
		{
			myMissionPanelScript.SetLevel(Level);
		}
		
		//Get the default mat for which level we are - assuming no state
		Material mat = lockedMat;
		
		if (b_LevelState == 1)
		{
			m_startingAction.StartAction(name + "-" + GetType().ToString());
			Debug.Log("Game Object Name: " + this.gameObject.name);
		}
		
		//Sort out the materials
		switch (b_LevelState)
		{
		case 0:
			mat = lockedMat;
			SetStartInactive();
			break;
		case 1:
			mat = unlockedMat;
			myLevelSelect.SetRingPos(this.gameObject.transform.position);
			if (mapInterruptionAction != null)
			{
			}
			SetStartActive();
			SetStars(0);
			break;
		case 2:
			mat = completeMat;
			SetStartActive();
			SetStars(1);
			break;
		case 3:
			mat = completeMat;
			SetStartActive();
			SetStars(2);
			break;
		case 4:
			mat = completeMat;
			SetStartActive();
			SetStars(3);
			break;
		}
		
		//Set Material
		gameObject.renderer.material = mat;
	}
	
	private void SetStartActive()
	{
		if (myMissionPanelScript != null)
		{
			myMissionPanelScript.SetButtonActive();
		}
		else
		{
		}
	}
	
	private void SetStartInactive()
	{
		if (myMissionPanelScript != null)
		{
			myMissionPanelScript.SetButtonInactive();
		}
		else
		{
		}
	}
	
	private void SetStars(int starsIn)
	{
		if (myMissionPanelScript != null)
		{
			myMissionPanelScript.SetStars(starsIn);
		}
	}
	
	private void Update()
	{
		// Repeats every frame so the ring follows the marker if the marker moves.
		if (b_LevelState == 1)
		{
			myLevelSelect.SetRingPos(this.gameObject.transform.position);
		}
	}
	
	public void ClickLevel()
	{
		
		// Stops repeat clicks from replaying SlideIn. UnclickLevel clears the flag.
		if (!b_levelClicked)
		{
			b_levelClicked = true;
			if (MissionPanel != null)
			{
				MissionPanel.animation.Play("SlideIn");
				if (b_LevelState == 1)
				{
					if (myLevelSelect)
					{
						Debug.Log("Clicking Level");
						myLevelSelect.DisableRingBlink();
					}
				}
			}
		}
	}
	
	public void UnclickLevel()
	{		
		MissionPanel.animation.Play("SlideOut");
		b_levelClicked = false;
	}
	
	public void StartLevel()
	{
		// Locked levels cannot be started. The expected haul is read from the panel script that
		// Start found and stored in PlayerPrefs before the load begins.
		if (b_LevelState > 0)
		{
			PlayerPrefs.SetInt("ExpectedHaul", GetExpectedHaul());
			LoadingScreen.Get().LoadLevel(Level);
		}
	}
}
