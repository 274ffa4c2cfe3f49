/*
 * Shows the diamond and bucks totals on two TextMesh labels every frame, and lets static callers
 * raise those totals while playing each counter's feedback action. Each counter adds itself to a
 * shared static list in Start. AddDiamond and AddBucks first start the action on every listed
 * counter that has one, then change the global total. A level load resets the diamond total from
 * the mission and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FatBucksCounter : MonoBehaviour
{
	public TextMesh				fatBucksTotal;
	public TextMesh				diamondsTotal;

	public Action				addDiamondAction;
	public Action				addBucksAction;

	/// <summary>
	/// Shared by every instance. Static calls reach a counter only after its Start has added it
	/// here.
	/// </summary>
	static private List<FatBucksCounter> m_counters = new List<FatBucksCounter>();

	void Start()
	{
		m_counters.Add( this );
	}

	void Update()
	{
		if ( GameManager.Instance == null ||
			 InventoryManager.Get() == null ||
			diamondsTotal == null || fatBucksTotal == null )
			return;

		diamondsTotal.text = GameManager.Instance.m_globalDiamondCount.ToString();
		// "N0" adds group separators and no decimals in the current culture, e.g. 12345 becomes
		// "12,345".
		fatBucksTotal.text = InventoryManager.Get().GetFatBucks().ToString("N0");
	}

	static public void AddDiamond()
	{
		for ( int i = 0; i < m_counters.Count; ++i )
		{
			if ( m_counters[i].addDiamondAction != null )
				m_counters[i].addDiamondAction.StartAction( m_counters[i].name );
		}
		GameManager.Instance.m_globalDiamondCount++;
	}

	static public void AddBucks( int count )
	{
		for ( int i=0; i < m_counters.Count; ++i )
		{
			if ( m_counters[i].addBucksAction != null )
				m_counters[i].addBucksAction.StartAction( m_counters[i].name );
		}
		InventoryManager.Get().GiveFatBucks( count );
	}

	public void OnLevelWasLoaded( int level )
	{
		GameManager.Instance.m_globalDiamondCount = MissionManager.Get().GetDiamondCount();
		// Empties the list, so later static calls reach only counters that add themselves in Start
		// afterwards.
		m_counters.Clear();
	}
}
