using UnityEngine;

public class HintItemSelected : Action
{
    protected override void BeginAction()
    {
        base.BeginAction();
        // Reads the item name from a sibling Name text and dismisses the grandparent popup in either
        // branch, so the popups waiting behind it are shown.
        string itemName = transform.parent.FindChild("Name").GetComponent<TextMesh>().text;
        
        if ( itemName.Equals("HeistPlanner") )
        {
            // Activate reveal path
            RevealPath.Instance.GivePlayerOptionToBuy();
            transform.parent.parent.GetComponent<Popup>().Dismiss();
        }
        else
        {
            Store.Get().BuyItem(Store.GetItemWithName(itemName), true);
            transform.parent.parent.GetComponent<Popup>().Dismiss();        // Dismiss the hint popup after buy
        }
    }
}
