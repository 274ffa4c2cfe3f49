/*
 * Places an edge-of-screen icon on the GUI camera for one robber. SetTarget binds the robber, sets
 * the icon texture and hands OffScreenTracker its clamping margins. LateUpdate then toggles the
 * jail mesh, swaps to the active item's texture and pulses while an item is set, and positions and
 * rotates the icon toward the robber. SetVisibility switches the renderer, collider and child
 * renderers together, and does nothing when the state is unchanged.
 */
using UnityEngine;

public class AccompliceTracker : OffScreenTracker
{
		/// <summary>
		/// Margins in GUI world units. SetTarget turns them into fractions of the half-extents; for
		/// example, 3 / (5 * 1.5) = 0.4 with orthographic size 5 and aspect 1.5.
		/// </summary>
		public static float m_topBottomOffset = 2;
		public static float m_leftRightOffset = 3;
	
		GameObject m_target;
		Robber m_robber;
		public GameObject m_jailedMesh;
		public GameObject m_rotateThing;
	
		Camera guiCamera;
	
		bool m_pulse = false;
		float m_pulseTime = .5f;
		float m_curPulseTime = 0;
		bool m_grow = false;
		float m_normalSize = 1;
		float m_maxSize = 1.2f;
	
		/// <summary>
		/// Starts true so that the SetVisibility(false) in SetTarget really hides the icon.
		/// </summary>
		bool isShowing = true;
	
		public GameObject m_collider;
		
		// Use this for initialization
		public void SetTarget(GameObject target)
		{
				if(guiCamera == null)
				{
						guiCamera = GameObject.Find("GUICamera").GetComponent<Camera>();
				}
				m_target = target;
				m_robber = target.GetComponent<Robber>();
				if(m_robber.GetDefaultIconMaterial() != null)
				{
						gameObject.renderer.material.mainTexture = m_robber.GetDefaultIconMaterial().mainTexture;
				}
				SetVisibility(false);
				gameObject.renderer.enabled = false;
			
				Vector2 clampingVal;
				clampingVal.x = m_leftRightOffset/(guiCamera.orthographicSize*guiCamera.aspect);
				clampingVal.y = m_topBottomOffset/guiCamera.orthographicSize;
				
				SetTracker(target, Camera.main, clampingVal);
		}
	
		public GameObject GetTarget()
		{
				return m_target;
		}
		
		// Update is called once per frame
		private void LateUpdate()
		{
				if(m_target == null)
				{
						return;
				}
				if(m_robber != null)
				{
						if(m_robber.Caught)
						{
								if(m_jailedMesh != null)
								{
										m_jailedMesh.SetActive(true);
								}
						}else
						{
								if(m_jailedMesh != null)
								{
										m_jailedMesh.SetActive(false);
								}
						}
					
						if(m_robber.m_activeItemMaterial != null)
						{
								if(m_robber.m_activeItemMaterial != null)
								{
										gameObject.renderer.material.mainTexture = m_robber.m_activeItemMaterial.mainTexture;
								}
								m_pulse = true;
						}else
						{
								if(m_robber.GetDefaultIconMaterial() != null)
								{
										gameObject.renderer.material.mainTexture = m_robber.GetDefaultIconMaterial().mainTexture;
								}
								// Reset so the next pulse starts by growing from the normal size.
								m_pulse = false;
								m_grow = true;
								m_curPulseTime = 0;
								transform.localScale = new Vector3(m_normalSize, m_normalSize, m_normalSize);
						}
				}
				
				// Disable icons if our target has no collider.
				if(m_target.collider == null)
				{
					SetVisibility (false);
					return;
				}
				else if(!m_target.collider.enabled)
				{
					SetVisibility (false);
					return;
				}
				if(m_robber == null || !m_robber.IsShowing())
				{
						SetVisibility (false);
						return;
				}
				
				SetVisibility (true);
				if(guiCamera == null)
				{
						guiCamera = GameObject.Find("GUICamera").GetComponent<Camera>();
				}
				float screenX = guiCamera.orthographicSize*guiCamera.aspect;
				float screenY = guiCamera.orthographicSize;
				
				Vector3 screenVal;
				if(!ShouldShow(out screenVal))
				{
						SetVisibility (false);
						return;
				}
				else
				{
						SetVisibility (true);
				}
				
				// Shifts by 0.5 and scales by twice the half-extent, so 0.5 maps to the camera
				// centre. For example, x 0.9 with half-width 7.5 gives 6.
				float yVal = (screenVal.y - .5f)*screenY*2;
				float xVal = (screenVal.x - .5f)*screenX*2;
				float angle =  Mathf.Atan2(yVal, xVal)*Mathf.Rad2Deg;
				// Turns the arrow about its local up axis to face the icon's direction from the
				// centre; an icon straight to the right, at angle 0, gets 90 degrees.
				m_rotateThing.transform.localRotation = Quaternion.Euler(Vector3.up*(-angle+90));
				
				transform.localPosition = new Vector3(xVal, yVal, transform.localPosition.z);	
				if(m_pulse)
				{
						m_curPulseTime += Time.deltaTime;
						
						// Each half of the pulse lasts m_pulseTime, growing from 1 to 1.2 and then
						// shrinking back. The direction flips when curTime reaches 1.
						float curTime = m_curPulseTime/m_pulseTime;
						float size = 1;
						if(m_grow)
						{
								size = Mathf.Lerp(m_normalSize, m_maxSize, curTime);
						}else
						{
								size = Mathf.Lerp(m_maxSize, m_normalSize, curTime);
						}
						transform.localScale = new Vector3(size, size, size);
					
						if(curTime >= 1)
						{
								m_curPulseTime = 0;
								m_grow = !m_grow;
						}
				}
		}
	
		void SetVisibility(bool visible)
		{
				if(visible == isShowing)
				{
						return;
				}
				m_rotateThing.SetActive(visible);
				isShowing = visible;
				
				//make sure the icon is visible
				gameObject.renderer.enabled = isShowing;
				m_collider.SetActive(isShowing);
				// If there are any children that have renderers, then disable those too
				for (int j = 0; j < gameObject.transform.childCount; j++)
				{
						GameObject child = gameObject.transform.GetChild(j).gameObject;
						
						if(child.renderer != null)
						{
								child.renderer.enabled = isShowing;
						}
				}
		}
		
		public bool IsShowing()
		{
				return isShowing;
		}
}
