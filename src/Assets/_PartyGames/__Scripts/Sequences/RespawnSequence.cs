using System;
using System.Collections;
using UnityEngine;

//Brings a player back after a fall: a short wait out of the arena, then it reappears at its place
public static class RespawnSequence
{
    private const float DEFAULT_RESPAWN_DELAY = 1.5f;

    public static void Play(JALVIBEX.Player i_Player, Vector3 i_Position, Action i_OnDone, bool i_IsJoinIn)
    {
        if (i_Player == null)
        {
            return;
        }

        i_Player.StartCoroutine(Sequence(i_Player, i_Position, i_OnDone, i_IsJoinIn));
    }

    private static IEnumerator Sequence(JALVIBEX.Player i_Player, Vector3 i_Position, Action i_OnDone, bool i_IsJoinIn)
    {
        //A player joining in takes over a body already in the arena
        if (!i_IsJoinIn)
        {
            i_Player.SetVisibility(false, false, false);

            RespawnSequenceData data = SceneSingleton<LevelManager>.Exists() ? SceneSingleton<LevelManager>.Instance.RSData : null;
            yield return new WaitForSeconds(data != null ? data.m_RespawnDelay : DEFAULT_RESPAWN_DELAY);

            i_Player.transform.position = i_Position;
            i_Player.SetVisibility(true, false, false);
            i_Player.StopMovement();
        }

        WwiseManager.Play(SoundID.gameplay_character_spawn, i_Player.gameObject);

        if (i_OnDone != null)
        {
            i_OnDone();
        }
    }
}
