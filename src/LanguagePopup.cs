/*
 * A single modal language picker that pauses time while it exists. LaunchPopup creates it from a
 * prefab only when none is open. The window shows the current choice as a button that toggles a
 * scroll list of the translator's languages. Ok applies the choice and destroys the popup, and
 * OnDisable then restores normal time scale.
 */
using UnityEngine;

public class LanguagePopup : MonoBehaviour
{
	public GUIStyle entryStyle;
	
	static private GameObject popupInstance;

	static public bool firstPopupShown = false;
		
	bool showList = false;
	string language;
	
	static private GameObject pPopupPrefab = null;
	static private GameObject popupPrefab
	{
		get
		{
			if ( pPopupPrefab == null )
				pPopupPrefab = Resources.Load<GameObject>("Prefabs/LanguagePopup");

			return pPopupPrefab;
		}
	}

	Vector2 scrollPos;
	
	static public void LaunchPopup()
	{
		if ( popupInstance != null )
			return;

		// The prefab is loaded from Resources on first use and cached. Until this instance is
		// destroyed, Unity's null check makes further launches return early.
		popupInstance = (GameObject)MonoBehaviour.Instantiate( popupPrefab );
	}
	
	void Start()
	{
		this.language = StringTranslator.currentLanguage;
		Time.timeScale = 0;
		// Survives scene loads until Ok destroys it.
		DontDestroyOnLoad( this.gameObject );
	}
	
	void OnDisable()
	{
		Time.timeScale = 1;
	}
		
	void OnGUI() 
	{
		Vector2 screenCenter = new Vector2( UnityEngine.Screen.width * .5f, UnityEngine.Screen.height * .5f );
		GUI.ModalWindow(0, new Rect( screenCenter.x - 100.0f, screenCenter.y - 100.0f, 200, 200) , PopupWindow, string.Empty);
	}
	
	void PopupWindow( int id )
	{
		GUI.Label(new Rect(0.0f, 10.0f, 200, 25.0f), "Choose Language", this.entryStyle);
		
		//show combobox
		if (GUI.Button(new Rect(20.0f, 40.0f, 160.0f, 25.0f), this.language))
		{
			this.showList = !this.showList;
		}

		if (this.showList)
		{
			// The content area is 500 high and each entry is 25, so only the first 20 languages
			// can be scrolled into view.
			this.scrollPos = GUI.BeginScrollView(new Rect(0.0f, 65.0f, 200.0f, 100.0f), this.scrollPos, new Rect(0, 0, 180.0f, 500.0f));

			for( int i = 0; i < StringTranslator.languages.Count; ++i )
			{
				if(GUI.Button(new Rect(20.0f, i * 25, 160.0f, 25.0f), StringTranslator.languages[i]))
				{
					this.language = StringTranslator.languages[i];
					this.showList = false;
				}
			}

			GUI.EndScrollView();
		}
		
		//close popup
		if (GUI.Button(new Rect(70.0f, 175.0f, 60.0f, 20.0f), "Ok"))
		{
			StringTranslator.ChangeLanguage( this.language );
			Destroy( this.gameObject );
		}
	}
}
