/*
 * Runs the action of one pause-menu button, chosen by pauseType, when an input manager calls
 * PerformAction. Start finds the pause menu, pause icon and briefing panel by scene name. Actions
 * play slide animations and pause or unpause through the input manager. Restart and exit only set
 * a flag, and Update loads the level once the menu's slide-out animation has stopped. The briefing
 * panel's shown state is static, so every button reads and changes the same flag.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	public enum PauseType
	{
		PAUSE,
		RESUME,
		BRIEF,
		CONTROL,
		RESTART,
		EXIT,
		DEFAULT
	}

    private GameObject pauseMenu;
	private GameObject pauseIcon;
	private GameObject briefMenu;
	/// <summary>
	/// Static, so one button's BRIEF and another's RESUME stay in step; Start never resets it.
	/// </summary>
	private static bool briefDisplayed = false;

	private bool prepareToReset;
	private bool prepareToExit;

	public PauseType pauseType = PauseType.DEFAULT;

	// Use this for initialization
	void Start ()
	{
	    pauseMenu = GameObject.Find("PauseMenu");
		pauseIcon = GameObject.Find ("PauseIcon");
		briefMenu = GameObject.Find ("BriefingPanel");
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Exit is checked first, so it wins if both flags are set; exit loads scene 0 and restart
		// reloads the current scene.
		if(prepareToExit)
		{
			if(!pauseMenu.animation.IsPlaying("PauseMenu_Slide_Out"))
			{
				LoadingScreen.Get().LoadLevel(0);
			}
		}

		else if(prepareToReset)
		{
			if(!pauseMenu.animation.IsPlaying("PauseMenu_Slide_Out"))
			{
				LoadingScreen.Get().LoadLevel(Application.loadedLevel);
			}
		}
	}
    /// <summary>
    /// Slides the panel out only when it is flagged as shown, so calling it while hidden does
    /// nothing.
    /// </summary>
    private void BriefingPanelSlideOut()
    {
        if (briefMenu != null)
        {
            Debug.Log("Brief Menu Found");
            if (briefDisplayed)
            {
                Debug.Log("Trying to Play slide out animation");
                briefMenu.animation.Play("SlideOut");
                StaticBriefDisplay(false);
            }
        }
    }

	private static void StaticBriefDisplay(bool valueIn)
	{
		briefDisplayed = valueIn;
	}

	public void PerformAction(CNR_InputManager inputManagerIn)
	{
		switch(pauseType)
		{
		case PauseType.PAUSE:
			Debug.Log ("PAUSE");
			if (pauseMenu != null)
			{
				pauseMenu.animation.Play("PauseMenu_Slide_In");
			}
			
			if (pauseIcon != null)
			{
				pauseIcon.animation.Play("PauseIcon_Slide_Out");
			}
			inputManagerIn.PauseGame();
			break;
		case PauseType.RESUME:
			Debug.Log("RESUME");
			if (pauseMenu != null)
			{
				pauseMenu.animation.Play("PauseMenu_Slide_Out");
			}

			if (pauseIcon != null)
			{
				pauseIcon.animation.Play ("PauseIcon_Slide_In");
			}
            BriefingPanelSlideOut();
			inputManagerIn.UnpauseGame();
			break;
		case PauseType.BRIEF:
			Debug.Log("BRIEF");
			// The flag stops SlideIn from replaying while the panel is already shown.
			if (briefMenu != null && briefDisplayed == false)
			{
				briefMenu.animation.Play("SlideIn");
				StaticBriefDisplay(true);
			}
			break;
		case PauseType.CONTROL:
			Debug.Log("CONTROL");
            BriefingPanelSlideOut();
			inputManagerIn.UnpauseGame();
			inputManagerIn.AutoWin();
			break;
		case PauseType.RESTART:
			Debug.Log("RESTART");
			if (pauseMenu != null)
			{
				pauseMenu.animation.Play("PauseMenu_Slide_Out");
				// The flag is set only when the menu exists, since Update reads its animation.
				prepareToReset = true;
                BriefingPanelSlideOut();
			}
			break;
		case PauseType.EXIT:
			Debug.Log("EXIT");
			if (pauseMenu != null)
			{
                BriefingPanelSlideOut();
                pauseMenu.animation.Play("PauseMenu_Slide_Out");
				prepareToExit = true;
			}
			break;
		}
	}
}
