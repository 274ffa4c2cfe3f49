using UnityEngine;

/// <summary>
/// Shows the count of a store item in the TextMesh on this object. A null item shows nothing.
/// </summary>
public class ItemCount : MonoBehaviour
{
	public Store.StoreItem item;

	private TextMesh m_text;

	void Awake()
	{
		m_text = GetComponent<TextMesh>();
	}

	void Update()
	{
		if (m_text == null)
		{
			return;
		}

		// The count is read every frame, so buying or using the item shows at once.
		m_text.text = (item != null) ? item.count.ToString() : string.Empty;
	}
}
