/*
 * Base for the menu navigators. It holds the grid size, menu item objects, back item and
 * blocked-check flag from the inspector, plus a protected item index, row and column for
 * subclasses.
 */
using UnityEngine;
using Cinema;

public class MenuNavigator : MonoBehaviour {
    public string m_comment;
    public int m_rows;
    public int m_columns;
    public GameObject[] m_menuItems;
    
    protected int m_menuItemsIndex = 0;

    public GameObject m_menuBack;

    private const string SFX_MENU_ITEM_SELECTED = "sx_menu_item_select_01";    

    protected int m_currentRow = 0;
    protected int m_currentColumn = 0;

    public bool m_checkBlocked = true;           
}
