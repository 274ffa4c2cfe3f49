using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds node references set in the Inspector; its Start and Update do nothing.
/// </summary>
public class CNR_NodeManager : MonoBehaviour
{
	public GameObject[] nodes;
	public List<GameObject> listNodes;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
