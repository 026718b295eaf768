/*
 * Shows one accessory icon, holds its ID and alternate-colour flag for callers to read, and shows
 * the equipped state through the Animator's Equipped bool.
 */
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;

public class AccessoryIconElement : MonoBehaviour
{
    [SerializeField]
    Image   m_IconIMG;

    private bool    m_IsAlternateColor;
    private int     m_ID;
    private readonly int            EQUIPPED_HASH          = Animator.StringToHash("Equipped");
    private Animator                m_Animator;
    public bool IsAlternateColor { get { return m_IsAlternateColor; } }
    public int      ID { get { return m_ID; } }

    /// <summary>
    /// Setup must run before SetEquipped, because this is the only place the Animator is fetched
    /// and cached.
    /// </summary>
    public void     Setup(Sprite i_Icon, int i_ID, bool i_IsAlternateColor)
    {
        m_Animator = GetComponent<Animator>();          
        m_IconIMG.sprite = i_Icon;
        m_ID = i_ID;
        m_IsAlternateColor = i_IsAlternateColor;        
    }

    public void SetEquipped(bool i_Equipped)
    {
        m_Animator.SetBool(EQUIPPED_HASH, i_Equipped);
    }
}
