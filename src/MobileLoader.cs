/*
 * Holds the LoadLevel object's InputActions off until save data is loaded. Start disables them,
 * the first Update calls SaveManager.Load and sets the static hasLoaded, and the next Update
 * re-enables them and destroys this object. Because hasLoaded is static, later copies skip
 * loading.
 */
using UnityEngine;

public class MobileLoader : MonoBehaviour {
    public static bool hasLoaded = false;
    private InputAction[] ias;

    void Start()
    {
        ias = GameObject.Find("LoadLevel").GetComponents<InputAction>();

        foreach (InputAction ia in ias)
        {
            ia.enabled = false;
        }
    }

    void Update()
    {
        if (hasLoaded == false)
        {
            SaveManager.Load();
            hasLoaded = true;
        }
        else
        {
            if (ias != null)
            {
                foreach (InputAction ia in ias)
                {
                    ia.enabled = true;
                }
            }
            Destroy(gameObject);
        }
    }
}
