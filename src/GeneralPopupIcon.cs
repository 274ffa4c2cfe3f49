/*
 * Sets a popup's title, body text and icon texture on the icon's material, then passes the buttons
 * to the shared Popup setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralPopupIcon : Popup {
    public TextMesh m_message;
    public TextMesh m_titleMessage;

    public GameObject m_icon;

    public void SetMessage(string msgTitle,string message, List<ButtonInfo> buttons, Texture2D texture) {
        m_message.text = message;
        m_titleMessage.text = msgTitle;
        m_icon.renderer.material.mainTexture = texture;
        SetMessage (buttons);
    }
}
