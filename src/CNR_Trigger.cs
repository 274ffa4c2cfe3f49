/*
 * Logs an error whenever a collider enters this object's trigger.
 */
using UnityEngine;

public class CNR_Trigger : CNR_Object 
{
	void OnTriggerEnter(Collider collider) 
	{ 
		Debug.LogError ("Booyah!");
	}
}
