/*
 * Drives the animation of one minigame icon in tournament progress. Setup must run first, because
 * it caches the Animator and puts the minigame sprite on both the main image and the effect image.
 * PlayActive and PlayDone each pick between the normal trigger and its "Direct" version, then hand
 * off to PlayAnimation. PlayAnimation fires the trigger at once, or after a delay through a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALVIBEX.UI;
using JALVIBEX.UI.BD;

public class TournamentMGProgressPanel : MonoBehaviour 
{
	#region members
	/// <summary>
	/// Trigger names are hashed once per instance, so each call passes an int instead of a string.
	/// </summary>
	private readonly int ACTIVE_HASH = Animator.StringToHash("Active");
	private readonly int DIRECT_ACTIVE_HASH = Animator.StringToHash("DirectActive");
	
	private readonly int DONE_HASH = Animator.StringToHash("Done");
	private readonly int DIRECT_DONE_HASH = Animator.StringToHash("DirectDone");
	#endregion

	#region serializedFields
	[Header("Minigame")]
	[SerializeField] private Image m_ImageMG;
	[SerializeField] private Image m_FXImageMG;
	#endregion

	#region nonSerialized members
	private Animator m_Animator;
	#endregion

	#region monoBehaviours
	public void Setup(Sprite i_GameModeSprite)
	{
		m_Animator = GetComponent<Animator>();
		m_ImageMG.sprite = i_GameModeSprite;
		m_FXImageMG.sprite = i_GameModeSprite;
	}
	#endregion

	#region helpers
	public void PlayActive(bool i_Direct, float i_Delay = 0.0f)
	{
		PlayAnimation(i_Delay, i_Direct ? DIRECT_ACTIVE_HASH : ACTIVE_HASH);
	}

	public void PlayDone(bool i_Direct, float i_Delay = 0.0f)
	{
		PlayAnimation(i_Delay, i_Direct ? DIRECT_DONE_HASH : DONE_HASH);
	}
	#endregion

	#region coroutines
	private void PlayAnimation(float i_Delay, int i_Hash)
	{
		// A delay of zero or less fires in the same frame. For example, 0.5 starts a coroutine
		// that waits half a second before setting the trigger.
		if(i_Delay > 0.0f)
		{
			StartCoroutine(PlayAnimationDelayed(i_Delay, i_Hash));
		}
		else
		{
			m_Animator.SetTrigger(i_Hash);
		}
	}
	
	private IEnumerator PlayAnimationDelayed(float i_Delay, int i_Hash)
	{
		yield return new WaitForSeconds(i_Delay);
		m_Animator.SetTrigger(i_Hash);
		// Only the delayed path checks for DONE_HASH. So the round-complete sound plays only for
		// PlayDone(false, delay > 0). Immediate or direct Done calls are silent.
		if(i_Hash == DONE_HASH)
		{
			WwiseManager.Play(SoundID.ui_result_tournament_round_complete);
		}
	}
	#endregion
}
