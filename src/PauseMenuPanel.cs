/*
 * A Panel that pauses the game and shows its child Menu when selected, and unpauses and hides it
 * when deselected. The game manager is found through the object named GamePlay and cached once
 * found.
 */
using UnityEngine;

public class PauseMenuPanel : Panel
{
    CNR_GameManager cnr_gameManager = null;

    public override void Selected()
    {
        SetGamePlay();
		if (cnr_gameManager != null)
		{
			cnr_gameManager.PauseGame();
		}
		
		// Requires a Menu component somewhere under this panel.
		gameObject.GetComponentInChildren<Menu>().Show();
    }

    public override void DeSelected()
    {
        SetGamePlay();
        if (cnr_gameManager != null)
        {
            cnr_gameManager.UnpauseGame();
        }

       gameObject.GetComponentInChildren<Menu>().Hide();
    }

    void SetGamePlay()
    {
        if (cnr_gameManager == null)
        {
			// This local always starts null, so GamePlay is searched for on every call until a
			// manager has been cached.
			GameObject gamePlayObj = null;
			
            if (gamePlayObj == null)
            {
                gamePlayObj = GameObject.Find("GamePlay");
            }
			
            if (gamePlayObj)
            {
                cnr_gameManager = gamePlayObj.GetComponent<CNR_GameManager>();
            }
        }
    }

    public void UpdateMenu()
    {
        gameObject.GetComponentInChildren<Menu>().UpdateMenu();
    }
}
