/*
 * Shows a jail screen that closes on the first touch or after 5 seconds, hiding itself and loading
 * 1_Start once.
 */
using UnityEngine;

public class Jailed : MonoBehaviour 
{
	private float timeSpent = 0;
	
	private bool validUpdate = false;
	
	// Use this for initialization
	void Start () 
	{
		timeSpent = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!validUpdate)
		{
			float diff = Time.time - timeSpent;
			
			bool touch = Input.touchCount > 0;
			
			if(touch || diff > 5)
			{
				timeSpent = Time.time;
				validUpdate = true;
				
				gameObject.SetActive(false);
				
				LoadingScreen.Get().LoadLevel("1_Start");
			}
		}
	}
}
