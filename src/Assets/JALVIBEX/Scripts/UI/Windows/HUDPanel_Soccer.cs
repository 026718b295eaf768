/*
 * Shows the upcoming balls as icons. Each slot takes the sprite for its ball type, taken from the
 * golden set when the ball gives double points. An index past the icons, or a ball type past the
 * chosen sprite array, is ignored and leaves that icon unchanged.
 */
using JALVIBEX.Attributes;
using UnityEngine;
using UnityEngine.UI;

public class HUDPanel_Soccer : BaseHUDPanel
{
    [Header("Next Balls")]
    [SerializeField] private Image[] m_BallIcons = new Image[0];
    [FollowEnum(typeof(SoccerBall.BallType), "COUNT")]
    [SerializeField] private Sprite[] m_BallSprites = new Sprite[0];
    [FollowEnum(typeof(SoccerBall.BallType), "COUNT")]
    [SerializeField] private Sprite[] m_GoldenBallSprites = new Sprite[0];

    public void SetIconAt(int i_Index, SoccerBall.BallType i_BallType, SoccerBall.SpecialType i_SpecialType)
    {
        if (i_Index >= m_BallIcons.Length)
            return;

        Sprite[] sprites = (i_SpecialType == SoccerBall.SpecialType.DoublePoints) ? m_GoldenBallSprites : m_BallSprites;
        if ((int)i_BallType < sprites.Length)
            m_BallIcons[i_Index].sprite = sprites[(int)i_BallType];
    }
}
