using UnityEngine;

/// <summary>
/// Translates the TextMesh on this object. The text the object starts with is its string key
/// (unless m_stringID is set); the key is kept so the text can be translated again when the
/// language changes.
/// </summary>
public class TranslateText : MonoBehaviour
{
	public string m_stringID = string.Empty;

	/// <summary>
	/// Translates again each time the object is enabled, for text that is hidden when the
	/// language changes or when it is first shown.
	/// </summary>
	public bool RetranslateOnEnable = false;

	private TextMesh m_textMesh = null;

	void Awake()
	{
		FindKey();
	}

	void Start()
	{
		Translate();
	}

	void OnEnable()
	{
		if (RetranslateOnEnable)
		{
			Translate();
		}
	}

	public void Translate()
	{
		FindKey();
		if (m_textMesh == null)
		{
			return;
		}

		m_textMesh.text = StringTranslator.GetString(m_stringID);

		// The box is fitted again, since the new text can be longer than the old.
		FontBoundingBox fbb = GetComponent<FontBoundingBox>();
		if (fbb != null)
		{
			fbb.UpdateFont();
		}
	}

	/// <summary>
	/// Called for every live TranslateText after a language change.
	/// </summary>
	public void Retranslate()
	{
		Translate();
	}

	/// <summary>
	/// The key is read once from the text as the scene set it, before anything translates it.
	/// </summary>
	void FindKey()
	{
		if (m_textMesh == null)
		{
			m_textMesh = GetComponent<TextMesh>();
		}
		if (string.IsNullOrEmpty(m_stringID) && m_textMesh != null)
		{
			m_stringID = m_textMesh.text;
		}
	}
}
