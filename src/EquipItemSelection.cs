using UnityEngine;

public class EquipItemSelection : MonoBehaviour
{
	public TextMesh				        m_itemCount;
	public TextMesh				        m_itemInfo;
	public TextMesh				        m_itemName;

	public GameObject			        m_itemIcon;

	public TextMesh 			        m_lockedText;

	// info icon for the item
	public	GameObject			        m_infoIcon;

	// reference to the robber tabs only to be used by robber set accomplice
	public GameObject			        m_accompliceTab;
	public int						    tabIndex;

	// stored item information
	public Store.StoreItem              m_item {get; private set;}

	// stored locked state for toggling
	private bool				m_isLocked = false;

	// have we toggled the info of this selection
	private bool				m_isShowingItemInfo = false;

	/// <summary>
	/// Labels and icon refresh on every call. The accomplice tab is notified only when the item
	/// actually changes.
	/// </summary>
	public void SetItem(Store.StoreItem item)
	{
		Texture2D texture = (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_" + item.m_name, typeof(Texture2D));
		
		// set the local object information
		SetInformation(item.count.ToString(), item.m_info, item.m_name, texture, item.m_isLocked);

		if (m_item != item)
		{
			Debug.Log("Changing " + (m_item == null ? "NOTHING" : m_item.m_name) + " to " + item.m_name);
			m_item = item;

			// A tabIndex of -1 means there is no accomplice tab to notify.
			if(tabIndex != -1)
				m_accompliceTab.GetComponent<AccompliceTabInfo>().ItemSelected(item, tabIndex);
		}
	}

	/// <summary>
	/// Sets the information.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="count">Count.</param>
	/// <param name="info">Info.</param>
	/// <param name="icon">Icon.</param>
	/// <param name="locked">If set to <c>true</c> locked.</param>
	public void SetInformation(string count, string info, string name, Texture2D icon,
	                           bool locked)
	{
		// A locked item hides its texts but still shows its icon.
		m_isLocked = locked;
		if(locked)
		{
			if(m_itemCount != null)
			{
				m_itemCount.text = string.Empty;
			}			
			m_itemInfo.text = string.Empty;
			m_itemName.text = string.Empty;
		}
		else
		{
			if(m_itemCount != null)
			{
				m_itemCount.text = "x" + count;
			}
			m_itemInfo.text = StringTranslator.GetString(info);
			m_itemName.text = StringTranslator.GetString(name + "_NAME");
		}

		m_itemIcon.renderer.material.mainTexture = icon;

		// Setting new information always resets the slot to the hidden-info view.
		HideItemInfo();
	}

	/// <summary>
	/// Visibility follows from two flags. Showing info replaces the count and icon. Being locked
	/// hides the name, info and info icon, and shows the locked text when info is not shown.
	/// </summary>
	public void UpdateInformation()
	{
		if(m_itemCount != null)
		{
			m_itemCount.gameObject.SetActive(!m_isShowingItemInfo);
		}
		m_itemInfo.gameObject.SetActive(m_isShowingItemInfo && !m_isLocked);
		m_itemName.gameObject.SetActive(!m_isLocked);
		m_itemIcon.SetActive(!m_isShowingItemInfo);
		m_lockedText.gameObject.SetActive(!m_isShowingItemInfo && m_isLocked);
		m_infoIcon.gameObject.SetActive(!m_isLocked);
	}

	public void ShowItemInfo()
	{
		// A locked slot never shows info.
		if(m_isLocked)
			return;

		m_isShowingItemInfo = true;
		UpdateInformation();
	}

	public void HideItemInfo()
	{
		m_isShowingItemInfo = false;
		UpdateInformation();
	}

	public void ToggleItemInfo()
	{
		GameManager.PlaySound("sx_store_slot_01");
		if(m_isShowingItemInfo)
		{
			HideItemInfo();
		}
		else
		{
			ShowItemInfo();
		}
	}

	public void SetCount(string count)
	{
		m_itemCount.text = count;
	}

	public void EquipItemSelected()
	{
	
	}
}
