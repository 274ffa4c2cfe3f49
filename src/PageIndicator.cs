/*
 * Builds a row of page icons, one per page, centred on this object, and fills in the icon for the
 * current page. CreatePageIcons must run before SetCurPage. Calling it again destroys the old
 * icons first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageIndicator : MonoBehaviour 
{
	public GameObject m_pageIconPrefab;
	public Texture2D m_filledTexture;
	public Texture2D m_emptyTexture;

	public float m_pageSpacing = 1.0f;

	private List<GameObject> m_pageIcons;
	private int m_curPage;


	public void CreatePageIcons(int numPages)
	{
		if (m_pageIcons == null)
	   	{
			m_pageIcons = new List<GameObject>();
		}
		else
		{
			for (int i = 0; i < m_pageIcons.Count; ++i)
			{
				Destroy(m_pageIcons[i]);
			}

			m_pageIcons.Clear();
		}

		// With zero or one page the row stays empty.
		if (numPages <= 1)
		{
			return;
		}


		float halfPages = (float)numPages / 2.0f;
		// Icons start half the row's width left of centre; for example, 4 pages at spacing 1 sit
		// at x = -2, -1, 0, 1.
		float xPos = -halfPages * m_pageSpacing;

		for (int i = 0; i < numPages; ++i)
		{
			//position, rot
			GameObject newPageIcon = (GameObject)Instantiate(m_pageIconPrefab, Vector3.zero, m_pageIconPrefab.transform.rotation);

			newPageIcon.transform.parent = gameObject.transform;
			Vector3 newPos = Vector3.zero;
			newPos.x = xPos;
			newPageIcon.transform.localPosition = newPos;
			xPos += m_pageSpacing;
			newPageIcon.renderer.material.mainTexture = m_emptyTexture;
			m_pageIcons.Add(newPageIcon);
		}

		// A rebuilt row always starts on the first page.
		m_curPage = 0;
		m_pageIcons[0].renderer.material.mainTexture = m_filledTexture;
	}

	public void SetCurPage(int curPage)
	{
		// Out-of-range pages are ignored; only the old and new icons change texture.
		if (curPage >= 0 && curPage < m_pageIcons.Count)
		{
			m_pageIcons[m_curPage].renderer.material.mainTexture = m_emptyTexture;
			m_curPage = curPage;
			m_pageIcons[m_curPage].renderer.material.mainTexture = m_filledTexture;
		}
	}
	
}
