using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton that persists across scene loads; shows its child objects while a scene loads and
/// hides them one second after the new scene arrives.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public Texture2D		m_worldMapTexture	= null;		// picture for the world map loading screen
	public Texture2D		m_defaultLoadingScreen = null;	// default loading screen picture
	
	public GameObject 		m_bgTexture			= null;		// parent object for all the regular loading screen objects
	private static LoadingScreen m_instance		= null;

	private string			m_levelName 		= string.Empty;
	private int				m_levelIndex 		= -1;
	private bool			m_hideLoadingScreen = false;
	private float			m_curTimeBeforeHide = 0.0f;
	private float			m_timeBeforeHide 	= 1.0f;

	private const string TITLE_SCREEN_SCENE_NAME = "0_Title";
	private const int TITLE_SCREEN_SCENE_INDEX = 0;

	static string m_loadingScreenPrefabPath = "Prefabs/LoadingScreen";

	public static LoadingScreen Get()
	{
		// Lazily instantiates the prefab from Resources when no instance exists; Awake on the new
		// object sets m_instance before Get returns it.
		if ( m_instance == null )
		{
			// If we don't have a loading screen object in the scene, instantiate one
			GameObject loadingScreenPrefab = Resources.Load( m_loadingScreenPrefabPath, typeof ( GameObject ) ) as GameObject;
			Instantiate( loadingScreenPrefab );
			// Awake() should be called by this
		}

		return m_instance;
	}
	
	private void Awake()
	{
		// A second copy destroys its whole GameObject, so the duplicate's children go with it.
		if ( m_instance != null && m_instance != this )
		{
			Destroy( gameObject );
			return;
		}

		m_instance = this;
		DontDestroyOnLoad( this );

		HideLoadingScreen();
	}
	
	public void LoadLevel( string name )
	{
		ShowLoadingScreen();

		StartCoroutine( LoadLevel( name, -1 ) );
	}
	
	public void LoadLevel( int index )
	{
		ShowLoadingScreen();

		// Loading the title scene by index wipes progress first, so it runs even when quitting
		// from the title screen itself.
		if ( index == TITLE_SCREEN_SCENE_INDEX ) 
		{
			//Instead of calling the function in StartMenu script we reset the progress from loading screen.
			//This is so that it will be called even if we're quitting from the title screen.
			ResetProgress();
		}

		StartCoroutine( LoadLevel( string.Empty, index ) );
	}
	
	private IEnumerator LoadLevel( string name, int index )
	{
		m_levelIndex = index;
		m_levelName = name;

		AsyncOperation async = null;

		// -1 marks a load by name; any other index loads by build index.
		if ( index == -1 )
		{
			async = Application.LoadLevelAsync( m_levelName );
		}
		else
		{
			async = Application.LoadLevelAsync( index );
			// This reads the name of the scene still loaded, because the async load has not
			// finished yet.
			m_levelName = Application.loadedLevelName;
		}
		yield return async;

	} // LoadLevel
	
	void ShowLoadingScreen()
	{
		// Nothing is shown while the title scene is loaded, and scene index 1 skips the panels and
		// leaves pause enabled; only the text alignment still runs.
		if (Application.loadedLevel == TITLE_SCREEN_SCENE_INDEX)
		{
			return;
		}

		if (Application.loadedLevel != 1)
		{
			//the hierarchy structure of the loadingscreen is weird and unsturctured.
			//so we will assume that the children of the loading screen is what we want to turn on.
			//usually it will be background and the camera, which will display the loadingscreen.
			m_bgTexture.SetActive(true);

			for (int i = 0; i < gameObject.transform.childCount; i++)
			{
				gameObject.transform.GetChild(i).gameObject.SetActive(true);
			}

			//turn off the PauseMenu, but only after we exit the level_selection screen
			InputSelection.PauseDisabled = true;
		}

		//align the job title and the dots text on the loading screen
		CenterLoadingScreenText();
	}
	
	/// <summary>
	/// Reverses ShowLoadingScreen: re-enables pause, clears the pending level and deactivates every
	/// child.
	/// </summary>
	void HideLoadingScreen()
	{
		//undo what we did when we turned on the loadingscreen.
		InputSelection.PauseDisabled = false;

		m_levelIndex = -1;
		m_levelName = string.Empty;

		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			gameObject.transform.GetChild(i).gameObject.SetActive(false);
		}

		m_hideLoadingScreen = false;
		GameManager.Instance.m_audioMng.OnLoad();
	}
	
	/// <summary>
	/// Starts the hide countdown instead of hiding at once, so the screen stays up for
	/// m_timeBeforeHide seconds, 1.0 by default, after the scene arrives.
	/// </summary>
	private void OnLevelWasLoaded()
	{
		m_curTimeBeforeHide = 0.0f;
		m_hideLoadingScreen = true;
	}

	// Update is called once per frame
	void Update ()
	{
		// keep the loadscreen up a little longer after the scene loads

		if ( m_hideLoadingScreen )
		{
			m_curTimeBeforeHide += Time.deltaTime;

			if ( m_curTimeBeforeHide >= m_timeBeforeHide )
				HideLoadingScreen();
		}

	} // Update
	
	public bool IsLoadingScreenHidden()
	{
		return !m_bgTexture.activeSelf;
	}

	// Use this to make the loading screen reset all in-level related things
	private void ResetProgress()
	{
		//even if we won't have a mission manager, but we need the reset for testing
		if ( MissionManager.Get() != null )
		{
			MissionManager.Get().Reset();
			MissionManager.Get().SetMissionState( StringTranslator.GetString ( "FIRST_LEVEL" ), LevelSelection.LevelSelectState.UNLOCKED );
		}

		//reset the progress of the store and inventory
		if ( Store.Get() != null )
		{
			Store.Get().ResetStore();
		}
		
		if ( InventoryManager.Get() != null )
		{
			InventoryManager.Get().Reset();
		}

		//a rest for our gamemanager
		if ( GameManager.Instance != null )
		{
			GameManager.Instance.m_showOpening = true;
		}

		//Reset socre earned from achievements
		AchievementsManager.Instance.ResetAchievements();

		//reset the progress and choice you made in the boroughmap
		BoroughSelect.Reset();
	}

	// Use this to align the RetryText according to the job title
	private void CenterLoadingScreenText()
	{
		if ( m_bgTexture == null )
		{
			return;
		}

		//a fix on the "get next hint" text to set it to the correct language.
		TranslateText tTextComponent = this.gameObject.GetComponentInChildren<TranslateText>();
		if(tTextComponent != null)
		{
			tTextComponent.Retranslate();
		}

		//grab all the elements we will need
		Transform dotDotDot		= m_bgTexture.transform.FindChild("DotDotDot");
		Transform jobTitle		= m_bgTexture.transform.FindChild("JobTitle");
		Transform loadingScreenTransform = this.transform.FindChild("LoadingScreenCamera");

		if( dotDotDot && jobTitle && loadingScreenTransform )
		{
			TextMesh dotDotDotTextMesh = dotDotDot.GetComponent<TextMesh>();
			TextMesh jobTitleTextMesh = jobTitle.GetComponent<TextMesh>();

			if( dotDotDotTextMesh && jobTitleTextMesh )
			{
				// Adjust the position of the job title to make it flush on the left border of the poster
				Vector3 jobTitlePosition = jobTitleTextMesh.transform.position;
				
				//adjust the offset so that the left edge of the job title is flush with the left edge of the screen
				jobTitlePosition.x = loadingScreenTransform.transform.position.x - jobTitleTextMesh.renderer.bounds.extents.x;
				jobTitleTextMesh.transform.position = jobTitlePosition;

				//adjust the dotDotDot position so that it is close to the jobtitle, and it is on the right edge of the screen
				Vector3 dotDotDotPosition = dotDotDotTextMesh.transform.position;
				// Places the dots at the title's right edge, so this must run after the title has
				// been moved.
				dotDotDotPosition.x = jobTitleTextMesh.renderer.bounds.max.x;
				dotDotDotTextMesh.transform.position = dotDotDotPosition;
			}
		}
	}
}
