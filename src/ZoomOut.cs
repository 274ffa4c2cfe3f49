/*
 * An Action button that is hidden and made unclickable in Start. It becomes visible and clickable
 * while the "GamePlay" CNR_GameManager is executing and the level is not complete, and is hidden
 * again once the level completes. Starting the action asks CameraSystem to zoom out. Start expects
 * both a MeshRenderer and a BoxCollider on the same object.
 */
using UnityEngine;

public class ZoomOut : Action
{
	#region My Variables

	private CNR_GameManager cnrManager;
	private static ZoomOut m_instance;

	private MeshRenderer m_renderer;
	private BoxCollider m_collider;
    
    #endregion

	#region My Methods

    public static ZoomOut Instance
    {
        get
        {
            return m_instance;
        }
    }

	void Start()
	{
		m_instance = this;
		m_renderer = gameObject.GetComponent<MeshRenderer>();
		m_collider = gameObject.GetComponent<BoxCollider>();
		
		m_renderer.enabled = false;
		m_collider.enabled = false;

		GameObject gamePlay = GameObject.Find ( "GamePlay" );
		
		if(gamePlay != null)
		{
			cnrManager = gamePlay.GetComponent<CNR_GameManager>();
		}
		else
		{
			cnrManager = null;
		}
	}

	void Update()
	{
		if(cnrManager)
		{
			// Outside execution, with the level still incomplete, neither branch runs, so the
			// current visibility stays as it is.
			if(cnrManager.m_inExecution && !cnrManager.GetLevelComplete())
			{
				m_renderer.enabled = true;
				m_collider.enabled = true;
			}
			else if(cnrManager.GetLevelComplete())
			{
				m_renderer.enabled = false;
				m_collider.enabled = false;
			}
		}
	}

	protected override void BeginAction()
    {
		CameraSystem.Instance.ZoomOut();
	}

    #endregion
}
