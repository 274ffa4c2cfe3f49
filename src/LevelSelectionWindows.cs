using UnityEngine;

/// <summary>
/// Switches between two panels, so that exactly one is active. It opens on the borough panel.
/// </summary>
public class LevelSelectionWindows : MonoBehaviour {
	public GameObject m_boroughContent;
	public GameObject m_levelContent;
	
	// Use this for initialization
	void Start () {
		ShowBoroughContent();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Both fields must be assigned, otherwise SetActive throws.
	/// </summary>
	public void ShowBoroughContent()
	{
		m_boroughContent.SetActive( true );
		m_levelContent.SetActive( false );
	}
	
	public void ShowLevelContent() 
	{
		m_boroughContent.SetActive( false );
		m_levelContent.SetActive( true );
	}
}
