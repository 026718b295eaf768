/*
 * Shows one room of the online room list as a button. Setup stores the room name and password,
 * fills the host name and a count such as "3/8", shows the lock marker only when a password is
 * set, and lets the button be clicked only for open rooms. A click, or a direct Join call, then
 * asks OnlineManager to join with the stored name and password. Awake must run before Setup,
 * because Setup uses the button that Awake fetches.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnlineRoomElement : MonoBehaviour
{
    private const int MAX_PLAYERS = 8;

    private readonly int SELECTED_HASH = Animator.StringToHash("Selected");
    private readonly int UNSELECTED_HASH = Animator.StringToHash("Unselected");

    [Header("Online Room Element")]
    [SerializeField] private TextMeshProUGUI m_HostNameLabel = null;
    [SerializeField] private TextMeshProUGUI m_PlayersLabel = null;
    [SerializeField] private GameObject m_PasswordGO = null;

    private string m_RoomName;
    private string m_Password;
    private Button m_Button;
    private RectTransform m_RectTransform;

    public RectTransform RT { get { return m_RectTransform; } }

    private void Awake()
    {
        m_RectTransform = GetComponent<RectTransform>();
        m_Button = GetComponent<Button>();
        m_Button.onClick.AddListener(Join);
    }

    public void Setup(string i_HostName, string i_RoomName, int i_TotalPlayers, string i_Password, bool i_IsOpen)
    {
        m_RoomName = i_RoomName;
        m_Password = i_Password;

        LocalizationManager.LocalizeCustom(m_HostNameLabel, i_HostName);
        LocalizationManager.LocalizeCustom(m_PlayersLabel, i_TotalPlayers + "/" + MAX_PLAYERS);
        m_PasswordGO.SetActive(!string.IsNullOrEmpty(i_Password));
        m_Button.interactable = i_IsOpen;
    }

    public void Select(bool i_Selected)
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
            animator.SetTrigger(i_Selected ? SELECTED_HASH : UNSELECTED_HASH);
    }

    public void Join()
    {
        OnlineJoinWindow window = Singleton<WindowManager>.Instance.GetWindow(WindowID.OnlineJoinWindow) as OnlineJoinWindow;
        // When no join window is found, only the button's state decides; when one exists, it must
        // also report CanJoinRoom.
        if (m_Button.interactable && (window == null || window.CanJoinRoom))
            OnlineManager.JoinRoom(m_RoomName, m_Password);
    }
}
