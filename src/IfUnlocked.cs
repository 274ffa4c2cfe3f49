/*
 * Declares no members, so it behaves exactly as the Action base.
 */
using UnityEngine;

public class IfUnlocked : Action {
}
