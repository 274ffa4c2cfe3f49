/*
 * Holds inspector references to scene setup objects and has no behaviour of its own.
 */
using UnityEngine;

public class ConstructionKit : MonoBehaviour 
{
	public GameObject gameManager;
	public GameObject cursor;

	public GameObject basicNode;
	public GameObject groundPlane;
	public GameObject cameraAndControls;
	public GameObject gameplay;
	public GameObject scenery;
}
