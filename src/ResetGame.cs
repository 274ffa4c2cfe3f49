/*
 * Runs a confirm-reset popup. Start draws a random three-step code of left, middle and right
 * choices, shows it in the message text, and registers a back context. Each press goes through
 * PressedResetButton to ItemSelected, which advances on a correct step and restarts the code on a
 * wrong one. After the third correct step, and only when a callback is set, LateUpdate calls the
 * callback once, just over a second later. Each pressed button fades out and back in, and presses
 * are ignored during the fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResetGame : MonoBehaviour
{
    public delegate void ResetCallback();

    private const int MAX_COMMANDS = 3;
    private const int MAX_PADDING = 28;
    /// <summary>
    /// Holds the code, where each step is 0, 1 or 2 and repeats are allowed, for example {2, 2, 0}.
    /// </summary>
    private List<int> m_order = new List<int>();

    public TextMesh m_title;
    public TextMesh m_message;

    private Color m_buttonOriginalColor = Color.white;
    private int curCommandIndex = 0;
    private ResetGameItem m_currentSelectedButton = null;
    private bool m_markedForReset = false;
    private float m_resetTimer = 0.0f;
    private float m_timeButtonPressed = 0.0f;

    public ResetCallback m_resetCallback;

    private const float RESET_BUTTON_FADE_DURATION = 0.27f;
    private const float DELAY_BEFORE_RESETTING = 1.04f;

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < MAX_COMMANDS; i++)
        {
            // The integer Random.Range excludes its upper bound, so steps fall in 0 to 2.
            int order = UnityEngine.Random.Range(0, MAX_COMMANDS);
            m_order.Add(order);
        }

        // Text are already set in PopupBase, but we have to reset the text 
        // since the numbers are random here    
        m_title.text = StringTranslator.GetString("RESET_GAME_TITLE");

        m_message.text = StringTranslator.GetString("RESET_GAME_MESSAGE") + DisplayResetCode();

        FontBoundingBox boundingBox = m_title.gameObject.GetComponent<FontBoundingBox>();
        if (boundingBox != null)
        {
            boundingBox.UpdateFont();
        }

        boundingBox = m_message.gameObject.GetComponent<FontBoundingBox>();
        if (boundingBox != null)
        {
            boundingBox.UpdateFont();
        }

        if (GameManager.Instance != null)
        {
            GameManager.Instance.SetCurBackContext("Reset Progress Popup");
        }
    }

    /// <summary>
    /// Also runs before destruction, so cancelling removes the back context.
    /// </summary>
    void OnDisable()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.RemoveBackContext("Reset Progress Popup");
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        AnimateResetButton();

        if (m_markedForReset == true)
        {
            // realtimeSinceStartup ignores timeScale. The callback fires on the first LateUpdate
            // more than 1.04 s after the final correct press.
            if ((Time.realtimeSinceStartup - m_resetTimer) > DELAY_BEFORE_RESETTING)
            {
                // m_markedForReset is set only when the callback was non-null at that time.
                m_resetCallback();
                m_markedForReset = false;
            }
        }
    }

    /// <summary>
    /// Maps a step to its button label; any other index gives an empty string.
    /// </summary>
    string GetNameFromIndex(int index)
    {
        switch (index)
        {
            case 0:
                return StringTranslator.GetString("SELECT_LEFT_TEXT");
            case 1:
                return StringTranslator.GetString("SELECT_MIDDLE_TEXT");
            case 2:
                return StringTranslator.GetString("SELECT_RIGHT_TEXT");
            default:
                return string.Empty;
        }
    }

    private void ItemSelected(int num)
    {
        // -1 means cancel and destroys the popup.
        if (num == -1)
        {
            // cancel
            Destroy(gameObject);
            return;
        }

        // Once the reset is armed, further presses are ignored.
        if (m_markedForReset == false)
        {
            // With code {1, 0, 2}, pressing 1 then 0 reaches step 2. A wrong press then restarts
            // at 0, and that press does not count as a new first step.
            if (m_order[curCommandIndex] == num)
            {
                // Only a correct press updates the timestamp. After a wrong press, the fade uses
                // an older time, so unless a correct press came less than 0.54 s earlier, that
                // button is restored at once.
                m_timeButtonPressed = Time.realtimeSinceStartup;

                // correct selection made, move to next element in combo order
                curCommandIndex++;
                if (curCommandIndex >= MAX_COMMANDS)
                {
                    if (m_resetCallback != null)
                    {
                        m_markedForReset = true;
                        m_resetTimer = Time.realtimeSinceStartup;
                    }

                    // Without a callback, the code simply restarts and can be entered again with
                    // no effect.
                    curCommandIndex = 0;
                }
            }
            else
            {
                // invalid selection made, restart combo order start at 0
                curCommandIndex = 0;
            }
        }
    }

    private void AnimateResetButton()
    {
        if (m_currentSelectedButton != null)
        {
            float timeSinceButtonWasPressed = Time.realtimeSinceStartup - m_timeButtonPressed;
            if (timeSinceButtonWasPressed < RESET_BUTTON_FADE_DURATION * 2)
            {
                // The alpha runs from 1 down to 0 at 0.27 s and back to 1 at 0.54 s. For example,
                // 0.135 s and 0.405 s both give 0.5.
                float alpha = Mathf.Abs((RESET_BUTTON_FADE_DURATION - timeSinceButtonWasPressed) / RESET_BUTTON_FADE_DURATION);
                if (alpha > 1.0f)
                {
                    alpha = 1.0f;
                }

                Color currentColor = m_buttonOriginalColor;
                // The fade scales the original alpha, which is 1 for white.
                currentColor.a *= alpha;

                m_currentSelectedButton.gameObject.renderer.material.color = currentColor;
            }
            else
            {
                m_currentSelectedButton.gameObject.renderer.material.color = m_buttonOriginalColor;
                m_currentSelectedButton = null;

                // The success text appears when the final press's fade ends at 0.54 s, before the
                // callback at 1.04 s.
                if (m_markedForReset == true)
                {
                    m_message.text = StringTranslator.GetString("RESET_GAME_SUCCEEDED_MESSAGE");
                    FontBoundingBox boundingBox = m_message.gameObject.GetComponent<FontBoundingBox>();

                    if (boundingBox != null)
                    {
                        boundingBox.UpdateFont();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pads the code line with spaces: 28 minus the total characters of the three labels, never
    /// below zero. Labels of 4, 6 and 5 characters give 13 spaces. The trailing space after each
    /// label is not counted.
    /// </summary>
    private string DisplayResetCode()
    {
        string padding = string.Empty;
        string comboText = string.Empty;
        int comboStrLength = 0;

        for (int i = 0; i < MAX_COMMANDS; i++)
        {
            string comboStr = GetNameFromIndex(m_order[i]);
            comboText += comboStr + " ";
            comboStrLength += comboStr.Length;
        }

        // use to pad the text
        for (int i = Mathf.Max(MAX_PADDING - comboStrLength, 0); i > 0; i--)
        {
            padding += " ";
        }

        return "\n\n" + padding + comboText;
    }

    public void PressedResetButton(int buttonIndex, ResetGameItem targetButton)
    {
        // Accepts a press only while no button is selected, and AnimateResetButton clears the
        // selection when a fade ends.
        if (m_currentSelectedButton == null)
        {
            m_currentSelectedButton = targetButton;
            ItemSelected(buttonIndex);
        }
    }

    /// <summary>
    /// True during the 0.54 s fade of a pressed button.
    /// </summary>
    public bool IsAnimating()
    {
        float timeSinceButtonWasPressed = Time.realtimeSinceStartup - m_timeButtonPressed;
        return m_currentSelectedButton != null && timeSinceButtonWasPressed < RESET_BUTTON_FADE_DURATION * 2.0f;
    }
}
