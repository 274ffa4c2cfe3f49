using UnityEngine;
using Cinema;

/// <summary>
/// Inspector fields only; no behaviour.
/// </summary>
public class StoreNavigator : MonoBehaviour {
    public GameObject m_menuBack;
    public Material m_regularMaterial;
    public Material m_highlightMaterial;
	public bool m_checkBlocked = true;
}
