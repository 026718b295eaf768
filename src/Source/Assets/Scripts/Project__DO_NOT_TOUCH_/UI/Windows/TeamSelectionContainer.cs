/*
 * Drives one player or CPU tile on the side-selection screen. Setup labels and colours it and
 * stores the PlayerID used to find it. AssignTeam slides or snaps it to a given world X and sets
 * the Animator's Position to -1 for blue, 0 for none or 1 for red. The Animator is turned off for
 * CPU tiles.
 */
using System.Collections;
using JALVIBEX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <inheritdoc/>
public class TeamSelectionContainer : MonoBehaviour
{
	#region Data Members

	private const float ANIMATION_TIME = 0.15f;
	/// <summary>
	/// Ease-in-out from 0 to 1, shared by all tiles.
	/// </summary>
	private static AnimationCurve SmoothCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	[SerializeField]
	private TextMeshProUGUI m_Label = null;

	[SerializeField]
	private Image m_Image = null;

	[SerializeField]
	private GameObject m_LeftArrow = null;

	[SerializeField]
	private GameObject m_RightArrow = null;

	#region Anim

	private readonly int POSITION_HASH = Animator.StringToHash("Position");

	#endregion

	/// <summary>
	/// Last Position value, so the arrow sound plays only when the side actually changes.
	/// </summary>
	private int m_PreviousPosition = 0;
	private int m_PlayerIndex = 0;

	public int PlayerIndex
	{
		get { return m_PlayerIndex; }
	}

	private Animator m_Animator = null;

	#endregion

	#region Methods

	private void Awake()
	{
		m_Animator = GetComponent<Animator>();
	}

	public void Setup(int i_Index, int i_ColorScheme, bool i_IsHuman, UIData i_ControllerData)
	{
		m_PlayerIndex = i_Index;

		string playerIndex = (i_Index + 1).ToString();
		if (i_IsHuman)
		{
			LocalizationManager.Localize(m_Label, LocID.UI_PlayerLetter, playerIndex.ToString());
		}
		else
		{
			LocalizationManager.Localize(m_Label, LocID.UI_CPU, (i_Index + 1).ToString());
			// CPU tiles have their Animator turned off, so later Position changes don't animate
			// them.
			m_Animator.enabled = false;
		}

		m_Label.color = AT.ColorScheme.GetColor(i_ColorScheme);
		m_Image.sprite = i_ControllerData.GetSpriteAt(i_ColorScheme);
	}

	public void DisableArrows()
	{
		m_Animator.enabled = false;
		m_LeftArrow.SetActive(false);
		m_RightArrow.SetActive(false);
	}

	public void AssignTeam(TeamID i_TeamID, float i_PosX, bool i_PlayAnim = false, bool i_PlaySound = true)
	{
		if (i_PlayAnim)
		{
			StartCoroutine(PlayAnimation(transform.position.x, i_PosX));
		}
		else
		{
			Vector3 rectPos = transform.position;
			rectPos.x = i_PosX;
			transform.position = rectPos;
		}

		int position = 0;
		switch (i_TeamID)
		{
			case TeamID.Blue:
				position = -1;
				break;
			case TeamID.Red:
				position = 1;
				break;
		}

		if (m_PreviousPosition != position && i_PlaySound)
		{
			WwiseManager.Play(SoundID.ui_menu_arrow_small);
		}
		m_PreviousPosition = position;
		m_Animator.SetInteger(POSITION_HASH, position);
	}

	/// <summary>
	/// Moves from i_SourceX to i_TargetX over about ANIMATION_TIME seconds: at 60 fps, each frame
	/// adds about 0.0167 / 0.15, roughly 0.11, so the move takes about 9 frames. Y and Z keep the
	/// values they had when it started.
	/// </summary>
	private IEnumerator PlayAnimation(float i_SourceX, float i_TargetX)
	{
		float lerpValue = 0f;

		// Setup initial position
		Vector3 newPos = transform.position;

		while (lerpValue < 1f)
		{
			newPos.x = Mathf.Lerp(i_SourceX, i_TargetX, SmoothCurve.Evaluate(lerpValue));
			transform.position = newPos;

			yield return ProjectUtils.WaitFrame;

			lerpValue += Time.deltaTime / ANIMATION_TIME;
		}

		// Just to make sure we finish at the right position.
		newPos.x = i_TargetX;
		transform.position = newPos;
		yield return null;
	}

	#endregion
}
