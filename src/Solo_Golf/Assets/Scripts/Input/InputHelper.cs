/*
 * Static input layer over Rewired that answers button, axis and hold-time queries for each
 * controller index. Each index is served one of two ways: if GetCustomJoystickByID returns a
 * joystick for it, buttons and axes are read from that joystick through raw IDs found in a
 * CustomJoystickMap chosen by hardware name; otherwise the Rewired player with the same index is
 * queried by action name. Update runs once per frame on the singleton instance and writes the
 * current and previous axis values, plus the Action/Cancel/Leave hold timers, into the shared
 * m_InputInfos array; it also raises m_OnAxisDown when a stick newly crosses into a direction.
 * GetAxisDown and the press-time getters therefore return the state from the last Update, while
 * the button queries read the device directly. Start must run before custom joysticks are read,
 * because it copies the inspector maps into the static fields that GetJoystickMap returns.
 */
using Rewired;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace JALVIBEX.Input
{
    public class InputHelper : Singleton<InputHelper>
    {
        // Dedicated the lasts slot for the keyboard
        public static int KEYBOARD_INDEX = 11;
        /// <summary>
        /// The initializer of m_InputInfos below reads this value, and static field initializers
        /// run in textual order, so this field must stay declared above it for the array to get 12
        /// slots.
        /// </summary>
        public static int MAX_CONTROLLERS = 12;

        /// <summary>
        /// One InputInfo per controller index, holding the axis pairs and hold timers written by
        /// Update. Every per-ID query that checks its range does so against this array's length, so
        /// IDs past it read as no input. Update replaces the array with a larger one when
        /// ControllersCount grows, which discards all stored state.
        /// </summary>
        private static InputHelper.InputInfo[] m_InputInfos = new InputHelper.InputInfo[MAX_CONTROLLERS];

        /// <summary>
        /// Takes the larger of Rewired's player count and its joystick count, so the loops reach
        /// every player slot and every joystick even when the two counts differ.
        /// </summary>
        public static int ControllersCount => Mathf.Max(ReInput.players.playerCount, ReInput.controllers.Joysticks.Count);

        /// <summary>
        /// Update raises this with the direction and controller index on the frame a stick first
        /// crosses DEAD_ZONE_VALUE; it raises at most one direction per controller per frame.
        /// </summary>
        public static Action<InputDirection, int> m_OnAxisDown;

        /// <summary>
        /// Threshold for menu-style reads: the stick edges in InputInfo.GetAxisDown and the level
        /// checks in AnyButtonDown and GetAnyAxis.
        /// </summary>
        public static float DEAD_ZONE_VALUE = 0.75f;
        /// <summary>
        /// GetAxis returns 0 for any value strictly between -0.1 and 0.1, so a resting drift of
        /// 0.05 reads as 0; values of exactly ±0.1 pass through unchanged.
        /// </summary>
        public static float GAMEPLAY_DEAD_ZONE = 0.1f;

        /// <summary>
        /// Rewired action names; for custom joysticks the same strings are the keys looked up in
        /// CustomJoystickMap.
        /// </summary>
        public const string AXISX = "AxisX";
        public const string AXISY = "AxisY";
        public const string ACTION = "Action";
        public const string CANCEL = "Cancel";
        public const string DASH = "Dash";
        public const string TAUNT = "Taunt";
        public const string START = "Start";
        public const string LEAVE = "Leave";
        
        /// <summary>
        /// Inspector-assigned maps. Static methods cannot reach instance fields, so Start copies
        /// each one into the matching m_Static field.
        /// </summary>
        public CustomJoystickMap m_DefaultCustomData = null;
        public CustomJoystickMap m_GameCubeData = null;
        public CustomJoystickMap m_N64Data = null;

        /// <summary>
        /// Hardware names matched by GetJoystickMap. The first is matched by prefix and the other
        /// two by exact equality, so their trailing and internal spaces must match exactly.
        /// </summary>
        const string GAMECUBE_DEVICE_NAME = "GameCube";
        const string KIWITATA_GAMEPAD = "USB Gamepad ";
        const string KIWITATA_N64_GAMEPAD = "Generic   USB  Joystick  ";

        /// <summary>
        /// Divisor for the normalized press times and default duration for LockPressTime, in
        /// seconds.
        /// </summary>
        const float MENU_PRESS_TIME = 1.5f;
        /// <summary>
        /// These stay null until Start runs; GetJoystickMap returns them.
        /// </summary>
        private static CustomJoystickMap m_StaticDefaultCustomData = null;
        private static CustomJoystickMap m_StaticGameCubeData = null;
        private static CustomJoystickMap m_StaticN64Data = null;

        /// <summary>
        /// Compares the player's name with a literal, so the result depends on how players are
        /// named in the Rewired setup, not on KEYBOARD_INDEX.
        /// </summary>
        public static bool IsKeyboard(int i_ControllerID)
        {
            return ReInput.players.GetPlayer(i_ControllerID).name.Equals("KeyboardPlayer");
        }

        /// <summary>
        /// Scans controllers in index order and reports the first one that pressed Action, Cancel
        /// or Start this frame. When i_IncludeJoysticks is true, it also reports a controller with
        /// either axis at or past DEAD_ZONE_VALUE. The stick test checks a level, not an edge, so a
        /// held stick keeps returning true; when nothing is found the out ID stays -1.
        /// </summary>
        public static bool AnyButtonDown(out int i_ControllerID, bool i_IncludeJoysticks = true)
        {
            i_ControllerID = -1;
            for (int i = 0; i < ControllersCount; i++)
            {
                bool v_IsAnyMovement = i_IncludeJoysticks && (Mathf.Abs(GetAxisX(i)) >= DEAD_ZONE_VALUE || Mathf.Abs(GetAxisY(i)) >= DEAD_ZONE_VALUE);

                if (GetActionDown(i) || GetCancelDown(i) || GetStartDown(i) || v_IsAnyMovement)
                {
                    i_ControllerID = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the lowest controller index whose Action went down this frame, or false with -1.
        /// </summary>
        public static bool AnyActionDown(out int i_ControllerID)
        {
            i_ControllerID = -1;
            for (int i = 0; i < ControllersCount; i++)
            {
                if (GetActionDown(i))
                {
                    i_ControllerID = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the other scans, this walks all MAX_CONTROLLERS slots rather than
        /// ControllersCount; slots past m_InputInfos return false from the per-ID overload.
        /// </summary>
        public static bool GetAnyButtonDown()
        {
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                if (GetAnyButtonDown(i))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A custom joystick answers from its own any-button state; any other index answers from
        /// its Rewired player.
        /// </summary>
        public static bool GetAnyButtonDown(int i_ControllerID)
        {
            if (i_ControllerID < 0 || i_ControllerID >= m_InputInfos.Length)
            {
                return false;
            }

            Rewired.Joystick v_CustomJoystick = GetCustomJoystickByID(i_ControllerID);
            if (v_CustomJoystick != null)
            {
                return v_CustomJoystick.GetAnyButtonDown();
            }

            return ReInput.players.GetPlayer(i_ControllerID).GetAnyButtonDown();
        }

        /// <summary>
        /// Forwards to GetButtonDown with ACTION; the other single-action wrappers below follow the
        /// same pattern with their own action and press kind.
        /// </summary>
        public static bool GetActionDown(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButtonDown(i_ControllerID, ACTION);
        }

        public static bool GetAction(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButton(i_ControllerID, ACTION);
        }

        public static bool GetActionUp(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButtonUp(i_ControllerID, ACTION);
        }

        /// <summary>
        /// True if any controller's Cancel went down this frame; unlike the other scans, it does
        /// not report which controller.
        /// </summary>
        public static bool AnyCancelDown()
        {
            for (int i = 0; i < ControllersCount; i++)
            {
                if (GetCancelDown(i))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool GetCancel(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButton(i_ControllerID, CANCEL);
        }

        public static bool GetCancelDown(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButtonDown(i_ControllerID, CANCEL);
        }

        public static bool GetCancelUp(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButtonUp(i_ControllerID, CANCEL);
        }

        public static bool GetTaunt(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButton(i_ControllerID, TAUNT);
        }
        public static bool GetDashDown(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButtonDown(i_ControllerID, DASH);
        }

        public static bool GetTauntDown(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetButtonDown(i_ControllerID, TAUNT);
        }

        /// <summary>
        /// All button wrappers share this routing. An out-of-range ID gives false; a custom
        /// joystick is read through the raw button ID its map lists for i_Button; any other index
        /// goes to the Rewired player by action name. Down means pressed this frame, whereas
        /// GetButton means held now and GetButtonUp means released this frame.
        /// </summary>
        public static bool GetButtonDown(int i_ControllerID, string i_Button)
        {
            if (i_ControllerID < 0 || i_ControllerID >= m_InputInfos.Length)
            {
                return false;
            }

            Rewired.Joystick v_CustomJoystick = GetCustomJoystickByID(i_ControllerID);
            if (v_CustomJoystick != null)
            {
                return v_CustomJoystick.GetButtonDown(GetJoystickMap(v_CustomJoystick).GetIDByAction(i_Button));
            }

            return ReInput.players.GetPlayer(i_ControllerID).GetButtonDown(i_Button);
        }

        /// <summary>
        /// Same routing as GetButtonDown, but reports the frame the button was released.
        /// </summary>
        public static bool GetButtonUp(int i_ControllerID, string i_Button)
        {
            if (i_ControllerID < 0 || i_ControllerID >= m_InputInfos.Length)
            {
                return false;
            }

            Rewired.Joystick v_CustomJoystick = GetCustomJoystickByID(i_ControllerID);
            if (v_CustomJoystick != null)
            {
                return v_CustomJoystick.GetButtonUp(GetJoystickMap(v_CustomJoystick).GetIDByAction(i_Button));
            }

            return ReInput.players.GetPlayer(i_ControllerID).GetButtonUp(i_Button);
        }

        /// <summary>
        /// Same routing as GetButtonDown, but reports whether the button is held now.
        /// </summary>
        public static bool GetButton(int i_ControllerID, string i_Button)
        {
            if (i_ControllerID < 0 || i_ControllerID >= m_InputInfos.Length)
            {
                return false;
            }

            Rewired.Joystick v_CustomJoystick = GetCustomJoystickByID(i_ControllerID);
            if (v_CustomJoystick != null)
            {
                return v_CustomJoystick.GetButton(GetJoystickMap(v_CustomJoystick).GetIDByAction(i_Button));
            }

            return ReInput.players.GetPlayer(i_ControllerID).GetButton(i_Button);
        }

        /// <summary>
        /// Returns the lowest controller index whose Start went down this frame, or false with -1.
        /// </summary>
        public static bool AnyStartDown(out int i_ControllerID)
        {
            i_ControllerID = -1;
            for (int i = 0; i < ControllersCount; i++)
            {
                if (GetStartDown(i))
                {
                    i_ControllerID = i;
                    return true;
                }
            }

            return false;
        }

        public static bool GetStart(int i_ControllerID)
        {
            return GetButton(i_ControllerID, START);
        }

        public static bool GetStartDown(int i_ControllerID)
        {
            return GetButtonDown(i_ControllerID, START);
        }

        public static bool GetLeave(int i_ControllerID)
        {
            return GetButton(i_ControllerID, LEAVE);
        }

        public static bool GetLeaveUp(int i_ControllerID)
        {
            return GetButtonUp(i_ControllerID, LEAVE);
        }

        /// <summary>
        /// Level test of both axes against DEAD_ZONE_VALUE across all controllers; it returns true
        /// on every frame a stick is held past the threshold.
        /// </summary>
        public static bool GetAnyAxis()
        {
            for (int i = 0; i < ControllersCount; i++)
            {
                if (Mathf.Abs(GetAxisX(i)) >= DEAD_ZONE_VALUE || Mathf.Abs(GetAxisY(i)) >= DEAD_ZONE_VALUE)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Edge test on the values stored by the last Update, so it is true only on the frame the
        /// stick crossed the threshold in that direction.
        /// </summary>
        public static bool GetAxisDown(InputDirection i_Direction, int i_ControllerID)
        {
            if (i_ControllerID < 0 || i_ControllerID >= m_InputInfos.Length)
            {
                return false;
            }

            return m_InputInfos[i_ControllerID].GetAxisDown(i_Direction);
        }

        public static float GetAxisX(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetAxis(i_ControllerID, AXISX);
        }

        public static float GetAxisY(int i_ControllerID)
        {
            bool v_IsOnline = OnlineManager.IsInGameplay;
            return GetAxis(i_ControllerID, AXISY);
        }

        /// <summary>
        /// For a custom joystick, reads the raw axis ID from the map and flips the sign when the
        /// map marks the axis inverted. Both routes then snap values inside GAMEPLAY_DEAD_ZONE to
        /// zero. For example, a raw 0.4 with m_Invert set gives -0.4, which is kept, while a raw
        /// -0.08 gives 0.
        /// </summary>
        public static float GetAxis(int i_ControllerID, string i_Axis)
        {
            if (i_ControllerID < 0 || i_ControllerID >= m_InputInfos.Length)
            {
                return 0.0f;
            }

            Joystick v_CustomJoystick = GetCustomJoystickByID(i_ControllerID);
            float v_ReturnValue = 0.0f;

            if (v_CustomJoystick != null)
            {
                CustomJoystickMap.MapInfo v_MapInfo = GetJoystickMap(v_CustomJoystick).GetMapInfoByAction(i_Axis);
                v_ReturnValue = v_CustomJoystick.GetAxisRaw(v_MapInfo.m_ID) * (v_MapInfo.m_Invert ? -1.0f : 1.0f);

                if (v_ReturnValue > -GAMEPLAY_DEAD_ZONE && v_ReturnValue < GAMEPLAY_DEAD_ZONE)
                {
                    v_ReturnValue = 0.0f;
                }

                return v_ReturnValue;
            }
            
            v_ReturnValue = ReInput.players.GetPlayer(i_ControllerID).GetAxisRaw(i_Axis);
            if (v_ReturnValue > -GAMEPLAY_DEAD_ZONE && v_ReturnValue < GAMEPLAY_DEAD_ZONE)
            {
                v_ReturnValue = 0.0f;
            }

            return v_ReturnValue;
        }

        /// <summary>
        /// Seconds Action has been held, as accumulated by Update. There is no range check here, so
        /// the ID must index m_InputInfos.
        /// </summary>
        public static float GetAcceptPressTime(int i_ControllerID)
        {
            return m_InputInfos[i_ControllerID].AcceptPressTime;
        }

        /// <summary>
        /// Hold time as a fraction of MENU_PRESS_TIME, with no clamping: 0.75 s gives 0.5 and 3 s
        /// gives 2.
        /// </summary>
        public static float GetNormalizedAcceptPressTime(int i_ControllerID)
        {
            return GetAcceptPressTime(i_ControllerID) / MENU_PRESS_TIME;
        }

        /// <summary>
        /// Seconds Cancel has been held on its own, as accumulated by Update; there is no range
        /// check.
        /// </summary>
        public static float GetCancelPressTime(int i_ControllerID)
        {
            return m_InputInfos[i_ControllerID].CancelPressTime;
        }

        public static float GetNormalizedCancelPressTime(int i_ControllerID)
        {
            return GetCancelPressTime(i_ControllerID) / MENU_PRESS_TIME;
        }

        /// <summary>
        /// Seconds Leave has been held without Action; there is no range check.
        /// </summary>
        public static float GetLeavePressTime(int i_ControllerID)
        {
            return m_InputInfos[i_ControllerID].LeavePressTime;
        }

        public static float GetNormalizedLeavePressTime(int i_ControllerID)
        {
            return GetLeavePressTime(i_ControllerID) / MENU_PRESS_TIME;
        }

        /// <summary>
        /// Publishes the inspector maps to the static fields; until this runs, GetJoystickMap
        /// returns null for every joystick.
        /// </summary>
        void Start()
        {
            m_StaticDefaultCustomData = m_DefaultCustomData;
            m_StaticGameCubeData = m_GameCubeData;
            m_StaticN64Data = m_N64Data;
        }

        /// <summary>
        /// Per-frame sampling that every edge and hold query relies on. It must run once each frame
        /// so that each previous/current axis pair is exactly one frame apart.
        /// </summary>
        private void Update()
        {
            // Called first each frame, before any controller state is sampled.
            DelayedInput.Update();

            int v_ControllerCount = ControllersCount;
            // The array only ever grows, and a new array starts with every InputInfo zeroed.
            if (m_InputInfos.Length < v_ControllerCount)
            {
                m_InputInfos = new InputInfo[v_ControllerCount];
            }

            for (int v_ControllerID = 0; v_ControllerID < v_ControllerCount; v_ControllerID++)
            {
                Joystick v_CustomJoystick = GetCustomJoystickByID(v_ControllerID);
                

                if (v_CustomJoystick != null)
                {
                    // The stored axes are raw values, inverted as the map says, without the
                    // GAMEPLAY_DEAD_ZONE snap that GetAxis applies. The snap would not change any
                    // GetAxisDown result, because that method compares against DEAD_ZONE_VALUE.
                    CustomJoystickMap.MapInfo v_AxisXMapInfo = GetJoystickMap(v_CustomJoystick).GetMapInfoByAction(AXISX);
                    CustomJoystickMap.MapInfo v_AxisYMapInfo = GetJoystickMap(v_CustomJoystick).GetMapInfoByAction(AXISY);

                    // SetAxisX moves the current value into the previous slot before storing the
                    // new one, which is what makes GetAxisDown an edge test; it must therefore be
                    // called exactly once per frame.
                    m_InputInfos[v_ControllerID].SetAxisX(v_CustomJoystick.GetAxisRaw(v_AxisXMapInfo.m_ID) * (v_AxisXMapInfo.m_Invert ? -1.0f : 1.0f));
                    m_InputInfos[v_ControllerID].SetAxisY(v_CustomJoystick.GetAxisRaw(v_AxisYMapInfo.m_ID) * (v_AxisYMapInfo.m_Invert ? -1.0f : 1.0f));

                    // While a lock is active, the three hold timers are neither increased nor
                    // reset; only the lock timer counts down.
                    if (!m_InputInfos[v_ControllerID].IsPressLocked)
                    {
                        bool v_AcceptButton = v_CustomJoystick.GetButton(GetJoystickMap(v_CustomJoystick).GetIDByAction(ACTION));
                        bool v_CancelButton = v_CustomJoystick.GetButton(GetJoystickMap(v_CustomJoystick).GetIDByAction(CANCEL));
                        bool v_LeaveButton = v_CustomJoystick.GetButton(GetJoystickMap(v_CustomJoystick).GetIDByAction(LEAVE));

                        // Accept accumulates unscaled time, so it keeps counting while
                        // Time.timeScale is 0; holding Leave together with Action stops it. In
                        // this branch, unlike the player branch below, accumulating Accept also
                        // clears Leave.
                        if (v_AcceptButton && !v_LeaveButton)
                        {
                            m_InputInfos[v_ControllerID].IncreaseAcceptPressTime(Time.unscaledDeltaTime);
                            m_InputInfos[v_ControllerID].ResetLeavePressTime();
                        }
                        else if (m_InputInfos[v_ControllerID].AcceptPressTime > 0.0f)
                        {
                            m_InputInfos[v_ControllerID].ResetAcceptPressTime();
                        }

                        // Cancel counts only when it is pressed alone among the three buttons, and
                        // in this branch it clears the other two timers.
                        if (v_CancelButton && !v_AcceptButton && !v_LeaveButton)
                        {

                            m_InputInfos[v_ControllerID].IncreaseCancelPressTime(Time.unscaledDeltaTime);
                            m_InputInfos[v_ControllerID].ResetAcceptPressTime();
                            m_InputInfos[v_ControllerID].ResetLeavePressTime();

                        }
                        else if (m_InputInfos[v_ControllerID].CancelPressTime > 0.0f)
                        {
                            m_InputInfos[v_ControllerID].ResetCancelPressTime();
                        }

                        // Leave counts unless Action is also held; Cancel does not block it. For
                        // example, Leave held for 90 frames at 1/60 s reaches 1.5 s, a normalized
                        // value of 1.
                        if (v_LeaveButton && !v_AcceptButton)
                        {
                            m_InputInfos[v_ControllerID].IncreaseLeavePressTime(Time.unscaledDeltaTime);
                            m_InputInfos[v_ControllerID].ResetAcceptPressTime();

                        }
                        else if (m_InputInfos[v_ControllerID].LeavePressTime > 0.0f)
                        {
                            m_InputInfos[v_ControllerID].ResetLeavePressTime();
                        }
                    }
                    else
                    {
                        // Counts the lock down; once the timer reaches 0 or below, IsPressLocked
                        // turns false and the hold timers resume on the next frame.
                        m_InputInfos[v_ControllerID].UpdateLockPressTime(Time.unscaledDeltaTime);
                    }
                }
                else
                {
                    // Player branch: the same rules decide which timer counts, but counting one
                    // timer does not clear the others.
                    var v_Player = ReInput.players.GetPlayer(v_ControllerID);
                    m_InputInfos[v_ControllerID].SetAxisX(v_Player.GetAxisRaw(AXISX));
                    m_InputInfos[v_ControllerID].SetAxisY(v_Player.GetAxisRaw(AXISY));

                    if (!m_InputInfos[v_ControllerID].IsPressLocked)
                    {
                        bool v_AcceptButton = v_Player.GetButton(ACTION);
                        bool v_CancelButton = v_Player.GetButton(CANCEL);
                        bool v_LeaveButton = v_Player.GetButton(LEAVE);

                        if (v_AcceptButton && !v_LeaveButton)
                        {
                            m_InputInfos[v_ControllerID].IncreaseAcceptPressTime(Time.unscaledDeltaTime);
                        }
                        else if (m_InputInfos[v_ControllerID].AcceptPressTime > 0.0f)
                        {
                            m_InputInfos[v_ControllerID].ResetAcceptPressTime();
                        }

                        if (v_CancelButton && !v_AcceptButton && !v_LeaveButton)
                        {

                            m_InputInfos[v_ControllerID].IncreaseCancelPressTime(Time.unscaledDeltaTime);
                        }
                        else if (m_InputInfos[v_ControllerID].CancelPressTime > 0.0f)
                        {
                            m_InputInfos[v_ControllerID].ResetCancelPressTime();
                        }


                        if (v_LeaveButton && !v_AcceptButton)
                        {
                            m_InputInfos[v_ControllerID].IncreaseLeavePressTime(Time.unscaledDeltaTime);
                        }
                        else if (m_InputInfos[v_ControllerID].LeavePressTime > 0.0f)
                        {
                            m_InputInfos[v_ControllerID].ResetLeavePressTime();
                        }
                    }
                    else
                    {
                        m_InputInfos[v_ControllerID].UpdateLockPressTime(Time.unscaledDeltaTime);

                    }
                }

                // Directions are checked in the order Down, Left, Right, Up, and only the first
                // hit fires. A diagonal that crosses two thresholds in the same frame therefore
                // reports only the earlier direction in that order.
                if (m_OnAxisDown != null)
                {
                    if (m_InputInfos[v_ControllerID].GetAxisDown(InputDirection.Down))
                    {
                        m_OnAxisDown(InputDirection.Down, v_ControllerID);
                    }
                    else if (m_InputInfos[v_ControllerID].GetAxisDown(InputDirection.Left))
                    {
                        m_OnAxisDown(InputDirection.Left, v_ControllerID);
                    }
                    else if (m_InputInfos[v_ControllerID].GetAxisDown(InputDirection.Right))
                    {
                        m_OnAxisDown(InputDirection.Right, v_ControllerID);
                    }
                    else if (m_InputInfos[v_ControllerID].GetAxisDown(InputDirection.Up))
                    {
                        m_OnAxisDown(InputDirection.Up, v_ControllerID);
                    }
                }
            }

        }

        /// <summary>
        /// Freezes the hold timers for this controller for i_Time seconds of unscaled time; the
        /// timers keep their current values rather than resetting. There is no range check on the
        /// ID.
        /// </summary>
        public static void LockPressTime(int i_ControllerID, float i_Time = MENU_PRESS_TIME)
        {
            m_InputInfos[i_ControllerID].LockPressTime(i_Time);
        }

        /// <summary>
        /// Chooses the map from the joystick's hardware name. A GAMECUBE_DEVICE_NAME prefix or an
        /// exact KIWITATA_GAMEPAD match gives m_StaticGameCubeData; an exact KIWITATA_N64_GAMEPAD
        /// match gives m_StaticN64Data; a null joystick or any other name gives
        /// m_StaticDefaultCustomData.
        /// </summary>
        private static CustomJoystickMap GetJoystickMap(Rewired.Joystick i_Joystick)
        {
            if (i_Joystick == null)
            {
                return m_StaticDefaultCustomData;
            }

            if (i_Joystick.hardwareName.StartsWith(GAMECUBE_DEVICE_NAME) || i_Joystick.hardwareName == KIWITATA_GAMEPAD)
            {
                return m_StaticGameCubeData;
            }
            else if(i_Joystick.hardwareName == KIWITATA_N64_GAMEPAD)
            {
                return m_StaticN64Data;
            }

            return m_StaticDefaultCustomData;
        }

        /// <summary>
        /// True when the hardware type GUID differs from new Guid().
        /// </summary>
        private static bool IsRecognized(Rewired.Joystick i_Joystick)
        {
            return !i_Joystick.hardwareTypeGuid.Equals(new Guid());
        }

        /// <summary>
        /// Returns the joystick at this index only when IsRecognized is false for it. In every
        /// other case, including indices at or past the joystick count, it returns null and callers
        /// take the Rewired player path. Joystick and player indices are treated as the same
        /// numbers here, so joystick i stands for controller i.
        /// </summary>
        private static Joystick GetCustomJoystickByID(int i_ID)
        {
            if (i_ID < ReInput.controllers.Joysticks.Count)
            {
                if (!IsRecognized(ReInput.controllers.Joysticks[i_ID]))
                {
                    return ReInput.controllers.Joysticks[i_ID];
                }
            }

            return null;
        }

        /// <summary>
        /// Classifies by the name from GetJoystickNameByID. With i_IncludeGeneric the test works by
        /// exclusion: any name that does not contain the substring (compared in lower case) and is
        /// not "Keyboard" counts. Without it, only names that start with the prefix count. An
        /// out-of-range ID yields "Keyboard", so it never counts in either mode.
        /// </summary>
        public static bool IsPS4Controller(int i_ControllerID, bool i_IncludeGeneric = false)
        {
            bool _;
            string v_DeviceName = GetJoystickNameByID(i_ControllerID, out _);

            if (i_IncludeGeneric)
            {
                return !v_DeviceName.ToLower().Contains("xbox") && !v_DeviceName.Equals("Keyboard");
            }

            return v_DeviceName.StartsWith("Sony");
        }

        /// <summary>
        /// -1 and any ID at or past the joystick count map to "Keyboard", with i_HasJoysticks
        /// false. Otherwise the method returns the joystick's Rewired name and sets i_HasJoysticks
        /// when the joystick has at least one 2D axis.
        /// </summary>
        public static string GetJoystickNameByID(int i_ControllerID, out bool i_HasJoysticks)
        {
            i_HasJoysticks = false;

            if (i_ControllerID == -1 || i_ControllerID >= ReInput.controllers.joystickCount)
            {
                return "Keyboard";
            }

            Joystick v_CustomJoystick = ReInput.controllers.Joysticks[i_ControllerID];

            i_HasJoysticks = v_CustomJoystick.axis2DCount > 0;

            return v_CustomJoystick.name;
        }

        /// <summary>
        /// Clears the Accept and Cancel hold times in every slot; Leave times and active locks are
        /// left as they are.
        /// </summary>
        public static void ResetButtonPressTime()
        {
            for (int i = 0; i < m_InputInfos.Length; i++)
            {
                m_InputInfos[i].ResetAcceptPressTime();
                m_InputInfos[i].ResetCancelPressTime();
            }
        }

        /// <summary>
        /// Reads Rewired's global XInput flag; the two methods below write it, which affects all
        /// controllers.
        /// </summary>
        public static bool IsXInput => ReInput.configuration.useXInput;

        public static void SetXInput(bool i_Value)
        {
            ReInput.configuration.useXInput = i_Value;
        }

        public static void ToggleXInput()
        {
            ReInput.configuration.useXInput = !ReInput.configuration.useXInput;
        }

        /// <summary>
        /// Per-controller state. It is a struct stored in an array, so calls made through
        /// m_InputInfos[i] change the stored element, whereas copying an element to a local and
        /// changing that copy would lose the change.
        /// </summary>
        private struct InputInfo
        {
            /// <summary>
            /// A new or zeroed slot has m_LockPressTimer at 0, so it starts unlocked.
            /// </summary>
            public bool IsPressLocked => m_LockPressTimer > 0.0f;

            float m_AxisX;
            float m_PreviousAxisX;
            float m_AxisY;
            float m_PreviousAxisY;

            float m_AcceptButtonPressTime;
            float m_CancelButtonPressTime;
            float m_LeaveButtonPressTime;

            float m_LockPressTimer;

            public void SetAxisX(float i_ValueX)
            {
                m_PreviousAxisX = m_AxisX;
                m_AxisX = i_ValueX;
            }

            public void SetAxisY(float i_ValueY)
            {
                m_PreviousAxisY = m_AxisY;
                m_AxisY = i_ValueY;
            }

            /// <summary>
            /// Overwrites only the previous values, which changes what the next GetAxisDown sees
            /// without touching the current reading.
            /// </summary>
            public void SetPreviousValue(float i_ValueX, float i_ValueY)
            {
                m_PreviousAxisX = i_ValueX;
                m_PreviousAxisY = i_ValueY;
            }

            /// <summary>
            /// An edge fires when the previous value was inside the threshold and the current one
            /// is past it. For Down: previous -0.5 and current -0.8 give true; on the next frame
            /// the previous value is -0.8, so the result stays false until the stick returns inside
            /// -0.75.
            /// </summary>
            public bool GetAxisDown(InputDirection i_Direction)
            {
                switch (i_Direction)
                {
                    case InputDirection.Down:
                        return m_PreviousAxisY >= -DEAD_ZONE_VALUE && m_AxisY < -DEAD_ZONE_VALUE;
                    case InputDirection.Left:
                        return m_PreviousAxisX >= -DEAD_ZONE_VALUE && m_AxisX < -DEAD_ZONE_VALUE;
                    case InputDirection.Right:
                        return m_PreviousAxisX <= DEAD_ZONE_VALUE && m_AxisX > DEAD_ZONE_VALUE;
                    case InputDirection.Up:
                        return m_PreviousAxisY <= DEAD_ZONE_VALUE && m_AxisY > DEAD_ZONE_VALUE;
                    default:
                        return false;
                }
            }

            public float AcceptPressTime => m_AcceptButtonPressTime;
            public void IncreaseAcceptPressTime(float i_Value)
            {
                m_AcceptButtonPressTime += i_Value;
            }

            public void ResetAcceptPressTime()
            {
                m_AcceptButtonPressTime = 0.0f;
            }

            public float CancelPressTime => m_CancelButtonPressTime;
            public void IncreaseCancelPressTime(float i_Value)
            {
                m_CancelButtonPressTime += i_Value;
            }

            public void ResetCancelPressTime()
            {
                m_CancelButtonPressTime = 0.0f;
            }

            public float LeavePressTime => m_LeaveButtonPressTime;

            public void IncreaseLeavePressTime(float i_Value)
            {
                m_LeaveButtonPressTime += i_Value;
            }

            public void ResetLeavePressTime()
            {
                m_LeaveButtonPressTime = 0.0f;
            }

            /// <summary>
            /// Sets the timer rather than adding to it, so a second call replaces any remaining
            /// lock time.
            /// </summary>
            public void LockPressTime(float i_Time)
            {
                m_LockPressTimer = i_Time;
            }

            public void UpdateLockPressTime(float i_DeltaTime)
            {
                m_LockPressTimer -= i_DeltaTime;
            }
        }
    }
}
