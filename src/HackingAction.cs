/*
 * A ShowItemAction that reports its item type as TOOL and adds nothing else.
 */
using UnityEngine;

public class HackingAction : ShowItemAction
{
    protected override void BeginAction()
    {
        base.BeginAction();
    }

    public override BaseItem.ITEM_TYPE GetItemType()
    {
        return BaseItem.ITEM_TYPE.TOOL;
    }
}
