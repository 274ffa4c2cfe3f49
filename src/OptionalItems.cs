/*
 * Shows the store icon for one item name. SetInfo stores the name, activates the icon and sets its
 * texture.
 */
using UnityEngine;

public class OptionalItems : MonoBehaviour
{
    public GameObject m_itemIcon;

    public string m_item = null;

    public void SetInfo(string item)
    {
        m_item = item;
        UpdateInfo();
    }

    public string GetInfo()
    {
        return m_item;
    }

    private void UpdateInfo()
    {
        m_itemIcon.SetActive(true);
        m_itemIcon.renderer.material.mainTexture = Store.Get().GetIcon(Store.GetItemWithName(m_item));
    }

}
