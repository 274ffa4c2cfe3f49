/*
 * Keeps one game-wide manager alive across scene loads and routes app-level events through it.
 * Awake keeps the first instance and destroys any later copy. Start flags tablets from the Android
 * screen size class and registers the "Quit" back handler and the save/load delegates. Each frame,
 * Update runs queued one-shot start callbacks and then either the pause or resume callbacks,
 * advances the full-page ad timer, and sends Escape to the handler of the newest back context.
 * Save and Load persist the opening and conclusion flags and the current language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// These match the Android Configuration screenLayout size bits; masking keeps only the size
	/// class, e.g. 0x13 &amp; 0xF = 3 (large).
	/// </summary>
	public const int SCREENLAYOUT_SIZE_MASK = 0xF;
	public const int SCREENLAYOUT_SIZE_SMALL = 1;
	public const int SCREENLAYOUT_SIZE_NORMAL = 2;
	public const int SCREENLAYOUT_SIZE_LARGE = 3;
	public const int SCREENLAYOUT_SIZE_XLARGE = 4;
	public const int SCREENLAYOUT_SIZE_UNDEFINED = 0;

	private bool m_pause = false;

	public delegate void GameManagerDelegate();
	/// <summary>
	/// One-shot callbacks: Update calls them in order 0, 1, 2 on the next frame and then sets each
	/// to null, so a subscriber must add itself again to run again.
	/// </summary>
	public static GameManagerDelegate m_onStart0;
	public static GameManagerDelegate m_onStart1;
	public static GameManagerDelegate m_onStart2;

	/// <summary>
	/// These are never cleared, so every frame one pair runs, chosen by Paused.
	/// </summary>
	public static GameManagerDelegate m_onResume0;
	public static GameManagerDelegate m_onResume1;
	public static GameManagerDelegate m_onPause0;
	public static GameManagerDelegate m_onPause1;

	public bool m_showOpening = true;

	private static GameManager m_instance = null;
	public TutorialManager m_tutorialMng;
	public AudioManager m_audioMng;
	public ScreenEffectManager m_effectMng;

	public int m_globalDiamondCount;

	public GameObject BannerPrefab;

	private string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";

	private string FLURRYAD_SUCCESS_SCREEN_FULL = "SuccessScreenFullAd";

	/// <summary>
	/// Handlers are keyed by context name. The list works as a stack, and only its last entry
	/// receives Escape.
	/// </summary>
	private Dictionary<string, BackDelegate> m_backHandler = new Dictionary<string, BackDelegate>();
	private List<string> m_curBackContextList = new List<string>();

	public delegate void BackDelegate();
	/// <summary>
	/// Seconds of real time before m_canShowAd turns true; nothing shown here sets it back to
	/// false.
	/// </summary>
	private static float WAIT_TIME_FOR_AD = 180.0f;
	private static float m_curWaitTimeForAd;
	private static bool m_canShowAd = false;
	private static bool m_showConclusion = false;

	private bool m_isTablet = false;
	public bool IsTablet { get { return m_isTablet; } }

	/// <summary>
	/// List.Remove drops only the first matching entry, so a context pushed twice stays once.
	/// </summary>
	public void RemoveBackContext(string context)
	{
		if (m_curBackContextList.Contains(context))
		{
			m_curBackContextList.Remove(context);
		}
	}

	/// <summary>
	/// There is no duplicate check; the pushed context becomes the one Escape goes to.
	/// </summary>
	public void SetCurBackContext(string newContext)
	{
		m_curBackContextList.Add(newContext);
	}

	/// <summary>
	/// The first registration wins. A second one for the same context only logs, so remove the old
	/// handler before replacing it.
	/// </summary>
	public void AddBackDelegate(string context, BackDelegate backDel)
	{
		if (!m_backHandler.ContainsKey(context))
		{
			m_backHandler.Add(context, backDel);
		}
		else
		{
			Debug.LogWarning("Adding a backhandler with the same context");
		}
	}

	public void RemoveBackDelegate(string context)
	{
		m_backHandler.Remove(context);
	}

	/// <summary>
	/// The first instance becomes the singleton and, in debug builds, wipes PlayerPrefs. A later
	/// copy is destroyed and returns early, so the string parsing and first-level unlock run only
	/// for the first instance.
	/// </summary>
	private void Awake()
	{
		AchievementsManager achievementsMgr = AchievementsManager.Instance;
		GooglePlayService gpService = GooglePlayService.Instance;
		DontDestroyOnLoad(gameObject);
		if (!m_instance)
		{
			m_instance = this;
			if (Debug.isDebugBuild)
			{
				PlayerPrefs.DeleteAll();
			}
		}
		else if (m_instance != this)
		{
			m_instance.CopyOverAttributesAndDestroy(this);
			return;
		}
		StringTranslator.ParseStrings();
		MissionManager.Get();
		MissionManager.Get().SetMissionState(StringTranslator.GetString("FIRST_LEVEL"), LevelSelection.LevelSelectState.UNLOCKED);
	}

	public void OnAdReady(string target)
	{

	}

	/// <summary>
	/// Reads the Android Configuration through JNI. Size classes large (3) and xlarge (4) count as
	/// a tablet, normal (2) does not.
	/// </summary>
	void Start()
	{
		AndroidJavaObject config;

		using (AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
		{
			AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getResources");
			config = resources.Call<AndroidJavaObject>("getConfiguration");
		}

		int screenLayout = config.Get<int>("screenLayout"); 
		Debug.Log("screenLayout: " + screenLayout);
		Debug.Log("screenLayout & SCREENLAYOUT_SIZE_MASK: " + (screenLayout & SCREENLAYOUT_SIZE_MASK));
		if ((screenLayout & SCREENLAYOUT_SIZE_MASK) >= SCREENLAYOUT_SIZE_LARGE)
		{
			m_isTablet = true;
		}
		else
		{
			m_isTablet = false;
		}

		AddBackDelegate("Quit", CreateExitPopup);
		// The stack is reset to hold only "Quit", so Escape with no other context open shows the
		// exit popup.
		m_curBackContextList.Clear();
		m_curBackContextList.Add("Quit");

		SaveManager.AddSaveLoadDelegate("GameManager", Save, Load);

		// The banner slot that ShowBannerAd looks for ("BannerAd(Clone)") lives as long as this manager.
		if (BannerPrefab)
		{
			DontDestroyOnLoad(Instantiate(BannerPrefab));
		}
	}

	/// <summary>
	/// The message depends on the scene, and Quit uses the same three cases. The cancel button has
	/// no callback, so it only closes the popup.
	/// </summary>
	private void CreateExitPopup()
	{
		List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
		Popup.ButtonInfo quitButton = new Popup.ButtonInfo();
		quitButton.m_text = StringTranslator.GetString("YES_TEXT");
		quitButton.m_buttonSelected = Quit;
		buttons.Add(quitButton);

		Popup.ButtonInfo cancelButton = new Popup.ButtonInfo();
		cancelButton.m_text = StringTranslator.GetString("NO_TEXT");
		buttons.Add(cancelButton);

		string text = string.Empty;
		if (Application.loadedLevelName == "0_Title")
		{
			text = StringTranslator.GetString("QUIT_GAME_MESSAGE");
		}
		else if (Application.loadedLevelName == "2_Selection")
		{
			text = StringTranslator.GetString("BACK_TO_TITLE_MESSAGE");
		}
		else
		{
			text = StringTranslator.GetString("QUIT_MESSAGE");
		}
		PopupCreator.CreatePopup(StringTranslator.GetString("QUIT_MESSAGE_TITLE"),
		                         text, buttons, 1);
	}

	/// <summary>
	/// Title quits the app, selection returns to title, and any other scene returns to selection.
	/// </summary>
	private void Quit(object obj)
	{
		if (Application.loadedLevelName == "0_Title")
		{
			Application.Quit();
		}
		else if (Application.loadedLevelName == "2_Selection")
		{
			LoadingScreen.Get().LoadLevel("0_Title");
		}
		else
		{
			LoadingScreen.Get().LoadLevel("2_Selection");
		}
	}

	private void Update()
	{
		if (m_onStart0 != null)
		{
			m_onStart0();
			m_onStart0 = null;
		}
		if (m_onStart1 != null)
		{
			m_onStart1();
			m_onStart1 = null;
		}
		if (m_onStart2 != null)
		{
			m_onStart2();
			m_onStart2 = null;
		}
		if (Paused)
		{
			if (m_onPause0 != null)
			{
				m_onPause0();
			}
			if (m_onPause1 != null)
			{
				m_onPause1();
			}
		}
		else
		{
			if (m_onResume0 != null)
			{
				m_onResume0();
			}
			if (m_onResume1 != null)
			{
				m_onResume1();
			}
		}
		// TimeExtensions is advanced before the ad timer reads its real delta time.
		TimeExtensions.Update();

		//Handle the timer for the full page ads whenever appropriate.
		if (!m_canShowAd)
		{
			m_curWaitTimeForAd += TimeExtensions.GetRealDeltaTime();
			if (m_curWaitTimeForAd > WAIT_TIME_FOR_AD)
			{
				m_canShowAd = true;
			}
		}

		// Only the top context is tried. A null or empty context, or one with no handler, makes
		// Escape do nothing, and lower contexts are not tried.
		if (Input.GetKeyDown(KeyCode.Escape) && m_curBackContextList.Count > 0)
		{
			string curContext = m_curBackContextList[m_curBackContextList.Count - 1];
			if (curContext != null && curContext != string.Empty)
			{
				if (m_backHandler.ContainsKey(curContext))
				{
					m_backHandler[curContext]();
				}
			}
		}
	}

	/// <summary>
	/// Nothing is copied: the duplicate's object is destroyed at once.
	/// </summary>
	public void CopyOverAttributesAndDestroy(GameManager gameManager)
	{
		DestroyImmediate(gameManager.gameObject);
	}

	public bool Paused
	{
		get { return m_pause; }
	}

	public static GameManager Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Needs Instance and its m_audioMng to be assigned, or this throws.
	/// </summary>
	public static void PlaySound(string name)
	{
		GameManager.Instance.m_audioMng.PlaySound(name);
	}

	public static void StopSound(string name)
	{
		GameManager.Instance.m_audioMng.StopSound(name);
	}

	public static void SendTutorialEvent(string eventName)
	{
		// Does nothing when no tutorial manager was found for the current scene.
		if (Instance.m_tutorialMng)
		{
			Instance.m_tutorialMng.SendTipEvent(eventName);
		}
	}

	/// <summary>
	/// On each scene load this looks up the non-execution tutorial manager and resets the time
	/// scale.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		FindTutorialManager(false);
		TimeExtensions.SetTimeScale(1.0f);

		GameObject robberGUIHolder = FindChild("FatBucksHolder", GameObject.Find("GUI"));
		if (robberGUIHolder != null)
		{
			OnEnabled menuShow = robberGUIHolder.GetComponent<OnEnabled>();
			// The GetComponent check means OnEnabled and Disable are added only once, even after
			// several loads. Enabling the holder then runs the Disable action on "RobberAndItem".
			if (menuShow == null)
			{
				menuShow = robberGUIHolder.AddComponent<OnEnabled>();
				Disable disaableRobber = robberGUIHolder.AddComponent<Disable>();
				disaableRobber.m_gameObject = GameObject.Find("RobberAndItem");
				menuShow.Actions = new Action[1];
				menuShow.Actions[0] = disaableRobber;
			}
		}

		UpdateRichPresence();
	}

	private void UpdateRichPresence()
	{
	}

	/// <summary>
	/// Keeps the current manager if its phase matches. Otherwise it takes the first TUTORIAL-tagged
	/// object whose manager has that phase. If none matches, the old reference stays.
	/// </summary>
	public void FindTutorialManager(bool executionPhase)
	{
		//check whether or not the current level's TutorialManager is not null and matches the requested
		//param, if so, return
		if (m_tutorialMng != null && m_tutorialMng.executionTutorial == executionPhase)
		{
			return;
		}
		//otherwise, continue on the search of this level based on the param
		GameObject[] tutorialObjs = GameObject.FindGameObjectsWithTag("TUTORIAL");
		foreach (GameObject tObj in tutorialObjs)
		{
			TutorialManager tMngr = tObj.GetComponent<TutorialManager>();
			if (tMngr && tMngr.executionTutorial == executionPhase)
			{
				m_tutorialMng = tMngr;
				break;
			}
		}
	}

	void OnApplicationPause(bool gamePaused)
	{
		Debug.Log("Application " + (gamePaused == false ? "un" : "") + "pause");
		m_pause = gamePaused;
		// Resuming in a scene with build index 3 or higher re-checks bail time.
		if (!gamePaused && Application.loadedLevel >= 3)
		{
			InventoryManager.Get().CheckBailTime();
		}
	}

	/* STANDARD FUNCTION LIST */
	void Load(JSONNode node)
	{
		// Each key is applied only if present, so a save missing a key keeps the current value.
		if (node["showOpening"] != null)
		{
			m_showOpening = node["showOpening"].AsBool;
		}
		if (node["showConclusion"] != null)
		{
			m_showConclusion = node["showConclusion"].AsBool;
		}

		string newLanguage = (string)node["language"];
		if (newLanguage != null)
		{
			StringTranslator.ChangeLanguage((string)node["language"]);
		}
	}

	/// <summary>
	/// Writes the same three keys that Load reads.
	/// </summary>
	JSONNode Save()
	{
		JSONNode node = new JSONClass();

		//recent details
		node["showOpening"].AsBool = this.m_showOpening;
		node["showConclusion"].AsBool = m_showConclusion;

		node["language"] = StringTranslator.currentLanguage;

		return node;
	}

	/// <summary>
	/// Only the two flags are reset; the language is left as it is.
	/// </summary>
	public void Reset()
	{
		this.m_showOpening = true;
		m_showConclusion = false;
	}
	/* ------ */

	private void AdClosed()
	{
		// The audio listener is muted while an ad is open and unmuted when it closes.
		Debug.Log("AdClosed!!!");
		m_audioMng.UnmuteAudioListener();
	}

	private void AdOpened()
	{
		Debug.Log("AdOpened!!!");
		m_audioMng.MuteAudioListener();
	}

	/// <summary>
	/// Depth-first search of the descendants, not the parent itself. It returns the first match,
	/// and the name check after recursion stops the loop once a deeper match is found. A null
	/// parent gives null.
	/// </summary>
	private GameObject FindChild(string name, GameObject parent)
	{
		GameObject result = null;

		if (parent != null)
		{
			Transform parentT = parent.transform;
			foreach (Transform child in parentT)
			{
				if (child.name == name)
				{
					result = child.gameObject;
					break;
				}
				else
				{
					result = FindChild(name, child.gameObject);
					if (result != null && result.name == name)
					{
						break;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// This flag is static and is saved, so it survives restarts until OnFinishedShowingConclusion
	/// clears it.
	/// </summary>
	public static void OnCompletedGame()
	{
		m_showConclusion = true;
	}

	public static void OnFinishedShowingConclusion()
	{
		m_showConclusion = false;
	}

	public static bool ShouldShowConclusion()
	{
		return m_showConclusion;
	}
}
