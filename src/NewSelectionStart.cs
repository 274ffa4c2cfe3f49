/*
 * Logs a debug message on Start if a GameManager instance exists.
 */
using UnityEngine;

public class NewSelectionStart : MonoBehaviour
{
	public GameObject newGameManager;

	void Start()
	{
		if(GameManager.Instance != null)
		{
			Debug.Log("Game Manager Exists");
		}
	}
}
