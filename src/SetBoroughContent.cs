/*
 * Fills and shows a borough detail panel. BeginAction reads the active borough from BoroughSelect
 * and writes its name and job count. When BoroughSelect is not jumping, SetupPanel switches
 * between the locked and unlocked layouts and the panel is shown. Start hides the panel, so it
 * appears only through BeginAction or DoAction.
 */
using UnityEngine;

public class SetBoroughContent : Action
{
	// References to the lockbox graphics
	public GameObject m_caseLocked;

	public GameObject m_caseUnlocked;

	public GameObject m_goButton;

	public GameObject m_unlockButton;

	public TextMesh m_unlockText;

	// Text objects to hold the borough data
	public TextMesh m_boroughName;

	public TextMesh m_jobs;

	public TextMesh m_stashLabel;

	public TextMesh m_diamondStash;

	public TextMesh m_diamondCount;

	// Reference to the BoroughSelect script for retrieving borough data
	public GameObject m_boroughSelect;

	public TextMesh m_loreText;

	public Material hackerMat;

	public Material demoMat;

	public Material wheelMat;

	/// <summary>
	/// Hidden at startup; only a BeginAction call made while BoroughSelect is not jumping makes it
	/// visible.
	/// </summary>
	private void Start()
	{
		base.gameObject.SetActive(value: false);
	}

	protected override void BeginAction()
	{
		BoroughSelect boroughSelect = m_boroughSelect.GetComponent<BoroughSelect>();
		// The borough name is also the prefix of its translation keys, as in name + "_NAME" and
		// name + "_LORE".
		string activeBoroughName = BoroughSelect.GetActiveBoroughName();
		int totalJobsUnlocked = boroughSelect.GetTotalJobsUnlocked(activeBoroughName);
		int totalJobsInBorough = boroughSelect.GetTotalJobsInBorough(activeBoroughName);
		m_boroughName.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(activeBoroughName + "_NAME"));
		m_jobs.GetComponent<TypewriteText>().SetText(totalJobsUnlocked + " / " + totalJobsInBorough + " " + StringTranslator.GetString("JOBS_UNLOCKED"));
		// While jumping, the name and job text are still updated, but the panel is neither rebuilt
		// nor activated.
		if (!boroughSelect.GetIsJumping())
		{
			SetupPanel(boroughSelect, activeBoroughName, totalJobsUnlocked, totalJobsInBorough);
			base.gameObject.SetActive(value: true);
		}
	}

	private void SetupPanel(BoroughSelect boroughSelect, string boroughName, int jobsUnlocked, int jobsTotal)
	{
		// Check if we need to display the locked or unlocked case
		// 0 jobs unlocked => borough locked, show locked model and diamond requirement
		// 1+ jobs unlocked => borough unlocked, show unlocked model and diamond earned
		bool locked = jobsUnlocked <= 0;
		m_jobs.gameObject.SetActive(!locked);
		m_caseLocked.SetActive(locked);
		m_caseUnlocked.SetActive(!locked);

		// Check per-borough completion
		int diamondsEarned = 0;
		// Fills diamondsEarned through the out parameter, which is what the unlocked layout
		// displays.
		int percentCompletion = boroughSelect.BoroughPercentCompletion(boroughName, out diamondsEarned);

		// The LevelSelectionPanel is told of the selection only when the PanelManager finds it.
		GameObject panel = PanelManager.Get().GetPanel("LevelSelectionPanel");
		if ((bool)panel)
		{
			panel.GetComponent<LevelSelectionPanel>().Selected();
		}
		// The diamond count shows only while locked, as the unlock requirement with an "X" prefix;
		// a requirement of 5 reads "X5".
		m_diamondCount.gameObject.SetActive(locked);
		if (locked)
		{
			m_stashLabel.GetComponent<TypewriteText>().SetText(StringTranslator.GetString("UNLOCK_GOAL"));
			m_diamondStash.gameObject.SetActive(value: false);
			int diamondsToUnlockBorough = boroughSelect.GetDiamondsToUnlockBorough(boroughName);
			m_diamondCount.GetComponent<TypewriteText>().SetText("X" + diamondsToUnlockBorough);
			if (m_unlockText != null)
			{
				m_unlockText.text = StringTranslator.GetString("TO_UNLOCK");
				FontBoundingBox unlockFont = m_unlockText.gameObject.GetComponent<FontBoundingBox>();
				if (unlockFont != null)
				{
					unlockFont.UpdateFont();
				}
			}
		}
		else
		{
			// The panel is made active while the unlocked text is written, and its earlier active
			// state is put back afterwards.
			bool wasActive = base.gameObject.activeSelf;
			base.gameObject.SetActive(value: true);
			m_stashLabel.GetComponent<TypewriteText>().SetText(StringTranslator.GetString("DIAMONDS_EARNED"));
			m_diamondStash.gameObject.SetActive(value: true);
			// Each job counts for at most three diamonds, so 7 earned over 4 jobs reads "7 / 12".
			m_diamondStash.GetComponent<TypewriteText>().SetText(diamondsEarned + " / " + (jobsTotal * 3));
			m_loreText.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(boroughName + "_LORE"));
			TextMesh loreMesh = m_loreText.GetComponent<TextMesh>();
			if (loreMesh != null)
			{
				// The lore is set on the TextMesh directly as well, and the font box is refreshed
				// to fit it.
				loreMesh.text = StringTranslator.GetString(boroughName + "_LORE");
				FontBoundingBox loreFont = m_loreText.GetComponent<FontBoundingBox>();
				if (loreFont != null)
				{
					loreFont.UpdateFont();
				}
			}
			base.gameObject.SetActive(wasActive);
		}

		// Show the go button if any jobs are unlocked
		// If the boroughs are locked, show the unlock button
		if ((bool)m_goButton)
		{
			m_goButton.SetActive(!locked);
		}
		if ((bool)m_unlockButton)
		{
			m_unlockButton.SetActive(locked);
		}
	}

	/// <summary>
	/// Public entry point that runs the same path as BeginAction.
	/// </summary>
	public void DoAction()
	{
		BeginAction();
	}
}
