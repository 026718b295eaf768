/*
 * Collects a five-digit numeric code, used either to create or to enter a room password. Setup
 * connects each child Button's click to OnDigitClick with that button's child index: index 10
 * removes the last digit, 11 accepts and closes, and any other index is appended while under five
 * digits. UpdatePassword shows the code padded with dashes and enables accept only at five digits.
 * OnFadeOutDone passes the code to OnlineManager only when accept was pressed.
 */
using JALVIBEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PasswordWindow : BaseNavigationWindow
{
	private const int MAX_DIGIT = 5;

	[Header("Password Window")]
	[SerializeField] private TextMeshProUGUI m_5DigitLabel;
	[SerializeField] private Button m_AcceptButton;

	[Header("Localization")]
	[SerializeField] private TextMeshProUGUI m_TitleLabel;
	[SerializeField] private TextMeshProUGUI m_5DigitDescription;

	private bool m_PasswordEntered = false;
	private string m_Password = "";
	private Button[] m_DigitButtons;

	protected override bool NavigateWithMasterOnly { get { return false; } }

	public void Setup(int i_ControllerID, bool i_IsCreate)
	{
		base.Setup(i_ControllerID);

		LocalizationManager.Localize(m_TitleLabel, i_IsCreate ? LocID.Online_CreatePassword : LocID.Online_EnterPassword);
		LocalizationManager.Localize(m_5DigitDescription, i_IsCreate ? LocID.Online_CreatePassword_Description : LocID.Online_EnterPassword_Description);

		// Child order fixes each button's index, so the digits, remove and accept buttons must sit
		// in that order in the hierarchy.
		m_DigitButtons = GetComponentsInChildren<Button>();
		for (int i = 0; i < m_DigitButtons.Length; i++)
		{
			SetButtonOnClickAnswer(m_DigitButtons[i], i);
		}

		UpdatePassword();
	}

	private void SetButtonOnClickAnswer(Button i_Button, int i_Index)
	{
		i_Button.onClick.AddListener(() =>
		{
			OnDigitClick(i_Index);
		});
	}

	private void UpdatePassword()
	{
		string passwordString = m_Password;
		// For example, "12" is shown as "12---".
		int digitNotFilled = MAX_DIGIT - passwordString.Length;
		for (int i = 0; i < digitNotFilled; ++i)
		{
			passwordString += "-";
		}
		m_5DigitLabel.text = passwordString;
		EnableAcceptButton(m_Password.Length >= MAX_DIGIT);
	}

	private void OnDigitClick(int i_Index)
	{
		if (i_Index == 10)//remove
		{
			if (m_Password.Length > 0)
			{
				m_Password = m_Password.Remove(m_Password.Length - 1);
				UpdatePassword();
			}
		}
		else if (i_Index == 11)//accept
		{
			// Without this flag, closing the window does not submit the code.
			m_PasswordEntered = true;
			Close();
		}
		else if (m_Password.Length < MAX_DIGIT)
		{
			m_Password += i_Index;
			UpdatePassword();
		}
	}

	private void EnableAcceptButton(bool i_Enable)
	{
		// Each branch runs only when interactable changes. Enabling moves focus to accept, and
		// disabling plays the disabled animation.
		if (i_Enable)
		{
			if (!m_AcceptButton.interactable)
			{
				m_AcceptButton.interactable = true;
				SetSelectedGameObject(m_AcceptButton.gameObject);
			}
		}
		else
		{
			if (m_AcceptButton.interactable)
			{
				m_AcceptButton.interactable = false;
				m_AcceptButton.GetComponent<Animator>().SetTrigger(DISABLED_HASH);
			}
		}
	}

	protected override void OnFadeOutDone()
	{
		if (m_PasswordEntered)
			OnlineManager.OnPasswordEntered(m_Password);

		base.OnFadeOutDone();
	}
}
