/*
 * Starts m_action only if it differs from the last action any IfNotActive started, so repeats are
 * ignored; the static is never reset.
 */
using UnityEngine;

public class IfNotActive : Action {

	public Action m_action;
	
	private static Action m_activeAction = null;
	
	protected override void BeginAction() {
		if ( m_activeAction != m_action ) {
			m_activeAction = m_action;
			
			if ( m_action )
				m_action.StartAction( this );
		}


	}
}
