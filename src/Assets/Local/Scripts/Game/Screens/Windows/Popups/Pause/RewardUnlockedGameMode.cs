/*
 * Plays the preview video for an unlocked game mode, taking the clip from GameModeManager when
 * Setup is called.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Video;

public class RewardUnlockedGameMode : MonoBehaviour
{
    [SerializeField]
    private VideoPlayer m_VideoPlayer = null;

    public void Setup(GameMode i_Mode)
    {
        m_VideoPlayer.clip = GameModeManager.Instance.GetVideoClip(i_Mode);
        m_VideoPlayer.Play();
    }
}
