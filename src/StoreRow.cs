using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One page of store slots. The StoreItemSelection slots under this object, in hierarchy order,
/// are the row's places; StoreDisplay fills them with SetItems and slides the row with
/// SetXPosition. width is one slot's width (a page is NumItemsInRow() * width wide) and height the
/// row's height.
/// </summary>
public class StoreRow : MonoBehaviour
{
	public float width = 0.0f;
	public float height = 0.0f;

	private List<StoreItemSelection> m_slots = null;
	private List<StoreItemSelection> m_items = new List<StoreItemSelection>();

	/// <summary>
	/// The slots that hold an item since the last SetItems, in order. Empty slots are not listed,
	/// so paging shows and hides only filled slots.
	/// </summary>
	public List<StoreItemSelection> Items
	{
		get { return m_items; }
	}

	/// <summary>
	/// The number of places in the row, filled or not.
	/// </summary>
	public int NumItemsInRow()
	{
		FindSlots();
		return m_slots.Count;
	}

	public void SetXPosition(float x)
	{
		Vector3 pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
	}

	/// <summary>
	/// Slot i shows items[i]; slots past the end of the array are hidden.
	/// </summary>
	public void SetItems(StoreItemSelection.SlotInformation[] items)
	{
		FindSlots();
		m_items.Clear();

		for (int i = 0; i < m_slots.Count; ++i)
		{
			StoreItemSelection slot = m_slots[i];
			if (i < items.Length && items[i] != null)
			{
				slot.gameObject.SetActive(true);
				slot.SetInformation(items[i]);
				m_items.Add(slot);
			}
			else
			{
				slot.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides every slot and forgets the items; the row object itself stays as it is.
	/// </summary>
	public void Hide()
	{
		FindSlots();
		foreach (StoreItemSelection slot in m_slots)
		{
			slot.gameObject.SetActive(false);
		}
		m_items.Clear();
	}

	/// <summary>
	/// World bounds of the filled slots' meshes (the first MeshRenderer of each slot, as StoreDisplay
	/// measures items). With no filled slot it is an empty box at the row's position.
	/// </summary>
	public Bounds Bounds
	{
		get
		{
			bool found = false;
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;

			foreach (StoreItemSelection item in m_items)
			{
				if (item == null)
				{
					continue;
				}
				MeshRenderer mesh = item.GetComponentInChildren<MeshRenderer>();
				if (mesh == null)
				{
					continue;
				}

				Bounds b = mesh.bounds;
				if (!found)
				{
					min = b.min;
					max = b.max;
					found = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, b.min.x), Mathf.Min(min.y, b.min.y), Mathf.Min(min.z, b.min.z));
					max = new Vector3(Mathf.Max(max.x, b.max.x), Mathf.Max(max.y, b.max.y), Mathf.Max(max.z, b.max.z));
				}
			}

			if (!found)
			{
				return new Bounds(transform.position, Vector3.zero);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	/// <summary>
	/// Slots are gathered once, hidden ones included, by walking the hierarchy. A width or height
	/// left at 0 in the scene is taken from the slot spacing and the first slot's mesh.
	/// </summary>
	void FindSlots()
	{
		if (m_slots != null)
		{
			return;
		}

		m_slots = new List<StoreItemSelection>(GetComponentsInChildren<StoreItemSelection>(true));

		if (width <= 0.0f && m_slots.Count > 1)
		{
			width = Mathf.Abs(m_slots[1].transform.position.x - m_slots[0].transform.position.x);
		}

		if (m_slots.Count > 0)
		{
			MeshRenderer mesh = m_slots[0].GetComponentInChildren<MeshRenderer>();
			if (mesh != null)
			{
				if (width <= 0.0f)
				{
					width = mesh.bounds.max.x - mesh.bounds.min.x;
				}
				if (height <= 0.0f)
				{
					height = mesh.bounds.max.y - mesh.bounds.min.y;
				}
			}
		}
	}
}
