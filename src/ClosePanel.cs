/*
 * Animates out the assigned panel through the panel manager, by its name.
 */
using UnityEngine;

public class ClosePanel : Action
{
    public Panel m_panel;

    protected override void BeginAction()
    {
        if (m_panel)
            PanelManager.Get().AnimateOutPanel(m_panel.name);

        base.BeginAction();
    }
}
