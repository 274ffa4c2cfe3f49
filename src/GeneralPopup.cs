/*
 * Fills a popup's title and body text, lets each text's FontBoundingBox (where one is present)
 * update once the new strings are set, then hands the buttons to the shared Popup setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralPopup : Popup {
    public TextMesh m_message;
    public TextMesh m_titleMessage;

    public void SetMessage(string msgTitle,string message, List<ButtonInfo> buttons) {
        m_message.text = message;
        m_titleMessage.text = msgTitle;

        FontBoundingBox fbb = m_message.gameObject.GetComponent<FontBoundingBox>();
        if (fbb != null) {
            fbb.UpdateFont ();
        }

        fbb = m_titleMessage.gameObject.GetComponent<FontBoundingBox> ();
        if (fbb != null) {
            fbb.UpdateFont ();
        }
        SetMessage (buttons);
    }
}
