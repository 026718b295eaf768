using TMPro;
using UnityEngine;

// A text that pops in the world (score, feedback) and goes away after its life time.
public class TextController : MonoBehaviour
{
    private const string TEXT_PATH = "UI/FloatingText";
    private const string BONUS_TEXT_PATH = "UI/FloatingText_Bonus";
    private const string BALL_2X_PATH = "UI/FloatingText_Ball2X";

    [SerializeField]
    private float m_LifeTime = 1.5f;

    // i_LifeTime below 0 keeps the prefab's life time; the text takes the feedback material of i_Color.
    public static T Create<T>(string i_Text, Vector3 i_Position, float i_LifeTime, AT.GlobalColors i_Color, bool i_IsBonus) where T : TMP_Text
    {
        T text = Spawn<T>(i_IsBonus ? BONUS_TEXT_PATH : TEXT_PATH, i_Position, i_LifeTime);
        text.text = i_Text;

        UIData materials = UIData.Load<UIData>(UIID.FeedbackMaterials);
        Material material = materials.GetMaterialAt((int)i_Color);
        if (material != null)
            text.fontSharedMaterial = material;
        UIData.Unload(materials);

        return text;
    }

    public static T CreateBall2X<T>(Vector3 i_Position) where T : TMP_Text
    {
        return Spawn<T>(BALL_2X_PATH, i_Position, -1f);
    }

    private static T Spawn<T>(string i_Path, Vector3 i_Position, float i_LifeTime) where T : TMP_Text
    {
        GameObject textGO = Instantiate(Resources.Load<GameObject>(i_Path), i_Position, Quaternion.identity);
        TextController controller = textGO.GetComponent<TextController>();
        Destroy(textGO, i_LifeTime >= 0f ? i_LifeTime : controller.m_LifeTime);
        return textGO.GetComponentInChildren<T>();
    }
}
