/*
 * Item button that keeps itself over its target on the GUI camera. On BeginAction it has the
 * owner's robber use the item at itemIndex on the target. SetOwner and SetTarget must be called
 * before use, and SetItem before GetItemType.
 */
using UnityEngine;

public class UseItem : Action
{
    [HideInInspector]
    public int itemIndex;
    private GameObject m_target;
    private GameObject m_owner;
    public Vector3 Offset;
    private InventoryManager.InventoryItem m_item;
    [HideInInspector]
    public bool m_hasTutorial = false;
    protected override void BeginAction()
    {
        // A hidden button does nothing, so a disabled renderer blocks item use.
        if (gameObject.renderer.enabled == false)
            return;
        m_owner.GetComponent<Robber>().GetInfo().UseItem(itemIndex, m_target);
    }

    public void SetTarget(GameObject target)
    {
        m_target = target;
    }
    public GameObject GetTarget()
    {
        return m_target;
    }
    public void SetOwner(GameObject owner)
    {
        m_owner = owner;
    }

    public InventoryManager.InventoryItem GetItem()
    {
        return m_item;
    }

    /// <summary>
    /// Returns NONE when the inventory item has no base item.
    /// </summary>
    public BaseItem.ITEM_TYPE GetItemType()
    {
        if (m_item.GetBaseItem())
            return m_item.GetBaseItem().ItemType;
        else
            return BaseItem.ITEM_TYPE.NONE;
    }
    public void SetItem(InventoryManager.InventoryItem item)
    {
        m_item = item;
    }
    protected override void AlwaysUpdate()
    {
        if (m_target)
        {
            Vector3 screenCoords = Camera.main.WorldToViewportPoint(m_target.transform.position);

            Camera guiCamera = GameObject.Find("GUICamera").GetComponent<Camera>();
            float width = guiCamera.orthographicSize * guiCamera.aspect;
            float height = guiCamera.orthographicSize;
            // The target's viewport coordinates, 0 to 1, map onto the GUI camera's orthographic
            // half extents. Example: size 5 and aspect 1.6 give a half width of 8, and a viewport
            // x of 0.75 becomes 0.75 × 16 − 8 = 4.
            float x = screenCoords.x * width * 2 - width;
            float y = screenCoords.y * height * 2 - height;

            // A target outside the main camera's view lands beyond the half extents and hides the
            // button; the position is still updated either way.
            if (x > width || x < -width || y > height || y < -height)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }

            if (gameObject.activeSelf && m_hasTutorial && GameManager.Instance.m_tutorialMng)
            {
                GameManager.Instance.m_tutorialMng.BringHandToItem(gameObject);

            }
            transform.localPosition = new Vector3(x, y, transform.localPosition.z) + Offset;
        }
        base.AlwaysUpdate();
    }
}
