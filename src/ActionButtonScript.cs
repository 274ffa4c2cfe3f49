/*
 * Runs an in-game action button whose behaviour depends on its ButtonType: crane, camera, swap or
 * default. CNR_Init loads an active and an inactive material for each type and sets the starting
 * state. PerformAction then hands off to the input manager, the game manager or the main camera. A
 * crane button works only once: after firing it sets alreadyUsed, and SetButtonActive then refuses
 * to turn it back on.
 */
using UnityEngine;

public class ActionButtonScript : CNR_Object 
{
	public enum ButtonType 
	{
		CRANE,
		CAMERA,
		SWAP,
		DEFAULT
	};

	public ButtonType buttonType = ButtonType.DEFAULT;

	private bool alreadyUsed = false;
	private Material ActiveMaterial;
	private Material InactiveMaterial;
	private bool b_isActive = true;
 	
 	public void SetButtonActive()
 	{
		// Once the crane has been used, this guard keeps the button inactive even if callers try
		// to reactivate it.
		if (!alreadyUsed) {
 			b_isActive = true;
			gameObject.renderer.material = ActiveMaterial;
		}
 	}

 	public void SetButtonInactive()
 	{
 		b_isActive = false;
		gameObject.renderer.material = InactiveMaterial;
 	}
	
	protected override void CNR_Init() 
	{
		base.CNR_Init();
		if (buttonType == ButtonType.CRANE) {
			ActiveMaterial = Resources.Load("Materials/Actions/Hacker/Crane_Active_MAT", typeof(Material)) as Material;
			InactiveMaterial = Resources.Load("Materials/Actions/Hacker/Crane_Inactive_MAT", typeof(Material)) as Material;
			// Crane and swap buttons start inactive and camera buttons start active; DEFAULT loads
			// no materials and keeps its initial state.
			SetButtonInactive();
		} else if (buttonType == ButtonType.CAMERA) {
			ActiveMaterial = Resources.Load("Materials/Buttons/SetCamera_MAT", typeof(Material)) as Material;
			InactiveMaterial = Resources.Load("Materials/Blank_MAT", typeof(Material)) as Material;
			SetButtonActive();
		} else if (buttonType == ButtonType.SWAP) {
			ActiveMaterial = Resources.Load("Materials/SwapActive", typeof(Material)) as Material;
			InactiveMaterial = Resources.Load("Materials/SwapInactive", typeof(Material)) as Material;
			SetButtonInactive();
		}
	}
 	
 	public void PerformAction()
 	{
 		// Crane and swap fire only while the game is unpaused, the clock has begun and the button
 		// is active.
 		if (!GetGameManager().GetGamePaused()
 		    && GetGameManager().GetClockBegun()
 		    && b_isActive) {
	 		if (buttonType == ButtonType.CRANE) {
	 			GetInputManager().ActivateCrane();
	 			SetButtonInactive();
				alreadyUsed = true;
	 		}else if (buttonType == ButtonType.SWAP) {
	 			GetGameManager().SwapLoot();
	 		}
 		}
 		
		// The camera toggle is outside the guard, so it works while paused, before the clock
		// starts and whatever b_isActive is.
		if (buttonType == ButtonType.CAMERA) {
			Camera.mainCamera.GetComponent<CameraSwitchScript>().ToggleCameraPos();
		}
 	}
 	
}
