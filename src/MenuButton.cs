/*
 * A menu button that shows one Menu.Item and runs it when pressed. SetInfo translates the item's
 * key and writes the result to m_longStringText when it is longer than 10 characters, otherwise to
 * m_text, blanking the other. BeginAction runs the item's callback, then the base action, then
 * each extra callback in the order registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuButton : Action
{
	public TextMesh m_text;
	public TextMesh m_longStringText;
	private Menu.Item m_item = null;

	public delegate void CallBackDelegate();
	List<CallBackDelegate> mCallBackDelegates = new List<CallBackDelegate>();

	public void SetInfo(Menu.Item item)
	{
		m_item = item;
		
		string translatedText = StringTranslator.GetString(m_item.m_text);

		//reuse the long string object since our game only use one at a time
		m_longStringText.text = string.Empty;
		m_text.text = string.Empty;

		if( translatedText.Length > 10 )
		{
			m_longStringText.text = translatedText;
		}
		else
		{
			m_text.text = translatedText;
		}
	}

	protected override void BeginAction()
	{
		if(m_item != null)
		{
			m_item.m_buttonSelected();
		}

		base.BeginAction();

		foreach(CallBackDelegate callBack in mCallBackDelegates) 
		{
			callBack();
		}
	}

	public void AddCallBackDelegate(CallBackDelegate callBack)
	{
		// A delegate that is already registered is ignored, so each runs once per press.
		if(!mCallBackDelegates.Contains(callBack)) 
		{
			mCallBackDelegates.Add(callBack);
		}
	}
}
