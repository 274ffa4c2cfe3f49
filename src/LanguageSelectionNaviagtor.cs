/*
 * Adds nothing to MenuNavigator; every field comes from the base class.
 */
using UnityEngine;
using Cinema;

public class LanguageSelectionNaviagtor : MenuNavigator {

}
