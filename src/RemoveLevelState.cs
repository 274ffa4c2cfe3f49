/*
 * Adds nothing to the base Action; it only inherits its behaviour.
 */
using UnityEngine;

public class RemoveLevelState : Action {
}
