using UnityEngine;

/*
    The LevelManager class is used on levels that are loaded within a scene.
    This class will activate or deactive gameobjects that need to be disabled
    or enabled. This reason behind this is that we merge all of our content
    that is used by the game in one scene.
*/
public class LevelManager : MonoBehaviour
{
    public GameObject[] m_levels;
    string m_currentLevel = "Title";

    static LevelManager m_instance = null;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (!m_instance)
        {
            m_instance = this;
        }

        else
        {
            if (m_instance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        GameManager.m_onStart0 += OnStart0;
    }
    
    void OnStart0()
    {
        for(int a=0;a<m_levels.Length;a++)
        {
            // Only the child object whose name equals the loaded scene name stays active.
            if(Application.loadedLevelName == m_levels[a].name)
            {
                m_levels[a].SetActive(true);
            }

            else
            {
                m_levels[a].SetActive(false);
            }
        }
    }


    // When loaded from another scene
    void OnLevelWasLoaded(int level)
    {
        // Only the child object whose name equals the newly loaded scene name stays active.
        m_currentLevel = Application.loadedLevelName;
        for(int a=0;a<m_levels.Length;++a)
        {
            if(m_levels[a].name == m_currentLevel)
            {
                m_levels[a].SetActive(true);
            }

            else
            {
                m_levels[a].SetActive(false);
            }   
        }
    }

    void OnDestroy()
    {
        GameManager.m_onStart0 -= OnStart0;
    }

    public static string GetLoadedLevelIndex()
    {
        // If level is clarified with 0 (Level 01 ~ 09)
        if (Application.loadedLevel < 10)  return "0" + Application.loadedLevel.ToString();
        else return Application.loadedLevel.ToString();
    }

    public static LevelManager Instance
    {
        get { return m_instance; }
    }
}
