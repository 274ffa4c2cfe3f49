/*
 * Opens m_URLLink when it is not empty, then runs the base action either way.
 */
using UnityEngine;

public class UrlLink : Action
{
    public string m_URLLink = string.Empty;

    protected override void BeginAction()
    {
        if (m_URLLink != string.Empty)
            Application.OpenURL(m_URLLink);
        base.BeginAction();
    }
}
