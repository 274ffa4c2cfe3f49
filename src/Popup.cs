/*
 * Base popup that binds a list of ButtonInfo entries to its button objects, calls the chosen
 * entry's delegate with its stored object when a button is pressed, then removes itself.
 * SetMessage must run before ButtonSelected, since it stores the list that selection reads by
 * index. Subclasses set their own text first and then call SetMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup : MonoBehaviour {
    public List<GameObject> m_buttons;
    public GameObject m_singleButton;
    public SetAudioClip m_buttonSelectedSound;

    public delegate void ButtonSelectedDelegate (object obj);

    public class ButtonInfo {
        public ButtonSelectedDelegate m_buttonSelected;
        public string m_text;
        public object m_obj;
        public bool m_richText;
        public Material m_inlineImage;
    }

    /// <summary>
    /// Entries from the last SetMessage call; index i matches m_buttons[i] unless the single button
    /// is in use.
    /// </summary>
    List<ButtonInfo> m_buttonClicked; 

    public void SetMessage(List<ButtonInfo> buttons) {
        GameManager.Instance.SetCurBackContext("Nothing");

        if(m_singleButton)
            m_singleButton.SetActive(false);

        m_buttonClicked = buttons;

        if (m_buttonClicked != null) {
            // A lone entry goes to m_singleButton when one is assigned; otherwise entries fill
            // m_buttons by index, so m_buttons must hold at least as many objects as there are
            // entries.
            if (m_buttonClicked.Count == 1 && m_singleButton != null) {
                m_singleButton.SetActive(true);
                ButtonInfo info = m_buttonClicked[0];
                TextMesh text = m_singleButton.GetComponentInChildren<TextMesh> ();
                text.richText = info.m_richText;
                text.text = info.m_text;
                // Rich text with an inline image needs a second material slot for the image,
                // beside the font material in slot 0.
                if (info.m_richText && info.m_inlineImage != null) {
                    Material[] materials = new Material[2];
                    materials [0] = text.renderer.material; // Keep your font
                    materials [1] = info.m_inlineImage; // Use the sprite image now.
                    text.renderer.materials = materials;
                }
            }
            else {
                for (int i = 0; i < m_buttonClicked.Count; i++) {
                    TextMesh text = m_buttons [i].GetComponentInChildren<TextMesh> ();
                    ButtonInfo info = m_buttonClicked [i];
                    text.text = info.m_text;
                    text.richText = info.m_richText;
                    if (info.m_richText && info.m_inlineImage != null) {
                        Material[] materials = new Material[2];
                        materials [0] = text.renderer.material; // Keep your font
                        materials [1] = info.m_inlineImage; // Use the sprite image now.
                        text.renderer.materials = materials;
                    }
                }
            }
        }

        // Buttons from buttonCount onward are hidden; with the single button in use the count
        // drops to 0, so every list button hides. For example, three entries and four list buttons
        // hide only m_buttons[3].
        int buttonCount = m_buttonClicked == null ? 0 : m_buttonClicked.Count;
        if (buttonCount == 1 && m_singleButton) {
            buttonCount = 0;
        }

        if (buttonCount < m_buttons.Count) {
            for (int i = buttonCount; i < m_buttons.Count; i++) {
                m_buttons [i].SetActive (false);
            }
        }
    }

    public void ButtonSelected(GameObject selectedButton) {
        // With one entry, whichever button was pressed runs entry 0.
        if (m_buttonClicked.Count == 1) {
            if (m_buttonSelectedSound) {
                GameManager.PlaySound (m_buttonSelectedSound.name);
            }
            if (m_buttonClicked [0].m_buttonSelected != null) {
                m_buttonClicked[0].m_buttonSelected(m_buttonClicked[0].m_obj);
            }
            Dismiss ();
            return; 
        }

        for (int i = 0; i < m_buttons.Count; i++) {
            if (m_buttons [i] == selectedButton) {
                if (m_buttonSelectedSound) {
                    GameManager.PlaySound (m_buttonSelectedSound.name);
                }
                if (m_buttonClicked [i].m_buttonSelected != null) {
                    m_buttonClicked [i].m_buttonSelected (m_buttonClicked [i].m_obj);
                }

                Dismiss ();
            }
        }
    }

    public void Dismiss() {
        GameManager.Instance.RemoveBackContext("Nothing");
        PopupCreator.PopupDestroyed ();
        Destroy (gameObject);
    }
}
