/*
 * A text button with a background whose material shows a GOOD, NEUTRAL or BAD state. Its collider
 * accepts clicks only while the button is both visible and enabled.
 */
using UnityEngine;

public class GenericButton : MonoBehaviour 
{
	public enum State
	{
		GOOD,
		NEUTRAL,
		BAD,
	}

	public GameObject m_backGround;
	public TextMesh m_text;
	public Material m_goodMat;
	public Material m_neutralMat;
	public Material m_badMat;

	State m_state;

	bool m_enabled = true;

	public void SetText(string textID, bool translate = true)
	{
		string textToSet = translate ? StringTranslator.GetString(textID) : textID;
		m_text.text = textToSet;
	}

	public void AppendText(string textID, bool translate = true)
	{
		string textToAppend = translate ? StringTranslator.GetString(textID) : textID;
		m_text.text += textToAppend;
	}

	public void SetState(State to)
	{
		// Defaults to the good material, so GOOD needs no assignment in the switch.
		Material mat = m_goodMat;

		switch (to)
		{
			case State.GOOD:
				break;
			case State.BAD:
				mat = m_badMat;
				break;
			case State.NEUTRAL:
				mat = m_neutralMat;
				break;
		}
			
		m_backGround.renderer.material = mat;
	}

	public void SetVisibility(bool to)
	{
		m_text.gameObject.SetActive(to);
		m_backGround.gameObject.SetActive(to);
		// Hiding turns off the collider but keeps m_enabled, so showing the button again restores
		// its enabled state.
		collider.enabled = to && m_enabled;
	}

	public void SetEnabled(bool to)
	{
		m_enabled = to;
		// Uses the text object's activity as the visibility test, so enabling a hidden button
		// keeps its collider off.
		collider.enabled = m_text.gameObject.activeInHierarchy && m_enabled;
	}
}
