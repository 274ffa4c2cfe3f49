/*
 * Action whose button parts and collider start hidden and which opens the store on its exchange
 * category when run.
 */
using UnityEngine;

public class SwitchToExchange : Action
{
	public TextMesh m_boroughText = null;
	public MeshRenderer m_buttonRenderer = null;
	public MeshRenderer m_glowRenderer = null;
	public MeshRenderer m_buttonText = null;

	private string m_boroughName = string.Empty;

    // Use this for initialization
    void Start() {
		// The glow renderer is optional, but the button renderer, the button text and a
		// MeshCollider must be present.
		m_buttonRenderer.enabled = false;
		m_buttonText.enabled = false;
		if(m_glowRenderer != null)
		{
			m_glowRenderer.enabled = false;
		}
		gameObject.GetComponent<MeshCollider>().enabled = false;
    }

    // Update is called once per frame
    void Update() {
    }

	protected override void	BeginAction()
	{
		Debug.Log("Store");
		// Opens the store, then switches it to the exchange category.
		Store.Get().ShowStore();
		Store.Get().SetCategory(Store.STORE_ITEM_TYPE.EXCHANGE, null, true);
	}
}
