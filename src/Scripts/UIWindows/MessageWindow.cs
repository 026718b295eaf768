/*
 * Shows a modal text popup. Show marks it displayed, adds the window at order 101 and sets its
 * text and optional callback. Once not in transition, any action or start press closes it. The
 * callback fires once when the fade-out ends.
 */
using System;
using TMPro;
using UnityEngine;

public class MessageWindow : BaseWindow
{
	private const float MIN_TIME = 2.0f;

	[Header("Message Window")]
	[SerializeField] private TextMeshProUGUI m_MessageLabel = null;

	public static bool IsDisplayed	{ get { return m_IsDisplayed; } }

	/// <summary>
	/// Static so callers can check for an open popup without a reference; OnDestroy clears it.
	/// </summary>
	private static bool		m_IsDisplayed = false;
	private System.Action	m_OnFadeOutDone = null;
	private float			m_Timer = MIN_TIME;

	public static void Show( int i_ControllerID, string i_Message, System.Action i_OnFadeOutDone = null )
	{
		m_IsDisplayed = true;
		
		Singleton<WindowManager>.Instance.AddWindow( WindowID.MessagePopup, 101, true );
		( (MessageWindow)Singleton<WindowManager>.Instance.GetWindow( WindowID.MessagePopup ) ).Setup( i_ControllerID, i_Message, i_OnFadeOutDone );
	}

	private void OnDestroy()
	{
		m_IsDisplayed = false;
	}

	protected override void Update()
	{
		base.Update();
		
		// Input is ignored during fade transitions, which keeps a single press from both opening
		// and closing the popup.
		if ( !m_IsInTransition )
		{
			m_Timer -= Time.deltaTime;
			if ( JALVIBEX.Input.InputHelper.AnyActionDown( out int controllerID ) || JALVIBEX.Input.InputHelper.AnyStartDown( out controllerID ) )
			{
				Close();
			}
		}
	}

	public void Setup( int i_ControllerID, string i_Message, System.Action i_OnFadeOutDone = null )
	{
		m_MessageLabel.text = i_Message;
		m_OnFadeOutDone = i_OnFadeOutDone;
	}

	protected override void OnFadeOutDone()
	{
		base.OnFadeOutDone();

		if ( m_OnFadeOutDone != null )
		{
			m_OnFadeOutDone();
			// Cleared after the call so a second fade-out cannot fire it again.
			m_OnFadeOutDone = null;
		}
	}
}
