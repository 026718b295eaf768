/*
 * Handles a ball striking a goal post. In hockey mode it may grant the post-hit achievement to a
 * local player on the opposing team. In every mode it plays a post-hit sound whose intensity is
 * set from the impact speed.
 */
using UnityEngine;

public class HockeyPost : MonoBehaviour
{
    #region Attributes
    /// <summary>
    /// The post's own team; the opposing team is taken from it with TeamIDHelper.GetOpposite.
    /// </summary>
    [SerializeField]
    private TeamID m_TeamID = TeamID.NONE;
    #endregion

    #region  Unity Logic
    private void OnCollisionEnter(Collision i_Collision)
    {
        var active = i_Collision.collider;
        // Only ball-tagged colliders count, and hits from objects on the environment layer are
        // ignored.
        if (active.tag.Equals(ProjectUtils.BALL_TAG) && i_Collision.gameObject.layer != ProjectUtils.ENVIRONMENT_VALUE)
        {
            bool isHockey = GameModeManager.CurrentGameMode == GameMode.Hockey;
            
            if (isHockey)
            {
                var ball = active.GetComponentInParent<SoccerBall>();
                var otherTeamID = TeamIDHelper.GetOpposite(m_TeamID);
                var lastOurTouch = ball.GetLastTouch(m_TeamID);
                var lastOtherTouch = ball.GetLastTouch(otherTeamID);

                // The opposing team's last toucher is the candidate, and a touch ID of 255 rules
                // it out.
                if (lastOtherTouch.m_PlayerID != 255)
                {
                    // The candidate qualifies when its touch time is less than this team's last
                    // touch time, or when this team's touch ID is 255.
                    if (lastOtherTouch.m_Time < lastOurTouch.m_Time || lastOurTouch.m_PlayerID == 255)
                    {
                        var shooter = PlayerManager.GetMenuPlayerInfoByPlayerID(lastOtherTouch.m_PlayerID);
                        // Only the client that owns that player records the achievement.
                        if(shooter != null && shooter.IsMine)
                        {
                            Singleton<AchievementManager>.Instance.Add(AchievementID.Hockey_HitThePost, 1);    
                        }
                    }
                }
            }

            float minVelocity = 10f;    // Speed value when the post hit has the minimum intensity
            float maxVelocity = 300f;   // Speed value when the post hit has the maximum intensity
            // The squared relative speed is passed in, along with an input range of 10 to 300 and
            // an output range of 0 to 1.
            float normalizedValue = JALVIBEXUtils.ClampedScale(i_Collision.relativeVelocity.sqrMagnitude, minVelocity, maxVelocity, 0f, 1f);

            WwiseManager.SetRTPC(isHockey ? RTPCID.object_hit_post_Hockey_Intensity : RTPCID.object_hit_post_SnowballFight_Intensity, normalizedValue, gameObject: gameObject);
            WwiseManager.Play(isHockey ? SoundID.global_object_hockey_post_play : SoundID.global_object_snowballfight_post_play, gameObject);
        }
    }
    #endregion
}
