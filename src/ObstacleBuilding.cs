/*
 * Runs an obstacle that is either blocked or unblocked; a reaction chosen by item type sets its
 * look and the actions it starts. Block and Unblock pick the reaction, swap the parent renderer's
 * material and start that reaction's action. An Unblock with an actor lets only that actor through
 * until a timer runs out, and a timed unblock blocks again in CNR_Update. When a robber reaches a
 * trigger node, it is asked to show the matching item, and the robber and trigger are stored in
 * two parallel lists so CNR_Update can hide the item once the robber walks away.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleBuilding : CNR_Building
{
	[System.Serializable]
	public class ObstacleReaction
	{
		public BaseItem.ITEM_TYPE itemType;
		public RobberInfo.ACCOMPLICE_TYPE robberType;
		public Action blockAction;
		public Action unblockAction;
		public Material blockMaterial;
		public Material unblockMaterial;
	}

	bool blocked = true;
	float blockTimer;
	/// <summary>
	/// Paired by index with lastTriggers: entry i is the robber that was shown an item at trigger
	/// i.
	/// </summary>
	List<Robber> lastSeenRobbers = new List<Robber> ();
	/// <summary>
	/// Set by an Unblock with an actor; IsRecheable lets this object through even though the
	/// obstacle stays blocked.
	/// </summary>
	GameObject unblockedActor;
	/// <summary>
	/// Captured by Unblock before it swaps materials, so Block can restore it when the reaction has
	/// no blockMaterial.
	/// </summary>
	Material regularMaterial;
	public List<ObstacleReaction> itemReactions;
	ObstacleReaction curReaction;
	public bool startBlocked = true;
	public bool blockerObstacle = true;
	List<GameObject> lastTriggers = new List<GameObject> ();

	protected override void CNR_Init ()
	{
		base.CNR_Init ();

		// The first reaction's item type sets the starting look; Unblock with time 0 and no actor
		// starts no re-block timer.
		if (startBlocked) {
			if (itemReactions.Count > 0)
				Block (itemReactions [0].itemType);
			blocked = true;
		} else {
			if (itemReactions.Count > 0)
				Unblock (itemReactions [0].itemType, 0, null);
			blocked = false;
		}
	
	}

	protected override void CNR_Update ()
	{
		base.CNR_Update ();

		// Counts down only after a timed unblock; when it ends, the single-actor pass is cleared,
		// and a fully unblocked obstacle blocks again with the same reaction.
		if ((!blocked || unblockedActor) && blockTimer > 0) {
			blockTimer -= Time.deltaTime;
			if (blockTimer <= 0) {
				unblockedActor = null;
				if (!blocked)
					Block(curReaction.itemType);
			}
		}

		int count = lastSeenRobbers.Count;
		for (int i = count-1; i >= 0; --i) {

			Robber lastSeenRobber = lastSeenRobbers[i];
			if (i >= lastTriggers.Count) continue;
			GameObject trigger = lastTriggers[i];
			if (lastSeenRobber && curReaction != null && trigger) {
				float sqrDist = (lastSeenRobber.transform.position-trigger.transform.position).sqrMagnitude;
				// 36 is 6 squared, so the item is hidden once the robber is more than 6 units from
				// its trigger.
				if (sqrDist > 36f) {
					lastSeenRobber.HideItemType(curReaction.itemType, gameObject);
					lastSeenRobbers.Remove(lastSeenRobber);
					lastTriggers.Remove(trigger);
				}
			}

		}
	}

	public void ReachTrigger(CNR_Object actor, NavNode trigger) {
		if (!blocked)
			return;
		Robber robber = actor.GetComponent<Robber> ();
		if (!robber)
			return;

		// Returns early for a robber already recorded at this same trigger, so the item is not
		// shown twice.
		for (int i = 0; i < lastSeenRobbers.Count; ++i) {
			Robber lastSeen = lastSeenRobbers[i];
			if (robber == lastSeen) {
				if (i < lastTriggers.Count && lastTriggers[i] == trigger.gameObject)
					return;//already triggered showing
			}
		}

		GameObject trig = trigger.gameObject;
		// Adds one robber and trigger pair for each reaction whose robber type matches.
		foreach (var reaction in itemReactions) {
			if (reaction != null && reaction.robberType == robber.robberType) {
				robber.ShowItemType(reaction.itemType, gameObject);
				lastSeenRobbers.Add(robber);
				lastTriggers.Add(trig);
			}
		}

	}

	public void Block(BaseItem.ITEM_TYPE itemType)
	{
		// The last reaction with this item type wins.
		foreach (var reaction in itemReactions) {
			if(reaction != null && reaction.itemType == itemType) {
				curReaction = reaction;
			}
		}
		if (curReaction == null) {
			Debug.Log("Block obstacle failed");
			return;
		}

		blocked = true;
		if (curReaction.blockMaterial) {
			transform.parent.renderer.material = curReaction.blockMaterial;
		}
		else if(regularMaterial) {
			transform.parent.renderer.material = regularMaterial;
		}

		if (curReaction.blockAction)
			curReaction.blockAction.StartAction(name + "-" + GetType().ToString());
	}

	public void Unblock(BaseItem.ITEM_TYPE itemType, float time, GameObject actor)
	{
		curReaction = null;
		foreach (var reaction in itemReactions) {
			if(reaction != null && reaction.itemType == itemType) {
				curReaction = reaction;
			}
		}
		if (curReaction == null) {
			Debug.Log("Unblock obstacle failed");
			return;
		}

		// Hides the item from every recorded robber and empties both lists.
		for (int i = 0; i < lastSeenRobbers.Count; ++i) {
			lastSeenRobbers[i].HideItemType(curReaction.itemType, gameObject);
		}
		lastSeenRobbers.Clear();
		lastTriggers.Clear();

		// With an actor, the obstacle stays blocked and only that actor may pass; without one, it
		// opens for all and swaps to the unblock material.
		if (actor) {
			unblockedActor = actor;
		} else {
			blocked = false;
			regularMaterial = transform.parent.renderer.material;
			if (curReaction.unblockMaterial) {
				transform.parent.renderer.material = curReaction.unblockMaterial;
			}
			if (curReaction.unblockAction)
				curReaction.unblockAction.StartAction(name + "-" + GetType().ToString());
		}
		// A time of 0 keeps this state, since CNR_Update only counts down positive times.
		blockTimer = time;
	}

	public bool IsRecheable(GameObject intruder) {
		if (intruder == unblockedActor)
			return true;
		// Blocker obstacles are reachable when open; for the others the test is inverted, so they
		// are reachable while blocked.
		if (blockerObstacle) {
			return !blocked;
		}
		return blocked;
	}

	public bool IsInteractable(GameObject intruder) {
		if (!blockerObstacle)
			return false;
		Robber robber = intruder.GetComponent<Robber> ();

		foreach (var reaction in itemReactions) {
			if(reaction != null && reaction.robberType == robber.robberType) {
				return true;
			}
		}
		return false;
	}

	public override void ReachBuilding(CNR_Object intruderIn, NavNode node)
	{
		// Non-blocker obstacles act as trigger areas that prompt arriving robbers to show their
		// item.
		if (!blockerObstacle) {
			ReachTrigger (intruderIn, node);
		}

		base.ReachBuilding (intruderIn, node);
	}

	public bool RobberHasRequiredItem(Robber robber)
	{
		foreach (var reaction in itemReactions) {
			if(reaction != null && reaction.robberType == robber.robberType) {
				if(robber.GetInfo().HasItem(reaction.itemType))
					return true;
			}
		}
		return false;
	}

	public RobberInfo.ACCOMPLICE_TYPE GetInteractableRobberType()
	{
		// Returns the first non-null reaction's robber type, or NONE when there is none.
		foreach (var reaction in itemReactions) {
			if(reaction != null) {
				return reaction.robberType;
			}
		}
		return RobberInfo.ACCOMPLICE_TYPE.NONE;
	}
}
