/*
 * Keeps one tracker icon per robber type under the GUI camera. CreateAccompliceTracker first
 * removes any tracker whose target shares the new robberType, then instantiates, binds and parents
 * a new one. Hide and Show toggle all trackers and store the choice so that later trackers start
 * the same way. Loading a level resets that choice to hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccompliceTrackerCreator : MonoBehaviour 
{
	public GameObject AccompliceTrackerGO;
	
	private List<GameObject> m_accompliceTrackers;
	
	private Camera guiCamera;
	
	private bool m_isShowing = false;
	
	public void CreateAccompliceTracker(GameObject target)
	{
			if(m_accompliceTrackers == null)
			{
					m_accompliceTrackers = new List<GameObject>();
			}
		
			RemoveAccompliceTracker(target);
		
			if(guiCamera == null)
			{
					guiCamera = GameObject.Find("GUICamera").GetComponent<Camera>();
			}
		
			Robber robber = target.GetComponent<Robber>();
			// Only targets with a Robber component get a tracker.
			if(robber != null)
			{
					GameObject go = (GameObject)Instantiate(AccompliceTrackerGO, AccompliceTrackerGO.transform.position, AccompliceTrackerGO.transform.rotation);
					go.GetComponent<AccompliceTracker>().SetTarget(target);
					
					go.transform.parent = guiCamera.transform;
					// The prefab's world position is reused as the local offset under the camera.
					go.transform.localPosition = AccompliceTrackerGO.transform.position;
					if(m_isShowing)
					{
						go.SetActive(true);
					}else
					{
						go.SetActive(false);
					}
					m_accompliceTrackers.Add(go);
			}
	}
	
		public void RemoveAccompliceTracker(GameObject target)
		{
				if(m_accompliceTrackers == null)
				{
						return;
				}
				for(int i = 0; i < m_accompliceTrackers.Count; i++)
				{
						if(m_accompliceTrackers[i].GetComponent<AccompliceTracker>().GetTarget().GetComponent<Robber>().robberType == target.GetComponent<Robber>().robberType)
						{
								Destroy(m_accompliceTrackers[i]);
								m_accompliceTrackers.RemoveAt(i);
								// Only the first match is removed. Creation always goes through
								// this removal, which keeps one tracker per type.
								break;
						}
				}
		}
		
		public void RemoveAccompliceTrackers()
		{
				if(m_accompliceTrackers != null)
				{
						for(int i = 0; i < m_accompliceTrackers.Count; i++)
						{
								Destroy(m_accompliceTrackers[i]);
						}
					m_accompliceTrackers.Clear();
					// Nulled so that the next create builds a fresh list.
					m_accompliceTrackers = null;
				}
		}
	
		public void HideAccompliceTrackers()
		{
			m_isShowing = false;
			if(m_accompliceTrackers == null)
			{
				return;
			}
			for(int i = 0; i < m_accompliceTrackers.Count; i++)
			{
				m_accompliceTrackers[i].SetActive(false);
			}
		}
		
		public void ShowAccompliceTrackers()
		{
			m_isShowing = true;
			if(m_accompliceTrackers == null)
			{
				return;
			}
			for(int i = 0; i < m_accompliceTrackers.Count; i++)
			{
				m_accompliceTrackers[i].SetActive(true);
			}
		}
	
	private void OnLevelWasLoaded(int level)
	{
		m_isShowing = false;
	}
}
