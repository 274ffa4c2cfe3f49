/*
 * Plays a numbered series of translated messages with a typewriter effect. It advances 4 seconds
 * after typing ends, or on a Circle press or left click. A press during typing finishes the text
 * instead of advancing. When the next key has no translation, the series ends and "1_Start" is
 * loaded.
 */
using UnityEngine;

public class OpeningCinematic : MonoBehaviour
{
    public TypewriteText m_typewriteText;
    private int m_messageIndex = 0;

    private bool m_isDone = false;
    private float m_curWaitTime = 0.0f;
    private float m_waitTime = 4.0f;

    // Use this for initialization
    void Start ()
    {
        m_typewriteText.SetDuration(2.0f);
        ShowNextMessage();
	}

    // Update is called once per frame
    void Update ()
    {
        if (m_isDone == false)
        {
            if (m_typewriteText.IsDone() == true)
            {
                m_curWaitTime += Time.deltaTime;
                // The wait counts only after typing ends, and ShowNextMessage resets it to zero.
                if (m_curWaitTime > m_waitTime)
                {
                    ShowNextMessage();
                }
            }

            // Handle goin to next message and skipping
            if (m_isDone == false)
            {
                if (VirtualController.Get().GetButtonPressed(VirtualController.Button.Circle) == true)
                {
                    HandleClick();
                }
                else if (Input.GetMouseButtonDown(0) == true)
                {
                    HandleClick();
                }
            }
        }
    }

    private void HandleClick()
    {
        if (m_typewriteText.IsDone() == false)
        {
            m_typewriteText.Finish();
        }
        else
        {
            ShowNextMessage();
        }
    }

    private void ShowNextMessage()
    {
        string messageString = StringTranslator.GetString("OPENING_CIN_" + m_messageIndex);
        // A result equal to the key itself ends the series. Typing runs at 20 characters a second,
        // so a 40-character message takes 2 seconds.
        if (messageString != "OPENING_CIN_" + m_messageIndex)
        {
            m_typewriteText.SetDuration(messageString.Length / 20.0f);
            m_typewriteText.SetText(messageString);
        }
        else
        {
            m_isDone = true;
        }
        m_curWaitTime = 0.0f;
        m_messageIndex++;

        if (m_isDone == true)
        {
            LoadingScreen.Get().LoadLevel("1_Start");
        }

    }
}
