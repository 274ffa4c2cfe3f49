using UnityEngine;

/// <summary>
/// Item that opens an obstacle building as soon as it is created.
/// </summary>
public class TraversalTool : BaseItem
{
    public bool selfish;
    public float unblockTime;

    /////////////////////////////////////////////////////////////////////
    void Start()
    {
        // Added lots of code to unblock instantly. This is acheived by checking
        // the owner (person who created obstacle

        ObstacleBuilding building = target.GetComponent<ObstacleBuilding>();
        if (building)
        {
            // When selfish, the owner is passed so the building can tell who unblocked it;
            // otherwise null is passed.
            building.Unblock(ItemType, unblockTime, (selfish ? owner : null));

            // Update disguise effect if we disguise
            Robber robber = owner.GetComponent<Robber>();
            if (robber)
            {
                PlayScreenEffect();
            }
        }
    }
}
