/*
 * Switches the translator to the chosen language, passing the enum member's name in lowercase,
 * then closes the language popup this button sits in.
 */
using UnityEngine;

public class ChangeLanguage : Action
{
    public Language Language;

    private const string LANGUAGE_POPUP_NAME = "LanguageSelectionMenu(Clone)";

	protected override void BeginAction()
    {
        StringTranslator.ChangeLanguage(this.Language.ToString().ToLower());
        this.CloseLanguageSelectionMenu();
	}
	
    private void CloseLanguageSelectionMenu()
    {       
        // Walks up from the parent; only when an ancestor has the popup's instance name are the
        // screens refreshed and the popup destroyed, otherwise nothing more happens.
        for (Transform transform = base.transform.parent; transform != null; transform = transform.parent)
        {
			if (transform.name == LANGUAGE_POPUP_NAME)
			{
				Menu.OnClosedLanguageSelectionMenu();
				
				// update any current boroughs on screen
				LevelSelection.UpdateLevelDescription();
				RewardScreen.OnLanguageChanged();
        BoroughSelect.OnLanguageChanged();
				
				Destroy(transform.gameObject);
				return;
			}
		}
    }
}
