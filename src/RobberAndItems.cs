/*
 * Fills one robber row. The robber's texture goes on one icon, and each inventory item gets an
 * icon with its store texture and a text showing its free count. The helper search checks the
 * object itself, then its children depth-first.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobberAndItems : MonoBehaviour
{
    public GameObject m_robberIcon;
    public List<GameObject> m_itemIcons;

    private List<InventoryManager.InventoryItem> m_items;
    private RobberInfo m_robberInfo;

    public void SetInfo(RobberInfo info, List<InventoryManager.InventoryItem> items)
    {
        m_robberInfo = info;
        m_items = items;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        m_robberIcon.renderer.material.mainTexture = m_robberInfo.GetTexture();

        // m_itemIcons needs at least as many entries as there are items. Icons past the item count
        // are left unchanged rather than hidden.
        for (int i = 0; i < m_items.Count; i++)
        {
            m_itemIcons[i].SetActive(true);            

            string currentItemString = m_items[i].GetBaseItem().Name;
            m_itemIcons[i].renderer.material.mainTexture = Store.Get().GetIcon(Store.GetItemWithName(currentItemString));

            TextMesh txt = GetComponentInChildren<TextMesh>(m_itemIcons[i]);
            if (txt != null)
            {
                // Shows the free count, whereas the top display shows the total count.
                txt.text = m_items[i].GetFreeItemCount().ToString();
            }
        }
    }

    /// <summary>
    /// Returns the first T found, checking the item, then each child subtree in order, or null if
    /// there is none. GetComponent also finds components on inactive children.
    /// </summary>
    private T GetComponentInChildren<T>(GameObject item) where T : Component
    {
        T component = item.GetComponent<T>();
        if (component == null)
        {
            Transform childTransform = item.transform;
            foreach (Transform child in childTransform)
            {
                component = GetComponentInChildren<T>(child.gameObject);
                if (component != null)
                {
                    break;
                }
            }
        }

        return component;
    }
}
