/*
 * A purchase dialog for one store item. Start loads the item's large icon, shows the translated
 * name, sets the quantity display and sets a "Nothing" back context, which OnDestroy removes. The
 * increment and decrement handlers keep the quantity between 1 and 99 and refresh the count and
 * total cost. BuyItem charges unit cost times quantity in the in-game currency if the player can
 * afford it, then adds the items to the store, logs the purchase, saves and closes. Otherwise it
 * opens an out-of-funds popup offering the exchange and closes. m_item must be assigned before
 * Start runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyPrompt : MonoBehaviour
{
	public TextMesh				m_itemName;
	public TextMesh				m_itemCount;
	public TextMesh				m_cost;

	public GameObject			m_itemIcon;

	[HideInInspector]
	public GameObject			m_store;

	[HideInInspector]
	public Store.StoreItem 		m_item;

	// very important, this dictates how many of this item will actually be purchased
	private int 				m_count = 1;

	/// <summary>
	/// Shared by all prompts and loaded on first use by GetFatBucksTexture, then reused.
	/// </summary>
	static Texture2D fatBucksIcon = null;

	static Texture2D GetFatBucksTexture()
	{
		if (fatBucksIcon == null)
		{
			fatBucksIcon = Resources.Load("Textures/ItemIcons/Items_Icon_BUY_FAT_BUCKS_100") as Texture2D;
		}
		
		return fatBucksIcon;
	}

	
	void Start()
	{
		// The icon path is built from the item name; if no large icon exists, the currency icon is
		// used instead.
		Texture2D texture = (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_" + m_item.m_name, typeof(Texture2D));

		if (texture == null)
		{
			texture = GetFatBucksTexture();
		}

		// Translated names may contain line breaks, so they are flattened to a single line for the
		// title.
		m_itemName.text = StringTranslator.GetString(m_item.m_name + "_NAME").Replace("\n", " ");
		m_itemIcon.renderer.material.mainTexture = texture;


		CountChanged();


		// OnDestroy removes this back context, so the pair stays matched however the dialog is
		// destroyed.
		GameManager.Instance.SetCurBackContext("Nothing");

		FontBoundingBox[] fontBoundingBoxes = gameObject.GetComponentsInChildren<FontBoundingBox>();
		if (fontBoundingBoxes != null)
		{
			foreach (FontBoundingBox fontBoundingBox in fontBoundingBoxes)
			{
				fontBoundingBox.UpdateFont();
			}
		}
	}
	
	private void CountChanged()
	{
		m_itemCount.text = m_count.ToString();

		// The total is the unit cost times the quantity; for example, a cost of 25 at count 3
		// shows 75.
		m_cost.text = (m_count * m_item.m_cost).ToString();
	}

	public void IncrementItemCount()
	{
		m_count++;
		
		// Capped at 99; pressing again at the cap still refreshes the text and plays the sound.
		if (m_count > 99)
		{
			m_count = 99;
		}

		CountChanged();

		Store.Get().PlaySound("NextPrevPage");
	}

	public void DecrementItemCount()
	{
		m_count--;

		// The quantity never drops below 1.
		if (m_count < 1)
		{
			m_count = 1;
		}

		CountChanged();

		Store.Get().PlaySound("NextPrevPage");
	}

	public void BuyItem()
	{
		BuyItemFatBucks();
	}

	private void BuyItemFatBucks()
	{
		// if we have the necessary funds
		if (InventoryManager.Get().HasEnoughFatBucks(m_item.m_cost * m_count))
		{
			// Uses the same cost × count total that was checked above and that CountChanged
			// displays.
			InventoryManager.Get().TakeFatBucks(m_item.m_cost * m_count);
			
			// play the buying sound
			Store.Get().PlaySound("Buy");


			
			// Adds the full chosen quantity, not one unit.
			Store.Get().IncrementItemCount(m_item.m_name, m_count);




			if(AdManager.Apmetrix != null)
		    {
				AdManager.Apmetrix.logEvent(EventType.CUSTOM, 
				new string[]{ 	EventEnums.ITEM_EVENT.ITEM_BUY.ToString(), 
					Application.loadedLevelName, 
					EventEnums.CURRENCY_TYPE.CURRENCY_INGAME.ToString(), 
					m_item.m_name, 
					"#"+m_count.ToString(),
				    string.Empty, 
				    string.Empty, 
				    string.Empty,
					LevelManager.GetLoadedLevelIndex(),
				    StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
					SystemInfo.deviceUniqueIdentifier }
				    
				    );

			}



			
			// save these changes
			SaveManager.Save();
			
			// destroy this window
			Destroy(gameObject);
		}
		else
		{
			List<Popup.ButtonInfo> buttonInfo = new List<Popup.ButtonInfo>();
			Popup.ButtonInfo info = new Popup.ButtonInfo();
			info.m_text = StringTranslator.GetString("NO_TEXT");
			buttonInfo.Add(info);
			
			Popup.ButtonInfo okayButtonInfo = new Popup.ButtonInfo();
			okayButtonInfo.m_text = StringTranslator.GetString("GO_TO_EXCHANGE");
			okayButtonInfo.m_buttonSelected = Store.Get().ShowCategory;
			// The exchange button's callback is the store's ShowCategory, and m_obj carries the
			// same translated label as the button text.
			okayButtonInfo.m_obj = StringTranslator.GetString("GO_TO_EXCHANGE");
			buttonInfo.Add(okayButtonInfo);
			
			// play the sound for not having enough fat bucks
			GameManager.PlaySound("sx_button_click_fail");
			
			// The popup shows the currency icon next to the out-of-funds message.
			PopupCreator.CreatePopup(StringTranslator.GetString("OUT_OF_FAT_BUCKS"), StringTranslator.GetString("OUT_OF_FAT_BUCKS_DESC"), buttonInfo, GetFatBucksTexture());
			Destroy(gameObject);
			Destroy(gameObject);
		}
	}

	public void Close()
	{
		// play the sound for clicking a regular store slot
		Store.Get().PlaySound("SlotSelected");
		
		// destroy this window
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		GameManager.Instance.RemoveBackContext("Nothing");
	}

	public int GetCount()
	{
		// Always between 1 and 99, because it starts at 1 and both step methods clamp it.
		return (m_count);
	}

}
