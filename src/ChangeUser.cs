/*
 * Destroys its own GameObject in Start; BeginAction only writes a log line.
 */
using UnityEngine;

public class ChangeUser : Action
{
    public TextMesh m_userName;
	// Use this for initialization
	void Start () {
        Destroy(base.gameObject);
    }

    protected override void BeginAction()
    {
        Debug.Log("ChangeUser!!!");
    }
}
