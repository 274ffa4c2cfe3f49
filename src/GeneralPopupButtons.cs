/*
 * Shows a popup with header and footer text around a row of icon-and-name items, and keeps camera
 * movement off while the popup is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralPopupButtons : Popup {

    public TextMesh m_titleMessage;
    public TextMesh m_headerMessage, m_footerMessage;
    public GameObject[] m_items;

    string defaultHint = "HeistPlanner";
    
    public void SetMessage(string msgTitle, string message, List<ButtonInfo> buttons, List<Texture2D> icons, List<string> names) {
        // The message must contain a ';', so "a;b" gives header "a" and footer "b".
        string[] msgSplit = message.Split (";" [0]);
        m_headerMessage.text = msgSplit [0];
        m_footerMessage.text = msgSplit [1];

        m_titleMessage.text = msgTitle;

        m_items[0].SetActive(true);
        m_items [0].transform.FindChild ("Icon").renderer.material.mainTexture = icons [0];
        m_items [0].transform.FindChild ("Name").GetComponent<TextMesh> ().text = names [0];

        // If the first name equals defaultHint, only item 0 shows; otherwise m_items and icons
        // need at least names.Count entries.
        if (names [0] != defaultHint) {
            for(int i = 1, max = names.Count; i < max; ++i){
                m_items[i].SetActive(true);
                m_items [i].transform.FindChild ("Icon").renderer.material.mainTexture = icons [i];
                m_items [i].transform.FindChild ("Name").GetComponent<TextMesh> ().text = names [i];
            }
        }

        SetMessage (buttons);
    }

    void Update () {
        if (CameraSystem.CameraMovementEnabled) {
            CameraSystem.DisableCameraMovement (gameObject);
        }
    }
    void OnDisable () {
        CameraSystem.EnableCameraMovement (gameObject);
    }
    void OnDestroy () {
        CameraSystem.EnableCameraMovement (gameObject);
    }
}
