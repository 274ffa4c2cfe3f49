/*
 * Sets title, body text and icon texture like the icon popup, but runs the shared setup with no
 * buttons.
 */
using UnityEngine;

public class InfoPopup : Popup {
    public TextMesh m_message;
    public TextMesh m_titleMessage;

    public GameObject m_icon;
    
    public void SetMessage(string msgTitle,string message, Texture2D texture) {
        m_message.text = message;
        m_titleMessage.text = msgTitle;
        m_icon.renderer.material.mainTexture = texture;
        SetMessage (null);
    }
}
