/*
 * When BeginAction runs, destroys every listed component, then this component itself.
 */
using UnityEngine;

public class KillComponent : Action {

	public Component[] m_components = new Component[0];
	
	protected override void BeginAction() {

		for ( int i=0; i<m_components.Length; i++ )
			Destroy( m_components[ i ] );
		
		Destroy( this );
	}
}
