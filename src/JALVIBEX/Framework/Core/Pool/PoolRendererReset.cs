using UnityEngine;

// Puts the renderers of a pooled object back as they were set up when it goes back to its pool.
public class PoolRendererReset : MonoBehaviour
{
    private Renderer[]  m_Renderers;
    private bool[]      m_Enabled;
    private Material[]  m_Materials;

    private void Awake()
    {
        LockSetup();
    }

    // The renderers as they are now become the state to come back to.
    public void LockSetup()
    {
        m_Renderers = GetComponentsInChildren<Renderer>(true);
        m_Enabled = new bool[m_Renderers.Length];
        m_Materials = new Material[m_Renderers.Length];
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            m_Enabled[i] = m_Renderers[i].enabled;
            m_Materials[i] = m_Renderers[i].sharedMaterial;
        }
    }

    public void ResetRenderers()
    {
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            if (m_Renderers[i] == null)
                continue;

            m_Renderers[i].enabled = m_Enabled[i];
            m_Renderers[i].sharedMaterial = m_Materials[i];
        }
    }
}
