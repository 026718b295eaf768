/*
 * Keeps a set of tinted renderers just above a target. Setup gives the target and colours and
 * places it at once. LateUpdate then places it again each frame, after the target has moved. With
 * no target it stays where it is.
 */
using UnityEngine;

//The coloured ring under a player's feet, following it around
public class Indicator : MonoBehaviour
{
    [SerializeField] private Renderer[] m_MainRenderers = new Renderer[0];
    [SerializeField] private Renderer[] m_SecondaryRenderers = new Renderer[0];
    [SerializeField] private float m_HeightOffset = 0.05f;

    private Transform m_Target;

    public void Setup(Transform i_Target, Color i_Color, Color i_SecondaryColor)
    {
        m_Target = i_Target;

        for (int i = 0; i < m_MainRenderers.Length; i++)
        {
            m_MainRenderers[i].material.color = i_Color;
        }

        for (int i = 0; i < m_SecondaryRenderers.Length; i++)
        {
            m_SecondaryRenderers[i].material.color = i_SecondaryColor;
        }

        Follow();
    }

    private void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        if (m_Target == null)
        {
            return;
        }

        // With the default offset of 0.05, a target at height 1 puts the indicator at 1.05.
        transform.position = m_Target.position + Vector3.up * m_HeightOffset;
    }
}
