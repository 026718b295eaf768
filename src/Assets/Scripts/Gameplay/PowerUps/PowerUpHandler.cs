/*
 * Holds at most one power-up. Receiving a power-up first ends the current one. Apply hands the
 * multiplier to the player's speed or to the Blow's force or range. Ending a power-up applies 1 to
 * the same type. Update counts down in scaled time and ends the power-up at zero, and the icon
 * renderer shows the current power-up's sprite while visible.
 */
using UnityEngine;

//The power-up a player holds: one at a time, boosting its speed, blow force or blow range until it runs out
public class PowerUpHandler : MonoBehaviour
{
    [SerializeField] private SpriteRenderer m_IconRenderer = null;

    private bool m_IsVisible = true;
    private float m_Timer;
    private PowerUpData m_Current;

    private JALVIBEX.Player m_Player;
    private Blow m_Blow;

    private void Awake()
    {
        m_Player = GetComponent<JALVIBEX.Player>();
        m_Blow = GetComponent<Blow>();

        // No power-up is held yet, so this clears and hides the icon.
        UpdateIcon();
    }

    private void Update()
    {
        if (m_Current == null)
        {
            return;
        }

        m_Timer -= Time.deltaTime;
        if (m_Timer <= 0f)
        {
            StopCurrent();
        }
    }

    public void ReceivePowerUp(PowerUpData i_Data)
    {
        if (i_Data == null)
        {
            return;
        }

        // Resets the old type first: after SpeedUp then ForceUp, speed goes back to 1 rather than
        // staying boosted.
        StopCurrent();

        m_Current = i_Data;
        // The full duration restarts on each pickup, even one of the same type.
        m_Timer = i_Data.m_Duration;
        Apply(i_Data.m_Type, i_Data.m_Multiplier);

        if (!string.IsNullOrEmpty(i_Data.m_PickupSound))
        {
            WwiseManager.Play(i_Data.m_PickupSound, gameObject);
        }

        UpdateIcon();
    }

    public bool HasPowerUp(PowerUpData.PowerUpType i_Type)
    {
        return m_Current != null && m_Current.m_Type == i_Type;
    }

    public void StopCurrent()
    {
        if (m_Current == null)
        {
            return;
        }

        // Applying 1 sets the boosted value back to its base.
        Apply(m_Current.m_Type, 1f);
        m_Current = null;
        m_Timer = 0f;

        UpdateIcon();
    }

    public void SetVisible(bool i_IsVisible)
    {
        m_IsVisible = i_IsVisible;
        UpdateIcon();
    }

    private void Apply(PowerUpData.PowerUpType i_Type, float i_Multiplier)
    {
        switch (i_Type)
        {
            case PowerUpData.PowerUpType.SpeedUp:
                if (m_Player != null)
                {
                    m_Player.SetSpeedMultiplier(i_Multiplier);
                }
                break;
            case PowerUpData.PowerUpType.ForceUp:
                if (m_Blow != null)
                {
                    m_Blow.ForceMultiplier = i_Multiplier;
                }
                break;
            case PowerUpData.PowerUpType.RangeUp:
                if (m_Blow != null)
                {
                    m_Blow.RangeMultiplier = i_Multiplier;
                }
                break;
        }
    }

    private void UpdateIcon()
    {
        if (m_IconRenderer == null)
        {
            return;
        }

        m_IconRenderer.sprite = m_Current != null ? m_Current.m_Icon : null;
        // The icon is hidden when nothing is held or after SetVisible(false). Its sprite is still
        // kept current while hidden.
        m_IconRenderer.enabled = m_IsVisible && m_Current != null;
    }
}
