using UnityEngine;

// Marks on the ground where a weather event is about to land: it grows until the event lands, then goes away.
public class Shadow : MonoBehaviour
{
    private float m_ScaleTime;
    private float m_Timer;

    public static Shadow Create(Vector3 i_Position)
    {
        GameObject shadow = new GameObject("Shadow");
        shadow.transform.position = i_Position;
        return shadow.AddComponent<Shadow>();
    }

    public void Setup(float i_ScaleTime, float i_DespawnDelay)
    {
        m_ScaleTime = i_ScaleTime;
        m_Timer = 0f;
        transform.localScale = Vector3.zero;
        Destroy(gameObject, i_ScaleTime + Mathf.Max(0f, i_DespawnDelay));
    }

    private void Update()
    {
        m_Timer += Time.deltaTime;
        transform.localScale = Vector3.one * Mathf.Clamp01(m_Timer / m_ScaleTime);
    }
}
