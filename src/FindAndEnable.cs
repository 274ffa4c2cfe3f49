/*
 * Shows or hides an object given by reference or by name, either with SetActive or through its
 * renderer, as m_enable says. Objects are cached by name in a dictionary shared by every instance
 * and cleared when a level loads, so later lookups of the same name reuse the first object found.
 * Start runs it at once when m_startInstantly is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class FindAndEnable : Action
{
    public bool m_startInstantly = false;

    public bool m_disableRendererInstead = false;
    public bool m_destroyAfterUse = false;
    public GameObject m_gameObject;
    public bool m_enable = true;

    public string m_gameObjectName = "GameObjectName";
    private static Dictionary<string, GameObject> m_gameObjects = new Dictionary<string, GameObject>();

    void Start()
    {
        if (m_startInstantly)
        {
            EnableDisable();
        }
    }

    protected override void BeginAction()
    {
        EnableDisable();
    }

    public void EnableDisable()
    {
        if (m_gameObject != null)
        {
            // An assigned object's name overrides m_gameObjectName, so that name is also the cache
            // key.
            m_gameObjectName = m_gameObject.name;
        }

        if (!m_gameObjects.ContainsKey(m_gameObjectName))
        {
            // If the object is neither cached nor found, nothing changes, but destroy-after-use
            // still applies.
            if (m_gameObject == null)
            {
                m_gameObject = GameObject.Find(m_gameObjectName);
            }
            if (m_gameObject != null)
            {
                m_gameObjects.Add(m_gameObject.name, m_gameObject);
                if (m_disableRendererInstead) {
                    m_gameObject.renderer.enabled = m_enable;
                }
                else {
                    m_gameObject.SetActive(m_enable);
                }
            }
        }
        else
        {
            if (m_disableRendererInstead) {
                m_gameObjects[m_gameObjectName].renderer.enabled = m_enable;
            }
            else {
                m_gameObjects[m_gameObjectName].SetActive(m_enable);
            }
        }

        if (m_destroyAfterUse)
        {
            Destroy(this);
        }
    }

    public void Enable()
    {
        // Enable and Disable act only when m_enable already matches them; they never flip it.
        if (!m_enable)
            return;

        EnableDisable();
    }

    public void Disable()
    {
        if (m_enable)
            return;

        EnableDisable();
    }

    /// <summary>
    /// Clearing keeps cached entries from pointing at objects of the previous scene.
    /// </summary>
    protected void OnLevelWasLoaded()
    {
        m_gameObjects.Clear();
    }
}
