using UnityEngine;

/// <summary>
/// Removes its own object as soon as it starts.
/// </summary>
public class FBInviteFriendAction : Action {

    // Use this for initialization
    void Start () {
        Destroy(gameObject);
    }
}
