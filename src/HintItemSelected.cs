using UnityEngine;

public class HintItemSelected : Action
{
    protected override void BeginAction()
    {
        base.BeginAction();
        // Reads the item name from a sibling Name text and destroys the grandparent menu in either
        // branch.
        string itemName = transform.parent.FindChild("Name").GetComponent<TextMesh>().text;
        
        if ( itemName.Equals("HeistPlanner") )
        {
            // Activate reveal path
            RevealPath.Instance.GivePlayerOptionToBuy();
            Destroy(transform.parent.parent.gameObject);
        }
        else
        {
            Store.Get().BuyItem(Store.GetItemWithName(itemName), true);
            Destroy(transform.parent.parent.gameObject);        // Destroy HintSelectionMenu(Clone) after buy
        }
    }
}
