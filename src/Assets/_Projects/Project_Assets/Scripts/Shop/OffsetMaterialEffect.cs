using UnityEngine;

//Scrolls the texture of this object's material, for the shop colours that move
public class OffsetMaterialEffect : MonoBehaviour
{
    private Vector2 m_Speed;
    private Renderer m_Renderer;

    public void Setup(float i_SpeedX, float i_SpeedY)
    {
        m_Speed = new Vector2(i_SpeedX, i_SpeedY);
        m_Renderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        if (m_Renderer == null)
        {
            return;
        }

        Vector2 offset = m_Renderer.material.mainTextureOffset + m_Speed * Time.deltaTime;
        offset.x %= 1f;
        offset.y %= 1f;
        m_Renderer.material.mainTextureOffset = offset;
    }
}
