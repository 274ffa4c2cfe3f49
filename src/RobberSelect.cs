/*
 * Shows one RobberInfo in a lineup entry. SetRobberInfo fills the name, the icon (a lock when not
 * unlocked), the jail marker and the locked colouring. Update redraws the jail time each frame,
 * and Selected passes the robber's index to the accomplice tab.
 */
using UnityEngine;

public class RobberSelect : MonoBehaviour {

	public TextMesh m_name;
	public GameObject m_icon;
	public TextMesh m_jailTime;
	public GameObject m_jailHolder;
	public GameObject m_accompliceTab;
	public GameObject m_backGround;

	RobberInfo m_robberInfo;

	public Color unlockedColor;
	public Color lockedColor;
		
	public void SetRobberInfo(RobberInfo robberInfo)
	{
		m_robberInfo = robberInfo;
	
		if(m_robberInfo.IsUnlocked())
		{
			m_name.text		= StringTranslator.GetString(m_robberInfo.GetNameText());
			m_icon.renderer.material.mainTexture = m_robberInfo.GetTexture();
			
		}
		else
		{
			m_name.text		= StringTranslator.GetString("LOCKED_ACCOMPLICE");
			m_icon.renderer.material.mainTexture = m_robberInfo.GetLockedTexture();
		}
		// Jail Time.
		if (m_robberInfo.IsArrested)
		{
			m_jailHolder.SetActive(true);
		}
		else
		{
			m_jailHolder.SetActive(false);
		}
		
		
		UpdateLocked();
	}

	private void Update()
	{
		if (m_robberInfo != null)
		{
			if (m_robberInfo.IsArrested)
			{
                // Truncated to whole seconds and kept at 0 or above. Under an hour it shows mm:ss,
                // otherwise hh:mm:ss. For example, 3725 gives 62 minutes, so "01:02:05".
                float timeLeft = (int)Mathf.Max(0.0f, m_robberInfo.RobberBailInformation.RemainingArrestTime);

				int minutes = (int)timeLeft / 60;
				int seconds = (int)timeLeft % 60;
				
				if (minutes < 60)
				{
					m_jailTime.text = string.Format("{0}:{1}",
						(minutes < 10) ? "0" + minutes : minutes.ToString(),
						(seconds < 10) ? "0" + seconds : seconds.ToString());
				}
				else
				{
					int hours = (int)((timeLeft / 60) / 60);
					minutes = (int)((timeLeft / 60) % 60);
					
					m_jailTime.text = string.Format("{0}:{1}:{2}",
						(hours < 10) ? "0" + hours : hours.ToString(),
						(minutes < 10) ? "0" + minutes : minutes.ToString(),
						(seconds < 10) ? "0" + seconds : seconds.ToString());
				}
				m_jailHolder.SetActive(true);
			}
			else
			{
				m_jailHolder.SetActive(false);
			}
		}
	}
	
	// Updates the coloring of the locked item arrow so that it can be seen.
	private void UpdateLocked()
	{
		if(m_backGround != null)
		{	
			bool infoSet = false;
			// If InventoryManager does not hold this robber yet, it is set and given information
			// only for the checks below, then removed again.
			if(!InventoryManager.Get().IsRobberInfoSet(m_robberInfo))
			{
				
				InventoryManager.Get().SetCurrentRobberInfo(m_robberInfo);
				InventoryManager.Get().GiveRobberInformation();
				infoSet = true;
			}	
			// A robber without an owner is treated as an accomplice here.
			if((m_robberInfo.GetOwner() == null || m_robberInfo.GetOwner().GetComponent<Robber>().IsAccomplice) && 
			    ((Application.loadedLevelName != "2_Selection" && m_robberInfo.GetOwner() == null) || m_robberInfo.IsUnlocked() == false) )
			{
				// Locked entries also lose their collider. This happens when the robber is not
				// unlocked, or when it has no owner outside the 2_Selection level.
				m_backGround.renderer.material.color = lockedColor;
				
				this.collider.enabled = false;
			}
			else
			{
				m_backGround.renderer.material.color = unlockedColor;
				
				this.collider.enabled = true;
			}
			
			if(infoSet)
			{
				InventoryManager.Get().RemoveCurrentRobberInfo(m_robberInfo);
			}
		}
	}
	
	// Selected the robber.
	public void Selected()
	{
		// Stays 0 when the robber is not found in InventoryManager.Robbers.
		int robberIndex = 0;
		// Find the index of  the robber that was selected.
		for (int i = 0; i < InventoryManager.Get().Robbers.Count; ++i)
		{
			if (InventoryManager.Get().Robbers[i] == m_robberInfo)
			{
				robberIndex = i;
				break;
			}
		}
		AccompliceTabInfo tabInfo = m_accompliceTab.GetComponent<AccompliceTabInfo>();
		tabInfo.SetRobberIndex(robberIndex);
	}
}
