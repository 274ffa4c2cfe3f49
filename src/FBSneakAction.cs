/*
 * Action subclass that adds no members of its own to Action.
 */
using UnityEngine;

public class FBSneakAction : Action
{
}
