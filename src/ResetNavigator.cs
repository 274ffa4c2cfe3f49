/*
 * Adds nothing to MenuNavigator; it takes only the inherited fields.
 */
using UnityEngine;

public class ResetNavigator : MenuNavigator{


}
