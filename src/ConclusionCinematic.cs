using UnityEngine;

/// <summary>
/// The "Conclusion_Cinematic" scene shown once every mission is complete. Like OpeningCinematic it
/// types the localized "CONCLUSION_CIN_n" lines, then marks the conclusion as shown and loads the
/// scene set by SetNextLevel (the borough map unless told otherwise).
/// </summary>
public class ConclusionCinematic : MonoBehaviour
{
	private const string DEFAULT_NEXT_LEVEL = "2_Selection";

	/// <summary>
	/// Static, because it is set on the level's end screen before this scene is loaded.
	/// </summary>
	private static string m_nextLevel = DEFAULT_NEXT_LEVEL;

	public TypewriteText m_typewriteText;
	private int m_messageIndex = 0;

	private bool m_isDone = false;
	private float m_curWaitTime = 0.0f;
	private float m_waitTime = 4.0f;

	public static void SetNextLevel(string levelName)
	{
		m_nextLevel = levelName;
	}

	void Start()
	{
		m_typewriteText.SetDuration(2.0f);
		ShowNextMessage();
	}

	void Update()
	{
		if (m_isDone)
		{
			return;
		}

		if (m_typewriteText.IsDone())
		{
			// Moves on by itself 4 seconds after a line has finished typing.
			m_curWaitTime += Time.deltaTime;
			if (m_curWaitTime > m_waitTime)
			{
				ShowNextMessage();
			}
		}

		if (!m_isDone)
		{
			if (VirtualController.Get().GetButtonPressed(VirtualController.Button.Circle) || Input.GetMouseButtonDown(0))
			{
				HandleClick();
			}
		}
	}

	private void HandleClick()
	{
		// The first click finishes the line, a second one moves to the next.
		if (!m_typewriteText.IsDone())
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
		string key = "CONCLUSION_CIN_" + m_messageIndex;
		string messageString = StringTranslator.GetString(key);

		// A key that comes back unchanged has no line, which ends the sequence.
		if (messageString != key)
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

		if (m_isDone)
		{
			Finish();
		}
	}

	private void Finish()
	{
		GameManager.OnFinishedShowingConclusion();
		// Saved at once, so the conclusion is not shown again after a restart.
		SaveManager.Save();

		string nextLevel = m_nextLevel;
		m_nextLevel = DEFAULT_NEXT_LEVEL;
		LoadingScreen.Get().LoadLevel(nextLevel);
	}
}
