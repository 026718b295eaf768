/*
 * Delays controller input by a ping-based interval so that local play can lag behind real input by
 * roughly the network round trip. A query for a button or axis records the live value from
 * InputHelper as a timed sample, at most once per frame. It then returns the value that was
 * applied when an earlier sample's timer ran out. Update must run once per frame to count the
 * timers down and refresh the delay from OnlineManager. State is kept per controller ID and per
 * input name, and is created on first query.
 */
using System.Collections.Generic;
using JALVIBEX.Input;
using UnityEngine;

public static class DelayedInput
{
	/// <summary>
	/// One entry per controller ID, added by whichever public getter asks for that ID first.
	/// </summary>
	private static Dictionary<int, AllInputsInfo> m_DelayedInfos = new Dictionary<int, AllInputsInfo>();

	private const float MIN_DELAY = 0.05f;
	private const float MAX_DELAY = 0.2f;

	/// <summary>
	/// Starts at 0 and keeps its last value after a disconnect; a ping of 0.5 s clamps to 0.2 and
	/// 0.01 s clamps to 0.05.
	/// </summary>
	private static float m_CurrentDelay;

	public static void Update()
	{
		foreach (var Pair in m_DelayedInfos)
		{
			Pair.Value.Update();
		}

		if (OnlineManager.IsConnected)
		{
			m_CurrentDelay = Mathf.Clamp(OnlineManager.PingSeconds, MIN_DELAY, MAX_DELAY);
		}
	}

	public static bool GetButtonDown(int i_ControllerID, string i_Button)
	{
		if (!m_DelayedInfos.ContainsKey(i_ControllerID))
		{
			m_DelayedInfos.Add(i_ControllerID, new AllInputsInfo(0));
		}

		// Queues this frame's live sample, then returns the state from an older sample, so the
		// answer trails the real input by about m_CurrentDelay.
		return m_DelayedInfos[i_ControllerID].GetButtonDown(i_ControllerID, i_Button);
	}

	public static bool GetButtonUp(int i_ControllerID, string i_Button)
	{
		if (!m_DelayedInfos.ContainsKey(i_ControllerID))
		{
			m_DelayedInfos.Add(i_ControllerID, new AllInputsInfo(0));
		}

		return m_DelayedInfos[i_ControllerID].GetButtonUp(i_ControllerID, i_Button);
	}

	public static bool GetButton(int i_ControllerID, string i_Button)
	{
		if (!m_DelayedInfos.ContainsKey(i_ControllerID))
		{
			m_DelayedInfos.Add(i_ControllerID, new AllInputsInfo(0));
		}

		return m_DelayedInfos[i_ControllerID].GetButton(i_ControllerID, i_Button);
	}

	public static float GetAxisX(int i_ControllerID)
	{
		if (!m_DelayedInfos.ContainsKey(i_ControllerID))
		{
			m_DelayedInfos.Add(i_ControllerID, new AllInputsInfo(0));
		}

		return m_DelayedInfos[i_ControllerID].GetAxis(i_ControllerID, "AxisX");
	}

	public static float GetAxisY(int i_ControllerID)
	{
		if (!m_DelayedInfos.ContainsKey(i_ControllerID))
		{
			m_DelayedInfos.Add(i_ControllerID, new AllInputsInfo(0));
		}

		return m_DelayedInfos[i_ControllerID].GetAxis(i_ControllerID, "AxisY");
	}

	private struct AllInputsInfo
	{
		private Dictionary<string, InputInfo> m_InputInfos;

		public AllInputsInfo(int i_UselessInt)
		{
			// The int is never read; the constructor exists because a default struct would leave
			// this dictionary null.
			m_InputInfos = new Dictionary<string, InputInfo>();
		}

		public void Update()
		{
			foreach (var Pair in m_InputInfos)
			{
				Pair.Value.Update();
			}
		}

		public float GetAxis(int i_ControllerID, string i_Axis)
		{
			if (!m_InputInfos.ContainsKey(i_Axis))
			{
				m_InputInfos.Add(i_Axis, new InputInfo(false, i_ControllerID, i_Axis));
			}

			m_InputInfos[i_Axis].Queue();

			return m_InputInfos[i_Axis].m_Axis;
		}

		public bool GetButtonDown(int i_ControllerID, string i_Button)
		{
			if (!m_InputInfos.ContainsKey(i_Button))
			{
				m_InputInfos.Add(i_Button, new InputInfo(true, i_ControllerID, i_Button));
			}

			m_InputInfos[i_Button].Queue();

			return m_InputInfos[i_Button].m_IsDown;
		}

		public bool GetButtonUp(int i_ControllerID, string i_Button)
		{
			if (!m_InputInfos.ContainsKey(i_Button))
			{
				m_InputInfos.Add(i_Button, new InputInfo(true, i_ControllerID, i_Button));
			}

			m_InputInfos[i_Button].Queue();

			return m_InputInfos[i_Button].m_IsUp;
		}

		public bool GetButton(int i_ControllerID, string i_Button)
		{
			if (!m_InputInfos.ContainsKey(i_Button))
			{
				m_InputInfos.Add(i_Button, new InputInfo(true, i_ControllerID, i_Button));
			}

			m_InputInfos[i_Button].Queue();

			return m_InputInfos[i_Button].m_IsHeld;
		}

		/// <summary>
		/// Pending samples and the currently applied state for one button or axis name on one
		/// controller.
		/// </summary>
		private class InputInfo
		{
			private const float MAX_QUEUE = 10f;

			public bool m_IsDown;
			public bool m_IsUp;
			public bool m_IsHeld;
			public float m_Axis;

			public List<DelayInfo> m_Delays;

			private bool m_IsButton;
			private int m_ControllerID;
			private string m_Name;
			/// <summary>
			/// Lets several queries in the same frame add only one sample.
			/// </summary>
			private int m_LastQueueFrame = -1;

			public InputInfo(bool i_IsButton, int i_ControllerID, string i_Name)
			{
				m_IsButton = i_IsButton;
				m_ControllerID = i_ControllerID;
				m_Name = i_Name;
				m_IsDown = false;
				m_IsUp = false;
				m_IsHeld = false;
				m_Axis = 0;

				m_Delays = new List<DelayInfo>();
			}

			public void Update()
			{
				// Walking backward keeps RemoveAt from shifting entries not yet visited; when
				// several samples expire together, the oldest, at the lowest index, is applied
				// last.
				for (int i = m_Delays.Count - 1; i >= 0; i--)
				{
					m_Delays[i].m_DelayTimer -= Time.deltaTime;
					if (m_Delays[i].m_DelayTimer <= 0)
					{
						if (m_IsButton)
						{
							m_IsDown = m_Delays[i].m_IsDown;
							m_IsHeld = m_Delays[i].m_IsHeld;
							m_IsUp = m_Delays[i].m_IsUp;
						}
						else
						{
							m_Axis = m_Delays[i].m_Axis;
						}

						m_Delays.RemoveAt(i);
					}
				}

				// With nothing pending, down, held and axis fall back to idle, while m_IsUp keeps
				// its last applied value.
				if(m_Delays.Count == 0)
				{
					m_IsDown = false;
					m_IsHeld = false;
					m_Axis = 0;
				}
			}

			public void Queue()
			{
				// Samples are taken only in frames where this input is queried, and no more than
				// 10 wait at once; at 60 fps and a 0.1 s delay about 6 are pending.
				if(m_Delays.Count < MAX_QUEUE && m_LastQueueFrame != Time.frameCount)
				{
					m_LastQueueFrame = Time.frameCount;
					if (m_IsButton)
					{
						// All three button states are captured together, so they are applied
						// together when the sample expires.
						m_Delays.Add(new DelayInfo(m_CurrentDelay, InputHelper.GetButtonDown(m_ControllerID, m_Name), InputHelper.GetButtonUp(m_ControllerID, m_Name), InputHelper.GetButton(m_ControllerID, m_Name), 0));
					}
					else
					{
						m_Delays.Add(new DelayInfo(m_CurrentDelay, false, false, false, InputHelper.GetAxis(m_ControllerID, m_Name)));
					}
				}
			}

			public class DelayInfo
			{
				/// <summary>
				/// Reduced by Time.deltaTime in Update; the sample is applied once this reaches
				/// zero or below.
				/// </summary>
				public float m_DelayTimer;
				public bool m_IsDown;
				public bool m_IsUp;
				public bool m_IsHeld;
				public float m_Axis;

				public DelayInfo(float i_Delay, bool i_IsDown, bool i_IsUp, bool i_IsHeld, float i_Axis)
				{
					m_DelayTimer = i_Delay;
					m_IsDown = i_IsDown;
					m_IsUp = i_IsUp;
					m_IsHeld = i_IsHeld;
					m_Axis = i_Axis;
				}
			}
		}
	}
}
