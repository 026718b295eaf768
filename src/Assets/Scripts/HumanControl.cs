/*
 * Turns one controller's input into a player's movement and buttons; until Setup gives an index of
 * 0 or more, every query returns zero or false.
 */
using JALVIBEX.Input;
using UnityEngine;

public class HumanControl : BaseControl
{
    private int m_ControllerID = -1;
    private bool m_BlowCancelled;

    public int ControllerID => m_ControllerID;

    public override Vector3 Direction
    {
        get
        {
            if (m_ControllerID < 0)
            {
                return Vector3.zero;
            }

            Vector3 direction = new Vector3(InputHelper.GetAxisX(m_ControllerID), 0f, InputHelper.GetAxisY(m_ControllerID));
            // A diagonal input such as (1, 0, 1), of length about 1.41, is scaled to length 1.
            return Vector3.ClampMagnitude(direction, 1f);
        }
    }

    public override bool GetBlowButton
    {
        get
        {
            if (m_ControllerID < 0)
            {
                return false;
            }

            bool isHeld = InputHelper.GetAction(m_ControllerID);

            //A cancelled blow stays off until the button is let go
            if (m_BlowCancelled)
            {
                if (isHeld)
                {
                    return false;
                }

                // The cancel lifts only on a read that sees the button released, so holding it
                // through a cancel never restarts a blow.
                m_BlowCancelled = false;
            }

            return isHeld;
        }
    }

    public override bool GetDashButtonDown
    {
        get { return m_ControllerID >= 0 && InputHelper.GetDashDown(m_ControllerID); }
    }

    public override bool GetTauntButtonDown
    {
        get { return m_ControllerID >= 0 && InputHelper.GetTauntDown(m_ControllerID); }
    }

    public void Setup(int i_ControllerID)
    {
        m_ControllerID = i_ControllerID;
        // Setting a controller also drops any cancel still pending.
        m_BlowCancelled = false;
    }

    public override void CancelBlow()
    {
        m_BlowCancelled = true;
    }
}
