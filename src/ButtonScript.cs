/*
 * Runs a menu button: when its type is MENU, PerformAction picks its effect by the GameObject's
 * name, either quitting, resetting level unlocks and collected cash, or unlocking all levels.
 * SetButtonActive and SetButtonInactive only toggle the flag that PerformAction checks. All three
 * are virtual so subclasses can replace them.
 */
using UnityEngine;

public class ButtonScript : CNR_Object 
{
	public enum ButtonType {MENU ,ACTION, DEFAULT};
	public ButtonType buttonType = ButtonType.DEFAULT;
	private bool b_isActive = true;
 	
 	public virtual void SetButtonActive()
 	{
 		b_isActive = true;
 	}

 	public virtual void SetButtonInactive()
 	{
 		b_isActive = false;
 	}
	
	protected override void CNR_Init() 
	{
		base.CNR_Init();
	}
 	
 	public virtual void PerformAction()
 	{
 		if (b_isActive) {
		 	if (buttonType == ButtonType.MENU) {
		 		if (this.gameObject.name == "ExitButton") {
					Debug.Log("Quitting");
					// GameStarted is cleared before the application quits.
					PlayerPrefs.SetInt("GameStarted", 0);
		 			Application.Quit();
		 		} else if (this.gameObject.name == "ResetButton") {
					// LevelSelect is looked up on the input manager's GameObject.
					LevelSelect levelScript = (LevelSelect)GetInputManager().GetComponent(typeof(LevelSelect));
					levelScript.ResetUnlocks();
					GetCashManager().ResetCashCollected();
		 		} else if (this.gameObject.name == "UnlockButton") {
					LevelSelect levelScript = (LevelSelect)GetInputManager().GetComponent(typeof(LevelSelect));
					levelScript.UnlockAll();
		 		}
		 	}
 		}
 	}
 	
}
