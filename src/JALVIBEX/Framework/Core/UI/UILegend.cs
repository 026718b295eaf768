using JALVIBEX.Input;
using TMPro;
using UnityEngine;

// The button legend at the bottom of a window, showing the icons of the controller that navigates it.
public class UILegend : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_CancelLabel;
    [SerializeField]
    private TextMeshProUGUI m_HorizontalNavigationLabel;
    [SerializeField]
    private GameObject      m_KeyboardIcons;
    [SerializeField]
    private GameObject      m_GamepadIcons;

    public TextMeshProUGUI  CancelLabel { get { return m_CancelLabel; } }
    public TextMeshProUGUI  HorizontalNavigationLabel { get { return m_HorizontalNavigationLabel; } }

    public void Setup(int i_ControllerID)
    {
        bool isKeyboard = i_ControllerID >= 0 && InputHelper.IsKeyboard(i_ControllerID);
        m_KeyboardIcons.SetActive(isKeyboard);
        m_GamepadIcons.SetActive(!isKeyboard);

        // The labels in the current language.
        if (LocalizationManager.IsInitialized)
        {
            LocalizedText[] texts = GetComponentsInChildren<LocalizedText>(true);
            for (int i = 0; i < texts.Length; i++)
                texts[i].Localize();
        }
    }
}
