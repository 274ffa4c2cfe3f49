/*
 * Keeps one persistent object that lazily starts two analytics services, gates ads behind a
 * cooldown and level progress, and mutes audio while an ad is up. Both service properties create
 * and initialize their backing field on first access, so any static caller can trigger startup. A
 * failed Apmetrix init leaves the field null, and the next access tries again. OnApplicationPause
 * logs a session event and OnApplicationQuit ends both sessions. The ad callbacks expect OnShowAd
 * before OnClosedAd, whose timer reset starts the next cooldown.
 */
using UnityEngine;
public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Cooldown in seconds, measured from when an ad is closed rather than when it is shown.
    /// </summary>
    private const float DELAY_BETWEEN_ADS = 180.0f;
    private const string TARGET_LEVEL_TO_ENABLE_ADS = "Tutorial_Cop_2";
    private const int TARGET_LEVEL_INDEX = 6;
    public static Apmetrix Apmetrix
    {
        get
        {
            if (mApmetrix == null)
            {
                Initialize( ref mApmetrix );
            }
            return mApmetrix;
        }
    }
    private static Apmetrix mApmetrix;

    public static FlurryWrapperSingleton Flurry
    {
        get
        {
            if (mFlurry == null)
            {
                Initialize(ref mFlurry);
            }
            return mFlurry;
        }
    }

    private static FlurryWrapperSingleton mFlurry;

    private static string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";

    /// <summary>
    /// Static, so every copy of this component shares it across scene loads; nothing clears it once
    /// it is set.
    /// </summary>
    private static bool bInstanceAlreadyExists;

    private void Start()
    {
        // Awake has already marked this object persistent, so a copy that arrives with a later
        // scene destroys itself here and the first one survives.
        if (!bInstanceAlreadyExists)
        {
            //If we don't already exist, set the variable to true
            bInstanceAlreadyExists = true;
        }
        else
        {
            //Destroy ourselfs if we already exist (our instance already exists)
            DestroyImmediate(this.gameObject);
        }
    }
    
    private void Awake()
    {
        //Don't destory this object when loading a new scene
        DontDestroyOnLoad(this.gameObject);
    }

    private static void Initialize(ref Apmetrix instance)
    {
        if (instance == null)
        {
            instance = global::Apmetrix.instance;

            if (instance != null)
            {
			    int error = instance.init(ApmetrixStatic.appDataset, StringTranslator.GetString("VERSION_NUMBER"), ApmetrixStatic.appUnifier, ApmetrixStatic.appPermissions, string.Empty);
			    // Each listed code counts as a failure and leaves the instance null; any other
			    // value, 0 included, is treated as success and restarts the session.
			    switch (error)
			    {
				    case 200:
					    instance = null;
					    break;
				    case 202:
					    instance = null;
					    break;
				    case 203:
					    instance = null;
					    break;
				    case 204:
					    instance = null;
					    break;
				    case 201:
					    instance = null;
					    break;
				    case 103:
					    instance = null;
					    break;
				    case 102:
					    instance = null;
					    break;
				    default:
					    instance.restartSession();
		                break; 
                }
			    if (instance == null)
			    {
                    Debug.LogError("Unable to initialize Apmetrix! call to Apmetrix.init returned error code: " + error);
			    }
            }
        }
    }
    private static void Initialize(ref FlurryWrapperSingleton instance)
    {
        if (instance == null)
        {
            instance = FlurryWrapperSingleton.Instance;
            if (instance != null && !instance.GetHasBeenStarted())
            {
                instance.StartSession( FLURRY_API_KEY );
            }
        }
    }

    private static void Shutdown()
    {
        Shutdown(ref mApmetrix);
        Shutdown(ref mFlurry);
    }
    private static void Shutdown(ref Apmetrix instance)
    {
        if (instance != null)
        {
			// Logs the quit time in seconds since startup, then ends the session; a nonzero return
			// only produces a warning, and the field is cleared either way.
			instance.logEvent(EventType.CUSTOM, new string[]{
        		"Application Quit",
        		Time.realtimeSinceStartup.ToString()
			});
			int error = instance.endSession();
			if (error != 0)
			{
				Debug.LogWarning("Unable to end Apmetrix Session! Apmetrix.endSession returned error code: " + error);
			}

            instance = null;
        }
    }
    private static void Shutdown(ref FlurryWrapperSingleton instance)
    {
        if (instance != null)
        {
            instance.EndSession();
            instance = null;
        }
    }

    public static bool CanShowAd()
    {
        // mAdTimer starts at 0, so this check passes at once until the first ad closes; for
        // example, an ad closed at 100 s blocks further ads until 280 s.
        bool adTimer = Time.realtimeSinceStartup > mAdTimer;
        bool levelIndex = Application.loadedLevel > TARGET_LEVEL_INDEX;
        // this check could most likely fail on the main menu, so checking to see if we even have
        // a mission manager is a first order of business.

        bool levelAllowsAds = MissionManager.Get() != null && MissionManager.Get().GetMissionState(TARGET_LEVEL_TO_ENABLE_ADS) >= LevelSelection.LevelSelectState.COMPLETED_0;
        // An ad needs the cooldown to have elapsed plus either the named mission completed or a
        // loaded scene index of 7 or more.
        return adTimer && (levelAllowsAds || levelIndex);
    }
    private static void ResetAdTimer()
    {
        mAdTimer = Time.realtimeSinceStartup + DELAY_BETWEEN_ADS;
    }
    private static float mAdTimer;
    void OnApplicationPause(bool isGamePaused)
    {
        // Reading the property rather than the field lets a pause trigger initialization if it has
        // not happened yet.
        if (Apmetrix != null)
		{
			mApmetrix.logEvent(EventType.CUSTOM, new string[]{ 
					"Application Quit",
					Application.loadedLevelName, 
					(Time.realtimeSinceStartup).ToString(), 
					"#" + GameManager.Instance.m_globalDiamondCount.ToString(), 
					"#" + InventoryManager.Get().GetFatBucks().ToString(),
                    string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					LevelManager.GetLoadedLevelIndex(),
					StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
                    SystemInfo.deviceUniqueIdentifier
			} );
		}
    }

    void OnApplicationQuit()
    {
        Shutdown();
    }

    public void OnClosedAd()
    {
        GameManager.Instance.m_audioMng.UnmuteAudioListener();

        ResetAdTimer();
    }

    public void OnShowAd()
    {
        GameManager.Instance.m_audioMng.MuteAudioListener();
    }
}
