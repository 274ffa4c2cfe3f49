/*
 * Each frame, copies the y position of the object named GUICamera onto this object, looking it up
 * by name until it is found.
 */
using UnityEngine;

public class ForceVerticalCentering : MonoBehaviour 
{
	private GameObject GUICameraReference  =  null;

	void Update()
	{
		if ( this.GUICameraReference == null )
			this.GUICameraReference = GameObject.Find("GUICamera");
		else
			this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.GUICameraReference.transform.position.y, this.gameObject.transform.position.z);
	}
}
