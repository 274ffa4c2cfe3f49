/*
 * Level-select screen that holds the clickable level pins. Awake gives each pin that has a
 * LevelSelect_ClickLevel script a back-reference and its saved unlock state. UnlockAll and
 * ResetUnlocks forward to each pin and then reload scene 0 through LoadingScreen. DropPins plays
 * the pin and background fade animations.
 */
using UnityEngine;
using System.Collections.Generic; // List

public class LevelSelect : MonoBehaviour {

    public List<GameObject> LevelClickObjects;
    public List<LevelSelect_ClickLevel> levelClickScripts = null;
	public List<GameObject> FadeObjectList;

	public GameObject startingPlane;
	public GameObject startingPlane2;

	public bool m_bPlayUntilClicked = true;

	void Awake() {
		levelClickScripts = new List<LevelSelect_ClickLevel>();

		if (LevelClickObjects != null) {
			// PlayerPrefs keys start at "3". Example: the first pin reads "3" and the second reads
			// "4". Objects without the script use no key.
			int lvl = 3;
			foreach (GameObject obj in LevelClickObjects) {
				if (obj.GetComponent<LevelSelect_ClickLevel>()) {
					LevelSelect_ClickLevel levelSelectScript = obj.GetComponent<LevelSelect_ClickLevel>();
					// A key that was never saved reads as 0.
					int state = PlayerPrefs.GetInt(lvl.ToString());
					levelSelectScript.SetLevelSelect(this);
					levelSelectScript.SetUnlock(state);
					levelClickScripts.Add(levelSelectScript);
					++lvl;
				}
			}
		}
	}

	public void UnlockAll() {
		foreach (GameObject obj in LevelClickObjects) {
			if (obj.GetComponent<LevelSelect_ClickLevel>()) {
				LevelSelect_ClickLevel levelSelectScript = obj.GetComponent<LevelSelect_ClickLevel>();
				levelSelectScript.UnlockAll();
			}
		}
		LoadingScreen.Get().LoadLevel(0);
	}

	public void ResetUnlocks() {
		foreach (GameObject obj in LevelClickObjects) {
			if (obj.GetComponent<LevelSelect_ClickLevel>()) {
				LevelSelect_ClickLevel levelSelectScript = obj.GetComponent<LevelSelect_ClickLevel>();
				levelSelectScript.ResetUnlocks();
			}
		}
		LoadingScreen.Get().LoadLevel(0);
	}

	/// <summary>
	/// Both planes move to the same position.
	/// </summary>
	public void SetRingPos(Vector3 posIn) {
		startingPlane.transform.position = posIn;
		startingPlane2.transform.position = posIn;
	}

	public void DisableRingBlink() {

	}



	public void DropPins() {
		AnimateBG_Fades();

		foreach (GameObject obj in LevelClickObjects) {
			obj.animation.Play();
		} 
	}

	void AnimateBG_Fades() {
		foreach (GameObject obj in FadeObjectList) {
			obj.animation.Play();
		}
	}


	void Update() {

	}
}
