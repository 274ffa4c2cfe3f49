/*
 * Clickable panel button whose PerformAction dispatches on buttonType to the input or game
 * manager, and only while the button is active. START_HEIST buttons start inactive after
 * initialisation. SetButtonActive and SetButtonInactive swap in a material loaded from Resources
 * to show the state.
 */
using UnityEngine;

public class HeistButtonScript : CNR_Object {

	public enum ButtonType {START_HEIST, REPLAY, FIND_NEXT_TARGET, GO, DEFAULT};
	public ButtonType buttonType = ButtonType.DEFAULT;
	
	bool b_isActive = true;

	public void SetButtonActive() {
		b_isActive = true;
		// The material is loaded from Resources on every call.
		Material mat = Resources.Load("MissionPanel_Start_Active_MAT", typeof(Material)) as Material;
		gameObject.renderer.material = mat;

	}
	public void SetButtonInactive() {
		b_isActive = false;
		Material mat = Resources.Load("MissionPanel_Start_Inactive_MAT", typeof(Material)) as Material;
		gameObject.renderer.material = mat;
	}

	protected override void CNR_Init() {
		base.CNR_Init();
		// A start button therefore does nothing until SetButtonActive is called.
		if (buttonType == ButtonType.START_HEIST) {
			b_isActive = false;
		}
	}

	public void PerformAction() {
		Debug.Log ("Clicked Heist button");
		if (b_isActive) {
			if (buttonType == ButtonType.START_HEIST) {
				GetInputManager().StartClock();
			}

			if (buttonType == ButtonType.REPLAY) {
				GetInputManager().ResetLevel();
			}
			
			if (buttonType == ButtonType.FIND_NEXT_TARGET) {
				GetInputManager().ExitLevel();
			}

			if (buttonType == ButtonType.GO) {
				GetGameManager().ActivateAllRobbers();
			}
		}
		
	}
}
