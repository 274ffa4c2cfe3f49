/*
 * Shows the current robber's icon and the icons of its filled item slots, reachable through the
 * static Get. Everything is hidden when no robber is set or when a FatBucksHolder found under GUI
 * is active. The holder is found by a depth-first name search and cached. UpdateInfo(info)
 * refreshes only when info is the robber on display, and Clean hides every icon and forgets the
 * robber.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobberAndItemsTopDisplay : MonoBehaviour
{
    public GameObject m_robberIcon;
    public List<GameObject> m_itemIcons;

    private RobberInfo m_robberInfo;

    private static RobberAndItemsTopDisplay m_instance = null;
    private GameObject m_fatBucksHolder = null;

    public static RobberAndItemsTopDisplay Get()
    {
        return m_instance;
    }
    
    public void Start()
    {
        // The first instance to start is kept, and later ones do not replace it.
        if (m_instance == null)
        {
            m_instance = this;
        }

        m_robberIcon.SetActive(false);
    }

    public void SetInfo(RobberInfo info)
    {
        m_robberInfo = info;
        UpdateInfo();
    }

    public void Clean()
    {
        m_robberInfo = null;
        m_robberIcon.SetActive(false);

        foreach (GameObject icon in m_itemIcons)
        {
            icon.SetActive(false);
        }
    }

    public void UpdateInfo(RobberInfo info)
    {
        if (m_robberInfo == info)
        {
            UpdateInfo();
        }
    }

    public void UpdateInfo()
    {
        // With no robber, or with the holder active, every icon is hidden.
        if (m_robberInfo == null || IsFatBucksHolderDisplayed() == true)
        {
            for (int i = 0; i < m_itemIcons.Count; i++)
            {
                m_itemIcons[i].SetActive(false);
            }

            m_robberIcon.SetActive(false);
            return;
        }

        m_robberIcon.SetActive(true);

        m_robberIcon.renderer.material.mainTexture = m_robberInfo.GetTexture();
        // Walks every slot but packs filled ones into icons from index 0. For slots [FILLED,
        // EMPTY, FILLED], icons 0 and 1 are used and the rest are hidden below.
        int numFreeItemSlots = m_robberInfo.m_items.Count;

        int curAvailableSlot = 0;
        for (int i = 0; i < numFreeItemSlots; i++)
        {
            if (m_robberInfo.m_items[i].m_slotState == RobberInfo.ItemSlot.SLOT_STATE.FILLED)
            {
                if (curAvailableSlot >= m_itemIcons.Count)
                {
                    // Filled slots beyond the number of icons are dropped.
                    continue;
                }
                m_itemIcons[curAvailableSlot].SetActive(true);

                if (m_robberInfo.m_items[i].m_item.GetBaseItem() == null)
                {
                    // The icon stays active with its old texture and text. curAvailableSlot is not
                    // advanced, so the next filled slot reuses it.
                    continue;
                }

                string curItemStr = m_robberInfo.m_items[i].m_item.GetBaseItem().Name;
                m_itemIcons[curAvailableSlot].renderer.material.mainTexture = Store.Get().GetIcon(Store.GetItemWithName(curItemStr));

                // Sets the count text only when the icon has a child. Unity's
                // GetComponentInChildren checks the icon itself first.
                if (m_itemIcons[curAvailableSlot].transform.GetChildCount() > 0)
                {
                    GameObject childObj = m_itemIcons[curAvailableSlot].transform.GetChild(0).gameObject;
                    TextMesh textM = m_itemIcons[curAvailableSlot].transform.GetComponentInChildren<TextMesh>();
                    if (textM)
                    {
                        textM.text = m_robberInfo.m_items[i].m_item.GetTotalCount().ToString();
                    }

                }
                curAvailableSlot++;
            }
        }

        // Update the remaining slots as inactive 
        //  given that the popup has been reused
        for (int i = curAvailableSlot; i < m_itemIcons.Count; i++)
        {
            m_itemIcons[i].SetActive(false);
        }
    }

    private bool IsFatBucksHolderDisplayed()
    {
        // Compares activeSelf, so the holder counts as displayed even if a parent is inactive.
        bool isDisplayed = true;

        if (m_fatBucksHolder == null)
        {
            // GameObject.Find returns only an active GUI object. A null result is not cached, so
            // the next call searches again.
            m_fatBucksHolder = FindChild("FatBucksHolder", GameObject.Find("GUI"));
        }

        return m_fatBucksHolder != null && m_fatBucksHolder.activeSelf == isDisplayed;
    }

    void OnLevelLoaded()
    {
        // Drops the cached holder so the next check searches afresh.
        this.m_fatBucksHolder = null;
    }

    /// <summary>
    /// Searches depth-first in child order, excluding the parent itself. It returns the first
    /// object with a matching name, or null.
    /// </summary>
    private GameObject FindChild(string name, GameObject parent)
    {
        GameObject childObj = null;
        if (parent != null)
        {
            Transform childTransform = parent.transform;
            foreach (Transform child in childTransform)
            {
                if (child.name == name)
                {
                    childObj = child.gameObject;
                    break;
                }
                else
                {
                    childObj = FindChild(name, child.gameObject);
                    if (childObj != null && childObj.name == name)
                    {
                        break;
                    }
                }
            }
        }

        return childObj;
    }
}
