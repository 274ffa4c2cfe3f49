/*
 * Registers the Support Screen Popup back context with GameManager on Start and removes it when
 * disabled.
 */
using UnityEngine;

public class SupportScreenBehavior : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
		if (GameManager.Instance != null)
			GameManager.Instance.SetCurBackContext("Support Screen Popup");	
	}

	void OnDisable()
	{
		if (GameManager.Instance != null)
			GameManager.Instance.RemoveBackContext("Support Screen Popup");	
	}
}
