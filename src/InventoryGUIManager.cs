/*
 * Creates and tracks item icons for each robber object, spreads out icons that overlap, and
 * removes them by type, target or all at once. The first instance to Start becomes the shared one.
 * A later instance copies its tutorial-tip settings into that one. Icons are created inactive
 * under this object, so they must be activated elsewhere.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryGUIManager : MonoBehaviour
{
    public GameObject Icon;
    public BaseItem.ITEM_TYPE itemForTip;
    public RobberInfo.ACCOMPLICE_TYPE accompliceForTip;

    /// <summary>
    /// Icons keyed by robber object; each list holds the icon objects that SetIcons created for
    /// that robber.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> m_icons;

    /// <summary>
    /// Overlapping icons get these four offsets in order: right, up, left, down by 1.75. The
    /// threshold is compared with squared distance, so 2.0 means about 1.41 units.
    /// </summary>
    private List<Vector3> overlapOffsets;
    private float overlappingThreshold = 2.0f;
    private static InventoryGUIManager m_instance = null;

    public static InventoryGUIManager Get()
    {
        return m_instance;
    }

    // Use this for initialization
    void Start()
    {
        m_icons = new Dictionary<GameObject, List<GameObject>>();
        if (!m_instance)
        {
            m_instance = this;
        }
        else
        {
            m_instance.itemForTip = itemForTip;
            m_instance.accompliceForTip = accompliceForTip;
        }

        overlapOffsets = new List<Vector3>();
        overlapOffsets.Add(new Vector3(1.75f, 0.0f, 0.0f));
        overlapOffsets.Add(new Vector3(0.0f, 1.75f, 0.0f));
        overlapOffsets.Add(new Vector3(-1.75f, 0.0f, 0.0f));
        overlapOffsets.Add(new Vector3(0.0f, -1.75f, 0.0f));
    }

    public List<GameObject> GetIconsForRobber(GameObject robber)
    {
        if (m_icons.ContainsKey(robber))
        {
            return m_icons[robber];
        }
        return null;
    }

    /// <summary>
    /// Does nothing if the robber already has an icon with the same target and item type. Otherwise
    /// it makes one icon per index in icons, with its texture, count and tutorial flag. The
    /// robber's active material ends up as the last icon's material.
    /// </summary>
    public void SetIcons(InventoryManager.InventoryItem item, List<int> icons, GameObject robber, GameObject target, BaseItem.ITEM_TYPE itemType, Vector3 offset)
    {
        if (item == null)
        {
            return;
        }

        if (!m_icons.ContainsKey(robber))
        {
            m_icons.Add(robber, new List<GameObject>());
        }
        for (int i = 0; i < m_icons[robber].Count; ++i)
        {
            UseItem usedItem = m_icons[robber][i].GetComponent<UseItem>();
            if (usedItem && usedItem.GetTarget() == target && itemType == usedItem.GetItemType())
            {
                return;
            }
        }

        for (int i = 0; i < icons.Count; ++i)
        {
            GameObject iconTmp = (GameObject)Instantiate(Icon, gameObject.transform.position, Icon.transform.rotation);
            iconTmp.transform.parent = gameObject.transform;

            UseItem useItem = iconTmp.GetComponent<UseItem>();
			useItem.Offset += offset;
            useItem.itemIndex = icons[i];
            useItem.SetItem(item);
            Robber r = robber.GetComponent<Robber>();
            r.m_activeItemMaterial = iconTmp.renderer.material;
            useItem.SetOwner(robber);
			string itemName = r.GetInfo().GetItemName(useItem.itemIndex);
			useItem.SetTarget(target);

            iconTmp.renderer.material.mainTexture = r.GetInfo().GetTextureFromIndex(icons[i]);
            // Tutorial flag is set only when both the robber type and the item type match the tip
            // settings.
            if (r.robberType == accompliceForTip && itemType == itemForTip)
            {
                useItem.m_hasTutorial = true;
            }

            TextMesh quantityHolder = iconTmp.GetComponentInChildren<TextMesh>();
            if (quantityHolder)
            {
                quantityHolder.text = "x" + r.GetInfo().GetItemCountWithFree(icons[i]);
            }

            iconTmp.SetActive(false);
            m_icons[robber].Add(iconTmp);

            HandleOverlaps(useItem);
        }
    }

    /// <summary>
    /// Gathers the new icon and every icon, across all robbers, closer than the threshold. If at
    /// least two overlap, their offsets are replaced, new icon first. For example, with three
    /// overlapping icons they get right, up and left; a fifth or later icon keeps its offset.
    /// </summary>
    private void HandleOverlaps(UseItem newItem)
    {
        List<GameObject> overlapIcons = new List<GameObject>();
        GameObject newIcon = newItem.gameObject;

        foreach (List<GameObject> icons in m_icons.Values)
        {
            foreach (GameObject icon in icons)
            {
                if (newIcon == icon)
                    continue;
                Vector3 distSqrVec = newIcon.transform.position - icon.transform.position;
                float distSqr = distSqrVec.sqrMagnitude;
                if (distSqr < overlappingThreshold)
                {
                    if (!overlapIcons.Contains(newIcon))
                    {
                        overlapIcons.Add(newIcon);
                    }

                    if (!overlapIcons.Contains(icon))
                    {
                        overlapIcons.Add(icon);
                    }
                }
            }
        }

        if (overlapIcons.Count >= 2)
        {
            for (int i = 0; i < overlapIcons.Count && i < overlapOffsets.Count; ++i)
            {
                UseItem useItem = overlapIcons[i].GetComponent<UseItem>();
                if (useItem)
                {
                    useItem.Offset = overlapOffsets[i];
                }
            }
        }
    }

    /// <summary>
    /// Hides or shows by switching every renderer under the object, without deactivating it.
    /// </summary>
    private void ToggleVisibility(GameObject gameObj, bool show)
    {
        Renderer[] rendObjs = gameObj.GetComponentsInChildren<Renderer>();
        foreach (Renderer rendObj in rendObjs)
        {
            rendObj.enabled = show;
        }
    }

    /// <summary>
    /// Removes this robber's icons of the given type; a null target removes all of them. The loop
    /// decrements i to make up for RemoveAt. The robber's active material is cleared on every pass,
    /// even if nothing is removed.
    /// </summary>
    public void HideIcons(BaseItem.ITEM_TYPE itemType, GameObject robber, GameObject target)
    {
        if (!m_icons.ContainsKey(robber))
        {
            return;
        }

        for (int i = 0; i < m_icons[robber].Count; ++i)
        {
            GameObject icon = m_icons[robber][i];
            int useItemIndex = icon.GetComponent<UseItem>().itemIndex;
            robber.GetComponent<Robber>().m_activeItemMaterial = null;
            BaseItem.ITEM_TYPE iconItemType = robber.GetComponent<Robber>().GetInfo().GetItemTypeFromIndex(useItemIndex);
            if (iconItemType == itemType)
            {
                if (target != null && target != icon.GetComponent<UseItem>().GetTarget())
                {
                    continue;
                }
                
                m_icons[robber].RemoveAt(i);
                Destroy(icon);
                --i;
            }
        }
    }

    public void HideAllRobberIcons(GameObject robberObj)
    {
        if (!m_icons.ContainsKey(robberObj))
        {
            return;
        }
        // There is no increment because RemoveAt moves the next icon to index 0. The robber's key
        // stays with an empty list.
        for (int i = 0; i < m_icons[robberObj].Count;)
        {
            GameObject icon = m_icons[robberObj][i];
            int useItemIndex = icon.GetComponent<UseItem>().itemIndex;
            robberObj.GetComponent<Robber>().m_activeItemMaterial = null;
            m_icons[robberObj].RemoveAt(i);
            Destroy(icon);
        }
    }

    /// <summary>
    /// Afterwards the dictionary is empty, so GetIconsForRobber returns null for every robber.
    /// </summary>
    public void DestoryAllIcons()
    {
        foreach (KeyValuePair<GameObject, List<GameObject>> entry in m_icons)
        {
            for (int i = 0; i < entry.Value.Count; ++i)
            {
                Destroy(entry.Value[i]);
            }
            entry.Value.Clear();
        }

        m_icons.Clear();
    }
}
