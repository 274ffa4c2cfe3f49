using UnityEngine;

/// <summary>
/// Panel shown for a level. It owns the start button and swaps that button's material between
/// active and inactive.
/// </summary>
public class MissionPanel : CNR_Object
{
	public GameObject levelTopLeft;					//name of assigned level plane
	public GameObject levelBottomRight;				//name of assigned level plane
	public GameObject levelNameTopLeft;				//name of assigned level plane
	public GameObject levelNameBottomRight;			//name of assigned level plane	
	
	public GameObject descriptionTopLeft;			//name of assigned level plane
	public GameObject descriptionBottomRight;		//name of assigned level plane
	public GameObject bonusesTopLeft;				//name of assigned level plane
	public GameObject bonusesBottomRight;			//name of assigned level plane

	private GameObject myStartButton;
	
	private string LevelNumber = "Job";				//Default level number
	public string LevelName = "Job Name";			//Default level name
	public string Description = "Description";		//Default level description
	public string Bonuses = "Bonuses";				//Default level bonuses	
	
	public int expectedHaul = 100;
    
    
	protected override void CNR_Init ()
	{
		base.CNR_Init ();
		
		GetStartButton();
	}

	/// <summary>
	/// The button is looked up lazily at Button_Holder/StartButton. SetButtonActive and
	/// SetButtonInactive can then run before CNR_Init, such as from the marker's Start.
	/// </summary>
	private void GetStartButton()
	{
		if (myStartButton == null)
		{
			if (gameObject.transform.FindChild("Button_Holder"))
			{
				GameObject button = gameObject.transform.FindChild("Button_Holder").gameObject;
				
				if (button.transform.FindChild("StartButton"))
				{
					myStartButton = button.transform.FindChild("StartButton").gameObject;
				}
				else
				{
					Debug.LogError("No StartButton Found in " + gameObject.name + "!");
				}
			}
			else
			{
				Debug.LogError("No Button_Holder Found in " + gameObject.name + "!");
			}
		}
	}
	
	public void SetLevel(int levelIn)
	{
		// With level 3 this produces "Job 3".
		LevelNumber = "Job " + levelIn;
	}
	
	public void SetStars(int starsIn)
	{				
	}
	
	public void SetButtonActive()
	{
		GetStartButton();
		
		if (myStartButton != null)
		{
			// The material is loaded from Resources by name on every call. Renaming the asset
			// turns this into a null material without any error.
			Material mat = Resources.Load("MissionPanel_MissionSelect_Start_Active_MAT", typeof(Material)) as Material;
			
			myStartButton.renderer.material = mat;
		}
		else
		{
			Debug.LogError("No StartButton Found In " + gameObject.name + "!");
		}
	}
	
	public void SetButtonInactive()
	{
		GetStartButton();
		
		if (myStartButton != null)
		{
			Material mat = Resources.Load("MissionPanel_MissionSelect_Start_Inactive_MAT", typeof(Material)) as Material;
			
			myStartButton.renderer.material = mat;
		}
		else
		{
			Debug.LogError("No StartButton Found In " + gameObject.name + "!");
		}
	}
}
