/*
 * UI panel for one credits group. Setup localizes the group title and spawns one text label per
 * backer name under the panel's own RectTransform. The height and position accessors let the
 * credits window stack panels one below another.
 */
using TMPro;
using UnityEngine;

public class BackerGroupPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_BackerGroupLabel;
    [SerializeField]
    private GameObject m_SingleBackerPrefab;

    private RectTransform m_RectTransform;

    public float Height { get { return m_RectTransform.sizeDelta.y; } }
    public Vector2 AnchoredPosition { get { return m_RectTransform.anchoredPosition; } }
    public RectTransform RT { get { return m_RectTransform; } }

    public void Setup(LocID i_GroupTitle, string[] i_Backers)
    {
        // The RectTransform is cached only here, so Height, AnchoredPosition, RT and SetPosition
        // all need Setup to run first.
        m_RectTransform = GetComponent<RectTransform>();
        LocalizationManager.Localize(m_BackerGroupLabel, i_GroupTitle);

        // An empty name array produces a panel that shows only its title.
        foreach (string backerName in i_Backers)
        {
            TextMeshProUGUI backerLabel = Instantiate(m_SingleBackerPrefab, m_RectTransform).GetComponent<TextMeshProUGUI>();
            backerLabel.text = backerName;
        }
    }

    public void SetPosition(Vector2 i_Position)
    {
        m_RectTransform.anchoredPosition = i_Position;
    }
}
