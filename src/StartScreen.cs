/*
 * Logs and sets a done flag on every frame that Fire1 is held.
 */
using UnityEngine;

public class StartScreen : MonoBehaviour {

	public Texture StartScreenTexture;
	private bool bStarScreenDone;


	void Update () {
		if(Input.GetButton("Fire1")){
			Debug.Log("Start Game");
			bStarScreenDone = true;
		}
	}
}
