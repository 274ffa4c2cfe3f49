using UnityEngine;

/// <summary>
/// Removes its own object as soon as it starts.
/// </summary>
public class FBRescueFriendAction : Action {

	// Use this for initialization
	private void Start ()
	{
        Destroy(gameObject);
	}
}
