/*
 * Drives the pause menu. Each page is a list of Item entries pairing a translation key with a
 * callback, and CreateList maps the chosen list onto a fixed pool of button objects through
 * MenuButton.SetInfo, hiding buttons with no item and recentring the page on the GUICamera. Which
 * page is showing is tracked by reference in m_curList, which BackSelected, AdjustMenuHeight and
 * the GameManager back context all rely on. Music, sound and language changes only raise
 * m_settingsChanged, and SaveSettings writes them on Back or Hide. Restart, quit and reset send
 * the scene change through LoadingScreen and then clean up the level in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
	public GameObject m_mainButtonHolder;			// holds the root of all the menu button objects
	public List<GameObject> m_buttons; 				// All the buttons for the normal menu

	public GameObject m_settingsButtonHolder;		// holds the root of all the settings menu button objects
	public List<GameObject> m_settingsButtons;		// All the buttons for the settings menu

	public GameObject m_restartGamePopup;			// The popup to show if we're resetting the game

  	/// <summary>
  	/// A menu entry. m_text is a key that MenuButton passes to StringTranslator, not display text,
  	/// and CreateList rewrites it on toggle entries so the key itself records the on or off state.
  	/// </summary>
  	public class Item
	{
		public string                   m_text;
		public ButtonSelectedDelegate   m_buttonSelected;
	}

	public delegate void ButtonSelectedDelegate();

	private List<Item> m_menuItems;
	private List<Item> m_settingItems;
	private List<Item> m_googlePlayItems;

	/// <summary>
	/// Holds one of the three lists below and is compared by reference; it is null until the first
	/// CreateList in Start.
	/// </summary>
	private List<Item> m_curList;
	private GameObject m_gameplay;
	private bool       m_isShowing = false;
	public GameObject m_legalScreen;
		
	/// <summary>
	/// Raised by the audio toggles and by a language change; cleared by SaveSettings after writing,
	/// and by Show without writing.
	/// </summary>
	private bool m_settingsChanged = false;
	/// <summary>
	/// Language seen at Start or at the last language change, compared when the language menu
	/// closes.
	/// </summary>
	private string m_currentLanguage = null;

	// Use this for initialization
	void Start () 
	{
		// Build the menu 
		m_menuItems = new List<Item>();

		// Add order is display order: item i is shown on button i.
		Item resumeItem = new Item();
		resumeItem.m_text = "RESUME_TEXT";
		resumeItem.m_buttonSelected = ResumeSelected;
		m_menuItems.Add(resumeItem);

		//remove the restart option if we're in 2_Selection (the level select menu)
		if(Application.loadedLevelName != "2_Selection")
		{
			// Without this entry the main page has three items, or five in a debug build.
			Item restartGameItem = new Item();
			restartGameItem.m_text = "RESTART_TEXT";
			restartGameItem.m_buttonSelected = RestartSelected;			
			m_menuItems.Add(restartGameItem);
		}

		Item settingItem = new Item();
		settingItem.m_text = "SETTING_TEXT";
		settingItem.m_buttonSelected = SettingsSelected;
		m_menuItems.Add(settingItem);

		Item quitItem = new Item();
		quitItem.m_text = "QUIT_TEXT";
		quitItem.m_buttonSelected = QuitSelected;
		m_menuItems.Add(quitItem);

		// only dispay when in debug mode
		if ( UnityEngine.Debug.isDebugBuild )
		{
			// Debug builds only: unlocks all levels and items and grants currency.
			Item unlockItem = new Item();
			unlockItem.m_text = "UNLOCK";
			unlockItem.m_buttonSelected = UnlockSelected;
			m_menuItems.Add(unlockItem);
		}
		
		if ( UnityEngine.Debug.isDebugBuild )
		{
			Item toggleFPSItem = new Item();
			toggleFPSItem.m_text = "TOGGLE FPS Counter";
			toggleFPSItem.m_buttonSelected = ToggleFPSCounter;
			m_menuItems.Add(toggleFPSItem);
		}

		//--------------------------------------------
		m_settingItems = new List<Item>();
		// LANGUAGE must stay last in this list, since CreateList moves the last settings button by
		// index.
		Item resetItem = new Item();
		resetItem.m_text = "RESET_GAME_TEXT";
		resetItem.m_buttonSelected = ResetGameSelected;
		m_settingItems.Add(resetItem);
		 
		Item restorePurchaseItem = new Item();
		restorePurchaseItem.m_text = "RESTORE_PURCHASE_TEXT";
		restorePurchaseItem.m_buttonSelected = RestorePurchaseSelected;
		m_settingItems.Add(restorePurchaseItem);

		// Starts as the sign-in key; CreateList swaps it to GOOGLE_SIGN_OUT while the player is
		// signed in.
		Item googleSignInItem = new Item();
		googleSignInItem.m_text = "GOOGLE_SIGN_IN";
		googleSignInItem.m_buttonSelected = GoogleSelected;
		m_settingItems.Add(googleSignInItem);

		Item legalItem = new Item();
		legalItem.m_text = "SHOW_LEGAL_TEXT";
		legalItem.m_buttonSelected = LegalSelected;
		m_settingItems.Add(legalItem);

		// These are initial keys only; CreateList replaces them from the audio manager's mute
		// state each time the settings page is built.
		Item musicItem = new Item();
		musicItem.m_text = "MUSIC_ON_TEXT";
		musicItem.m_buttonSelected = ToggleMusic;
		m_settingItems.Add(musicItem);

		Item sfxItem = new Item();
		sfxItem.m_text = "SOUND_ON_TEXT";
		sfxItem.m_buttonSelected = ToggleSFX;
		m_settingItems.Add(sfxItem);

		Item backItem = new Item();
		backItem.m_text = "BACK_TEXT";
		backItem.m_buttonSelected = BackSelected;
		m_settingItems.Add(backItem);
		
		Item languageItem = new Item();
		languageItem.m_text = "LANGUAGE";
		languageItem.m_buttonSelected = OpenLanguageSelectionMenu;
		m_settingItems.Add(languageItem);

		// google play stuff
		m_googlePlayItems = new List<Item>();
		
		// CreateList puts any list other than the settings one on the main button holder, so this
		// list would use m_buttons.
		Item googlePlaySignInItem = new Item();
		googlePlaySignInItem.m_text = "GOOGLE_+_SIGN_IN";
		googlePlaySignInItem.m_buttonSelected = GoogleSignIn;
		m_googlePlayItems.Add(googlePlaySignInItem);
		
		Item googlePlaySignOutItem = new Item();
		googlePlaySignOutItem.m_text = "GOOGLE_+_SIGN_OUT";
		googlePlaySignOutItem.m_buttonSelected = GoogleSignOut;
		m_googlePlayItems.Add(googlePlaySignOutItem);
		
		Item showAchievementsItem = new Item();
		showAchievementsItem.m_text = "ShowAchievements";
		showAchievementsItem.m_buttonSelected = ShowAchievements;
		m_googlePlayItems.Add(showAchievementsItem);
		
		Item googlePlayBackItem = new Item();
		googlePlayBackItem.m_text = "BACK_TEXT";
		googlePlayBackItem.m_buttonSelected = BackSelected;
		m_googlePlayItems.Add(googlePlayBackItem);

		// Registers BackSelected under MenuBack, undone in OnDestroy. The first CreateList, with
		// m_curList still null, removes the MenuBack context and does not set it, because the list
		// is the main one.
		GameManager.Instance.AddBackDelegate("MenuBack", BackSelected);
		CreateList(m_menuItems);
		m_currentLanguage = StringTranslator.currentLanguage;
	}

	void OnDestroy()
	{
		GameManager.Instance.RemoveBackDelegate("MenuBack");
	}

	void LegalSelected()
	{
		Instantiate(m_legalScreen);
	}

	public void Show()
	{
		// Any unsaved settings flag is dropped here, and the menu always opens on the main page.
		m_settingsChanged = false;
		CreateList(m_menuItems);
		m_isShowing = true;
	}

	public void Hide()
	{
		// Writes pending settings before the menu is hidden.
		SaveSettings();
		m_isShowing = false;
	}

	public void ResumeSelected()
	{
		// Closes by animating out the parent panel by name, so this object must sit under a panel
		// GameObject.
		PanelManager.Get().AnimateOutPanel(this.gameObject.transform.parent.gameObject.name);
	}
	
	public void UnlockSelected()
	{
		MissionManager.Get().UnlockAllLevels();
		InventoryManager.Get().GiveFatBucks(25000);
		Store.Get().UnlockAllItems();

		// Reloads the level select so the unlocked state is shown.
		LoadingScreen.Get().LoadLevel("2_Selection");
	}

	public void RestartSelected()
	{
		// Yes calls Restart; the No button carries no callback.
		List<Popup.ButtonInfo> restartPopupButtnons = new List<Popup.ButtonInfo>();

		Popup.ButtonInfo restartPopupYesButton = new Popup.ButtonInfo();
		restartPopupYesButton.m_text = StringTranslator.GetString("YES_TEXT");
		restartPopupYesButton.m_buttonSelected = Restart;
		restartPopupButtnons.Add(restartPopupYesButton);

		Popup.ButtonInfo restartPopupNoButton = new Popup.ButtonInfo();
		restartPopupNoButton.m_text = StringTranslator.GetString("NO_TEXT");
		restartPopupButtnons.Add(restartPopupNoButton);

		PopupCreator.CreatePopup(StringTranslator.GetString("RESTART_MESSAGE_TITLE"), StringTranslator.GetString("RESTART_MESSAGE"), restartPopupButtnons, 1.0f);
		
	} // RestartSelected
	
	public void SettingsSelected()
	{
		CreateList(m_settingItems);
	}
	
	public void QuitSelected()
	{
		List<Popup.ButtonInfo> quitPopupButtnons = new List<Popup.ButtonInfo>();

		Popup.ButtonInfo quitPopupYesButton = new Popup.ButtonInfo();
		quitPopupYesButton.m_text = StringTranslator.GetString("YES_TEXT");
		quitPopupYesButton.m_buttonSelected = Quit;
		quitPopupButtnons.Add(quitPopupYesButton);

		Popup.ButtonInfo quitPopupNoButton = new Popup.ButtonInfo();
		quitPopupNoButton.m_text = StringTranslator.GetString("NO_TEXT");
		quitPopupButtnons.Add(quitPopupNoButton);

		string message = string.Empty;
		if( Application.loadedLevelName == "2_Selection" )
		{
			// if we're on the borough map, clarify that quit = quit game
			message = StringTranslator.GetString("QUIT_GAME_MESSAGE");
		}
		else
		{
			message = StringTranslator.GetString("QUIT_MESSAGE");
		}

		PopupCreator.CreatePopup(StringTranslator.GetString("QUIT_MESSAGE_TITLE"), message, quitPopupButtnons, 1.0f);
		
	} // QuitSelected
	
	public void ResetGameSelected()
	{
		// With a popup prefab, the reset waits for the popup's ResetGame component to call
		// CompleteResetGame; the copy is spawned at the prefab's own position and rotation.
		if ( m_restartGamePopup != null )
		{
			GameObject popup = (GameObject)Instantiate(m_restartGamePopup, m_restartGamePopup.transform.position, m_restartGamePopup.transform.rotation);
			popup.GetComponent<ResetGame>().m_resetCallback = CompleteResetGame;
		}
		else
		{
			// without a confirmation popup, reset right away
			CompleteResetGame();
		}
	}
	
	// this has to be public because it's called from the ResetGame control panel... 
	public void CompleteResetGame()
	{
		// Order matters: the resets up to SaveManager.Save are written to the save, while the
		// borough map, level path and fail-count resets after it run just before the title scene
		// loads.
		ResetRobberProgression();
		CNR_GameManager.ResetFailRecord();		

		//reset the mission progress
		MissionManager.Get().Reset();
		MissionManager.Get().SetMissionState( StringTranslator.GetString ( "FIRST_LEVEL" ), LevelSelection.LevelSelectState.UNLOCKED );

		//reset the store also
		Store.Get().ResetStore();
		
		//reset the inventory so we must re-gather items
		InventoryManager.Get().Reset();

		GameManager.Instance.Reset();
		
		//Clear the achievements' progress ( score earned from achieving an achievement )
		AchievementsManager.Instance.ResetAchievements();
		
		// make sure all resets are saved
		SaveManager.Save();

		// reset the borough map progress
		BoroughSelect.Reset();

		// make sure to delete the level we're in since it's no longer playable
		// i.e. it'll take another job from the right borough which won't save job progress
		ResetLevel();

		// reset times level failed...
		CNR_GameManager.ResetTimesLevelFailed();	

		// Loads by name, so LoadingScreen's own ResetProgress, which runs only for index 0, does
		// not run; the resets above cover that ground.
		LoadingScreen.Get().LoadLevel( "0_Title" );

	} // CompleteResetGame
	
	public void RestorePurchaseSelected()
	{
		Store.Get().RestorePurchases();
	}
	
	public void BackSelected()
	{
		// From settings, save and return to the main page; from the Google Play page, return to
		// settings; on the main page nothing happens.
		if( m_curList == m_settingItems )
		{
			SaveSettings();
			CreateList(m_menuItems);
		}
		else if( m_curList == m_googlePlayItems )
		{
			// go back to settings
			CreateList(m_settingItems);
		}
	}
	
	/// <summary>
	/// At the level select this closes the application; anywhere else it logs the quit, clears the
	/// fail count and returns to the level select.
	/// </summary>
	public void Quit(object obj)
	{
		if( Application.loadedLevelName == "2_Selection" )
		{
			Application.Quit();
		}
		else
		{
			if(AdManager.Apmetrix != null)
			{
				// The fail count sent is whatever ResetTimesLevelFailed returns, prefixed with #.
				AdManager.Apmetrix.logEvent(EventType.CUSTOM, 
				                            new string[] { EventEnums.LEVEL_EVENT.LEVEL_QUIT.ToString(),
					Application.loadedLevelName, 
					"#"+CNR_GameManager.ResetTimesLevelFailed().ToString(),
					string.Empty, 
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					LevelManager.GetLoadedLevelIndex(),
					StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
					UnityEngine.SystemInfo.deviceUniqueIdentifier} );
			}      

			CNR_GameManager.ResetTimesLevelFailed();

			// The load is asynchronous, so ResetLevel below still finds this scene's GamePlay
			// object and parent panel.
			LoadingScreen.Get().LoadLevel("2_Selection");
			
			ResetLevel();
		}
	}

	public void Restart(object obj)
	{
		// Reloads the current scene by name; ResetLevel then cleans up the outgoing level.
		LoadingScreen.Get().LoadLevel(Application.loadedLevelName);

		ResetLevel();
	}
	
	/// <summary>
	/// Sends ResetPath to the GamePlay object and its children, clears saved navigation paths on
	/// the GameManager, and deselects the parent panel so its start screen shows again.
	/// </summary>
	private void ResetLevel()
	{
		GameObject gameplayObject = GameObject.Find ("GamePlay");
		if(gameplayObject != null)
		{
			gameplayObject.BroadcastMessage("ResetPath");
		}

		if(GameManager.Instance)
		{
			NavPathSaver navPathSaver = GameManager.Instance.GetComponent<NavPathSaver>();
			if(navPathSaver)
			{
				navPathSaver.CleanUp();
			}
		}

		//re display the start screen when restarting a level/quitting to borough map
		Panel panel = this.gameObject.transform.parent.gameObject.GetComponent<Panel>();
		if(panel != null)
		{
			panel.DeSelected();
		}
	}

	/// <summary>
	/// Rebuilds a page: refreshes toggle keys on the settings list, updates the back context, fills
	/// the buttons, then recentres the menu.
	/// </summary>
	private void CreateList(List<Item> list)
	{
		//Update Settings List
		bool isSettingItem = list == m_settingItems;
		if(isSettingItem)
		{
			for(int i = 0; i < m_settingItems.Count; i++)
			{
				// Matches either key because an earlier build of the page may already have
				// rewritten it.
				if( m_settingItems[i].m_text == "GOOGLE_SIGN_IN" ||
				    m_settingItems[i].m_text == "GOOGLE_SIGN_OUT" )
				{
					if(GooglePlayService.Instance.IsSignedIn())
					{
						m_settingItems[i].m_text = "GOOGLE_SIGN_OUT";
					}
					else
					{
						m_settingItems[i].m_text = "GOOGLE_SIGN_IN";
					}
				}
				else if ( m_settingItems[i].m_text == "MUSIC_ON_TEXT" || m_settingItems[i].m_text == "MUSIC_OFF_TEXT")
				{
					if(GameManager.Instance.m_audioMng.IsMusicMuted())
					{
						m_settingItems[i].m_text = "MUSIC_OFF_TEXT";
					}
					else
					{
						m_settingItems[i].m_text = "MUSIC_ON_TEXT";
					}
				}
				else if ( m_settingItems[i].m_text == "SOUND_ON_TEXT" || m_settingItems[i].m_text == "SOUND_OFF_TEXT")
				{
					if(GameManager.Instance.m_audioMng.IsSFXMuted())
					{
						m_settingItems[i].m_text = "SOUND_OFF_TEXT";
					}
					else
					{
						m_settingItems[i].m_text = "SOUND_ON_TEXT";
					}
				}
			}
		}

		// update the back delegate...
		if( m_curList != m_menuItems )
		{
			GameManager.Instance.RemoveBackContext("MenuBack");
		}

		if( list != m_menuItems )
		{
			GameManager.Instance.SetCurBackContext("MenuBack");
		}		

		//Setup the visuals
		m_curList = list;
		List<GameObject> buttons = null;
		// Only the settings list uses the settings holder; every other list uses the main one.
		if( isSettingItem )
		{
			m_mainButtonHolder.SetActive(false);
			m_settingsButtonHolder.SetActive(true);
			buttons = m_settingsButtons;
		}
		else
		{
			m_mainButtonHolder.SetActive(true);
			m_settingsButtonHolder.SetActive(false);
			buttons = m_buttons;
		}

		int numButtons = buttons.Count;
		int numItems = m_curList.Count;

		// Buttons past the item count are hidden; items past the button count get no button.
		for(int i = 0; i < numButtons; i++)
		{
			MenuButton button = buttons[i].GetComponent<MenuButton>();
			if(button != null)
			{
				if(i < numItems)
				{
					button.SetInfo(m_curList[i]);
					button.gameObject.SetActive(true);

					// Refreshes font sizing after SetInfo has written the new text.
					FontBoundingBox[] components = button.gameObject.GetComponentsInChildren<FontBoundingBox>();
					if(components != null)
					{
						foreach(FontBoundingBox font in components)
						{
							if(font != null)
							{
								font.UpdateFont();
							}
						}
					}
				}
				else
				{
					button.gameObject.SetActive(false);
				}
			}
		}

		// Runs after activation, since AdjustMenuHeight measures only active buttons.
		AdjustMenuHeight();

		// The settings page's last button (LANGUAGE) is moved to x 1 in local space.
		if( isSettingItem )
		{
			// With the eight settings items this is index 7, so m_settingsButtons needs at least
			// eight entries.
			Transform t = m_settingsButtons[numItems - 1].transform;
			t.localPosition = new Vector3( 1, t.localPosition.y, t.localPosition.z );
		}

	}

	public bool IsShowing()
	{
		return m_isShowing;
	}
	
	public void ToggleFPSCounter()
	{
		FPS.Toggle();
	}
	
	// platform specific functions
	public void ShowAchievements()
	{
		AchievementsManager.Instance.ShowAchievementUI();
	}

	public void GoogleSignIn()
	{
		GooglePlayService.Instance.SignIn();
	}

	public void GoogleSignOut()
	{
		GooglePlayService.Instance.SignOut();
	}
	
	/// <summary>
	/// Toggles sign-in without rebuilding the page, so the label changes on the next CreateList.
	/// </summary>
	public void GoogleSelected()
	{
		if(GooglePlayService.Instance.IsSignedIn())
		{
			GooglePlayService.Instance.SignOut();
		}
		else
		{
			GooglePlayService.Instance.SignIn();
		}
	}

	public void ToggleSFX()
	{
		// Marks settings for saving and rebuilds the current page so the sound label shows the new
		// mute state.
		GameManager.Instance.m_audioMng.ToggleSFX();
		m_settingsChanged = true;
		UpdateMenu();
	}
	
	public void ToggleMusic()
	{
		GameManager.Instance.m_audioMng.ToggleMusic();
		m_settingsChanged = true;
		UpdateMenu();
	}

	public void UpdateMenu()
	{
		CreateList( m_curList );
	}
	
	/// <summary>
	/// Moves the whole menu vertically so the midpoint of the active buttons lines up with the
	/// GUICamera. Example: active buttons at y 3, 1 and -1 give mid 1; with the camera at y 0, yAdj
	/// is -1 and the menu drops by 1. Without a GUICamera camera, yAdj is 0 and nothing moves.
	/// </summary>
	private void AdjustMenuHeight()
	{
		float top = 0.0f;
		float bottom = float.PositiveInfinity;
		float mid = 0.0f;
		
		List<GameObject> buttons = null;
		if( m_curList == m_settingItems )
			buttons = m_settingsButtons;
		else
			buttons = m_buttons;
		
		// loop through buttons, determine which is highest and which is lowest
		foreach( GameObject button in buttons )
		{
			if( button != null && button.activeSelf )
			{
				float y = button.transform.position.y;
				if( top < y )
					top = y;
				
				if( bottom > y )
					bottom = y;
			}
		}
		
		// align mid position 
		mid = ( top + bottom ) / 2.0f;
		
		// adjust so that it will be at the same height as GUICamera
		GameObject guiCamera = GameObject.Find("GUICamera");
		Camera camera = guiCamera ? guiCamera.GetComponent<Camera>() : null;
		float yAdj = camera ? camera.transform.position.y - mid : 0.0f;
		
		gameObject.transform.position = new Vector3( gameObject.transform.position.x, gameObject.transform.position.y + yAdj, gameObject.transform.position.z );
		
	} // AdjustMenuHeight
	
	/// <summary>
	/// Saves only when something changed, then clears the flag so repeated Back or Hide calls write
	/// once.
	/// </summary>
	private void SaveSettings()
	{
		if( m_settingsChanged )
		{
			SaveManager.Save();
			m_settingsChanged = false;
		}
	}
	
	private void OpenLanguageSelectionMenu()
	{
		GameObject LanguageSelectioMenu = (GameObject)Instantiate( Resources.Load( "Prefabs/Menus/LanguageSelectionMenu" ) );
	}
	
	/// <summary>
	/// Runs when the language menu closes: finds the Menu on PauseContent, rebuilds the settings
	/// page so its labels are translated again, and flags a save only if the language differs from
	/// m_currentLanguage.
	/// </summary>
	public static void OnClosedLanguageSelectionMenu()
	{
		GameObject pauseContent = GameObject.Find("PauseContent");
		Menu menu = pauseContent != null ? pauseContent.GetComponent<Menu>() : null;
		
		if( menu != null )
		{
			menu.CreateList( menu.m_settingItems );
			if( StringTranslator.currentLanguage != menu.m_currentLanguage )
			{
				menu.m_currentLanguage = StringTranslator.currentLanguage;
				menu.m_settingsChanged = true;
			}
		}		
	} // OnClosedLangauageSelectionMenu

	/// <summary>
	/// Calls OnResetProgression on each non-null robber; does nothing when there is no inventory or
	/// robber list.
	/// </summary>
	private void ResetRobberProgression()
	{
		if ( InventoryManager.Get() != null && InventoryManager.Get().Robbers != null )
		{
			foreach( RobberInfo r in InventoryManager.Get().Robbers )
			{
				if( r != null )
				{
					r.OnResetProgression();
				}
			}
		}
	}
}
