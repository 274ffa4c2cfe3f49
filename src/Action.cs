/*
 * Runs a delayed action. StartAction sets a start time m_countDown seconds ahead. On each
 * GameManager resume tick, OnResume0 calls BeginAction once that time has passed. A subclass that
 * leaves m_run false fires once; one that sets it true fires on every tick until StopAction.
 */
using UnityEngine;

public class Action : MonoBehaviour
{	
	public float m_countDown = 0.0f;
	
	protected bool m_run = false;
	
	private bool  m_start = false;
	private float m_startTime = 0.0f;
	
	private Action m_lastAction = null;
	
	[HideInInspector]
	public  string[] m_actionArguments = new string[0];
	private string m_lastObjName;
	
	private void Awake()
	{
		// OnDestroy removes this handler again, so a destroyed instance is not left on the shared
		// static event.
		GameManager.m_onResume0 += OnResume0; 
	}
	
	public virtual void Init()
	{
	}
	
	private void OnResume0()
	{
		// Strictly greater: with m_countDown 0 the action waits for a tick whose level time
		// exceeds the time StartAction saw.
		if(m_start && (Time.timeSinceLevelLoad > m_startTime))
		{
			BeginAction();
			if(false == m_run)
			{
				m_start = false;	
			}
		}
		// Runs on every tick, whether or not the action was started.
		AlwaysUpdate();
	}
	
	protected virtual void AlwaysUpdate()
	{
	}
	
	public virtual void StartAction(Action lastAction)
	{
		Init();
		m_startTime = Time.timeSinceLevelLoad + m_countDown;
		m_start = true;
		
		m_lastAction = lastAction;
	}
	public virtual void StartAction(string objName)
	{
		Init();
		m_startTime = Time.timeSinceLevelLoad + m_countDown;
		m_start = true;
		
		m_lastObjName = objName;
	}
	
	public virtual void StopAction()
	{
		m_start = false;
	}
	
	protected virtual void BeginAction()
	{
	}
	 
	protected virtual void OnDestroy()
	{
		GameManager.m_onResume0 -= OnResume0;
	}
}
