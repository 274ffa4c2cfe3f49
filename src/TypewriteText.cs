using UnityEngine;

public class TypewriteText : MonoBehaviour
{
	private TextMesh textMesh;

	private string textString;

	private float duration = 0.5f;

	private float timer = 0;

	private bool run = false;

	private int oldTallyID = 0;

	public bool loop = false;

	private string sound = "sx_complete_text";

	private bool stopped = false;

	public bool playSound = true;
	
	#region My Methods

	void Awake ()
	{
		textMesh = GetComponent<TextMesh> ();
		
		if (textMesh != null) {
			textString = textMesh.text;
			
			timer = 0;
			textMesh.text = string.Empty;
			run = true;
		}
	}
	
	// this is used if we want to reset the text at any point
	public void SetText (string newText)
	{
		if (textMesh != null) {
			textString = newText;
			
			run = true;
			stopped = false;
			timer = 0;
			
			textMesh.text = string.Empty;
			
			oldTallyID = 0;
		}
	}
	
	public void SetDuration (float newDuration)
	{
		duration = newDuration;
	}

	// Update is called once per frame
	void Update ()
	{
        if (!(bool)textMesh || !run) 
        {
			return;
		}

		// The sound is restarted whenever it is not playing, so it loops for as long as the reveal
		// runs.
		if (!GameManager.Instance.m_audioMng.IsPlaying(sound) && playSound) {
			GameManager.PlaySound(sound);
		}

		// A zero timer marks the first frame of each pass, so the font is refit after Awake,
		// SetText and every loop restart.
		if (timer == 0) {
			UpdateFontSize ();
		}

		timer += Time.deltaTime;
		
		// With duration 0.5 and 10 characters, 0.25 seconds in reveals 5 characters; a zero
		// duration makes this division and cast yield no usable count, and an empty string goes
		// straight to one step past its length.
		int currentTallyID = textString.Length == 0 ? 1 : (int)((timer / duration) * textString.Length);

        if (currentTallyID > oldTallyID)
		{
			// One step past the full length ends the run, so the last character stays shown for a
			// frame before the sound stops or the loop restarts.
			if (currentTallyID <= textString.Length) {
				textMesh.text = textString.Substring (0, currentTallyID);
				
				oldTallyID = currentTallyID;
			} else {
				textMesh.text = textString;

				GameManager.StopSound(sound);
				
				stopped = true;
				
				run = false;
                if (loop)
                {
                    run = true;
                    stopped = false;

                    timer = 0;

                    textMesh.text = string.Empty;

                    oldTallyID = 0;
                }
			}
		}
	}

	/// <summary>
	/// Shows the whole text at once and marks it done; oldTallyID at full length keeps a later
	/// Update from cutting the text short.
	/// </summary>
	public void Finish ()
	{
		textMesh.text = textString;
		oldTallyID = textString.Length;
		
		run = false;

		GameManager.StopSound(sound);
		
		stopped = true;
	}

	public bool IsDone ()
	{
		return stopped;
	}

	// Update the font every time you reset text
	private void UpdateFontSize ()
	{
		// The full string is put in briefly so the bounding box sizes the font for the finished
		// text, then cleared so the reveal starts from nothing.
		FontBoundingBox fbox = gameObject.GetComponent<FontBoundingBox> ();

		if (fbox != null) {
			TextMesh tM = gameObject.GetComponent<TextMesh> ();

			if (tM != null) {
				tM.text = textString;

				fbox.UpdateFont ();

				tM.text = string.Empty;
			}
		}
	}
	
	#endregion
}
