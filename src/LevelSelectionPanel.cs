/*
 * A Panel that shows either borough or level content when selected and hides its lines while it is
 * away.
 */
using UnityEngine;

public class LevelSelectionPanel : Panel
{
    public LineController m_lineController;
	public GameObject m_boroughContent;
	public GameObject m_levelContent;
	
	public override void Selected()
    {
		// With no current name the borough content is shown; otherwise the level content. Exactly
		// one of the two is active.
		if (LevelSelection.GetCurrentName() == null)
		{
			m_boroughContent.SetActive(true);
			m_levelContent.SetActive(false);
		}
		else
		{
			m_boroughContent.SetActive(false);
			m_levelContent.SetActive(true);
		}

        base.Selected();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void DeSelected()
    {
        // Lines stay hidden from deselection until the next animate-in has fully finished.
        m_lineController.hideLines = true;
        base.DeSelected();
    }

    public override void DoneAnimatingIn()
    {
        m_lineController.hideLines = false;
        base.DoneAnimatingIn();
    }
}
