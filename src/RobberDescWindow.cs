/*
 * Shows a robber's name and bio. Each frame, if that robber is arrested, it shows a countdown to
 * release, a jail header and the bail cost; otherwise it clears them. SetRobberIndex selects the
 * robber, and until it is called Update does nothing.
 */
using UnityEngine;

public class RobberDescWindow : MonoBehaviour 
{
	public TextMesh m_name;
	public TextMesh m_bio;
	public TextMesh m_time;
	public TextMesh m_jailText;
	public TextMesh m_bailCostText;
	public GameObject m_bg;
	public GameObject m_jailHeader;

	/// <summary>
	/// -1 means no robber is selected yet, so Update skips all work.
	/// </summary>
	private int m_robberIndex = -1;

	public void SetInformation(string name, string bio)
	{
		m_name.text = StringTranslator.GetString(name);
		// The bio gets a fixed, untranslated heading line above the translated text.
		m_bio.text = "BIO" + "\n" + StringTranslator.GetString(bio);
	}

	/// <summary>
	/// a convenience function to set the description name and bio
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetRobberIndex(int index)
	{
		m_robberIndex = index;

		string name = InventoryManager.Get().Robbers[m_robberIndex].GetNameText();
		string bio = InventoryManager.Get().Robbers[m_robberIndex].GetBioText();

		SetInformation(name, bio);
	}

	/// <summary>
	/// update loop used to update if the robber is arrested and show the time until bailout
	/// </summary>
	public void Update()
	{
		if (m_robberIndex != -1)
		{
			if (InventoryManager.Get().Robbers[m_robberIndex].IsArrested)
			{
				RobberInfo robber = InventoryManager.Get().Robbers[m_robberIndex];
				// Negative remaining time is clamped to 0 and truncated to whole seconds.
				float arrestTimeLeft = (int)Mathf.Max(0, robber.RobberBailInformation.RemainingArrestTime);
				int mins = (int)arrestTimeLeft / 60;
				int secs = (int)arrestTimeLeft % 60;

				// less than 60 mins
				if (mins < 60)
				{
					// Under an hour the time is shown as zero-padded mm:ss; for example, 125 s
					// gives "02:05".
					m_time.text = string.Format("{0}:{1}",
					                            (mins < 10 ? "0" : string.Empty) + mins.ToString(),
					                            (secs < 10 ? "0" : string.Empty) + secs.ToString());
				}
				else
				{
					// From one hour up, minutes are taken within the hour; for example, 3725 s
					// gives hours 1, mins 2, secs 5, shown as "01:02:05".
					int hours = (int)arrestTimeLeft / 60 / 60;
					mins = (int)arrestTimeLeft / 60 % 60;
					m_time.text = string.Format("{0}:{1}:{2}",
					                            (hours < 10 ? "0" : string.Empty) + hours.ToString(),
					                            (mins < 10 ? "0" : string.Empty) + mins.ToString(),
					                            (secs < 10 ? "0" : string.Empty) + secs.ToString());
				}

				m_jailHeader.SetActive(true);
				m_bg.SetActive(false);
				m_jailText.text = "CURRENTLY HELD AT NY CENTRAL BOOKING";
				// While jailed the bio moves to y 0 and the background hides; otherwise the bio
				// returns to y 1.5.
				m_bio.transform.localPosition = new Vector3(m_bio.transform.localPosition.x, 0.0f, m_bio.transform.localPosition.z);

				// The bail cost text is optional and left alone when it is not assigned.
				if (m_bailCostText != null)
				{
					m_bailCostText.text = "Cost: " + robber.RobberBailInformation.BailAmount;
				}
			}
			else 
			{
				if (m_bailCostText != null)
				{
					m_bailCostText.text = string.Empty;
				}
				m_jailText.text = string.Empty;
				m_time.text = string.Empty;
				m_jailHeader.SetActive(false);
				m_bg.SetActive(true);
				m_bio.transform.localPosition = new Vector3(m_bio.transform.localPosition.x, 1.5f, m_bio.transform.localPosition.z);
			}
		}
	}
}
