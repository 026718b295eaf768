/*
 * Animates one player's column on the tournament progress screen: a vertical score meter, a
 * total-score counter, a "+gains" label, an MVP tag and a podium marker. Setup fills in the
 * portrait, controller and colour, then builds a small state machine that Update ticks each frame.
 * SetupMeter must supply the points and the highest score before the initial delay runs out,
 * because the states read the heights it computes. The machine waits, grows the background bar as
 * a preview, waits again, then counts the gains into the total while the foreground bar catches
 * up; when MVP points exist it repeats the preview and the count for them. Each run ends with
 * TournamentManager.ProgressEnd, and ShowRanking answers the manager's all-done event.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using TeamUtility.IO;
using JALVIBEX;

public class TournamentPlayerProgressPanel : MonoBehaviour
{
    // Const
    private const float REAL_MIN_HEIGHT = 10.0f;
    /// <summary>
    /// Heights are sizeDelta.y units; a player whose total equals the highest score fills exactly
    /// MAX_HEIGHT.
    /// </summary>
    private const float MAX_HEIGHT = 465.0f;
    private const float INCREMENT = 15.0f;
    /// <summary>
    /// Length in seconds of each count-up in GiveGains and GiveMVP.
    /// </summary>
    private const float SHORT_DELAY = 0.5f;

    // Vars
    [Header("References")]
    [SerializeField]
    private Image m_ForegroundImage;
    [SerializeField]
    private Image m_BackgroundImage;
    [SerializeField]
    private GameObject m_MVPGO;
    [SerializeField]
    private TextMeshProUGUI m_TotalScoreLabel;
    [SerializeField]
    private TextMeshProUGUI m_ScoreGainsLabel;
    [Header("Portrait")]
    [SerializeField]
    private Image m_PlayerIcon;
    [SerializeField]
    private Image m_PortraitFrame;
    [SerializeField]
    private Image m_PortraitBackground;
    [Header("Controller")]
    [SerializeField]
    private GameObject m_ControllerGroup;
    [SerializeField]
    private Image m_ControllerIcon;
    [SerializeField]
    private TextMeshProUGUI m_ControllerLabel;
    [Header("CPU Controller")]
    [SerializeField]
    private GameObject m_CPUControllerGroup;
    [SerializeField]
    private Image m_CPUControllerIcon;
    [SerializeField]
    private TextMeshProUGUI m_CPUControllerLabel;
    [Header("Ranking")]
    [SerializeField]
    private GameObject m_FirstGO;
    [SerializeField]
    private GameObject m_SecondGO;
    [SerializeField]
    private GameObject m_ThirdGO;

    /// <summary>
    /// Shared countdown in seconds: Idle waits on it, and the animated states derive their progress
    /// from it and keep running it below zero to time their exit.
    /// </summary>
    private float m_Timer = 0;
    private StateMachine m_SM;
    /// <summary>
    /// State that Idle switches to once m_Timer runs out.
    /// </summary>
    private State m_NextState;
    private TournamentProgressSequenceData m_Data;

    private Animator m_TotalScoreAnimator;
    /// <summary>
    /// Trigger hashes are computed once, so they are not rehashed on every SetTrigger call.
    /// </summary>
    private readonly int ADD_HASH = Animator.StringToHash("Add");
    private readonly int DONE_HASH = Animator.StringToHash("Done");
    private readonly AnimationCurve m_LerpCurve = AnimationCurve.EaseInOut(0, 0, 1, 1); 
    /// <summary>
    /// Stays -1 until Setup; ShowRanking shows a podium marker only for 0, 1 or 2.
    /// </summary>
    private int m_Ranking = -1;
    /// <summary>
    /// Gains value from the previous frame, used to find the single frame on which a count reaches
    /// zero.
    /// </summary>
    private int m_PreviousGains = -1;
    private bool m_IsMain;
    private bool m_IsMainMVP;
    private bool m_GiveMVPPoints;

    private RectTransform m_ForegroundRT, m_BackgroundRT;
    /// <summary>
    /// Base is the height before any gains and full is the final height. The partial pair marks
    /// where regular gains end and MVP gains begin; with no MVP points it equals base and full.
    /// </summary>
    private float m_MeterBaseHeight, m_MeterFullHeight, m_MeterPartialBaseHeight, m_MeterPartialFullHeight;
    /// <summary>
    /// m_GainsIntroIndex counts entries into GainsIntro (1 for regular gains, 2 for MVP).
    /// m_FillMeterIndex is 0 while the regular gains fill and rises after that fill ends.
    /// </summary>
    private int m_FillMeterIndex, m_GainsIntroIndex;
    private int m_PointsBeforeGains, m_TotalPoints, m_Gains, m_MVPGains, m_PreviousPoints;
    /// <summary>
    /// m_ScoreBarIncreaseID holds the handle of the bar-increase sound, so GainsIntro can stop it
    /// when the bar stops growing.
    /// </summary>
    private uint m_ScoreBarIncreaseID, m_ScoreBarFillIncreaseID;

    void Start()
    {
        // Static event: the panel must remove its handler in OnDestroy, or the manager would keep
        // calling a destroyed panel.
        TournamentManager.m_OnAllProgressDone += ShowRanking;
    }

    void OnDestroy()
    {
        TournamentManager.m_OnAllProgressDone -= ShowRanking;
    }

    void Update()
    {
        // m_SM stays null until Setup runs, so nothing animates before then.
        if (m_SM != null)
        {
            m_SM.UpdateSM();
        }
    }

    /// <summary>
    /// Sets up the visuals and starts the state machine in Idle. i_Data must be non-null, because
    /// InitSM reads its delays immediately.
    /// </summary>
    public void Setup(bool i_IsHuman, int i_PlayerID, int i_ColorScheme, int i_Ranking, Sprite i_PlayerIcon, Sprite i_PortraitFrame, Sprite i_PortraitBackground, Sprite i_PlayerMeterSprite, Sprite i_ControllerSprite,
        TournamentProgressSequenceData i_Data, bool i_IsMain, bool i_IsMainMVP)
    {
        m_TotalScoreAnimator = m_TotalScoreLabel.GetComponent<Animator>();
        m_IsMain = i_IsMain;
        m_IsMainMVP = i_IsMainMVP;
        m_Data = i_Data;

        m_ForegroundImage.sprite = i_PlayerMeterSprite;
        m_BackgroundImage.sprite = i_PlayerMeterSprite;
        
        m_ScoreGainsLabel.gameObject.SetActive(false);
        m_MVPGO.SetActive(false);

        m_PlayerIcon.sprite = i_PlayerIcon;
        m_PortraitFrame.sprite = i_PortraitFrame;
        m_PortraitBackground.sprite = i_PortraitBackground;

        m_Ranking = i_Ranking;

        Color color = AT.ColorScheme.GetColor(i_ColorScheme);
        if (i_IsHuman)
        {
            m_ControllerGroup.SetActive(true);
            m_CPUControllerGroup.SetActive(false);
            m_ControllerIcon.sprite = i_ControllerSprite;
            // Player IDs are 0-based, so player 0 is labelled with number 1.
            LocalizationManager.Localize(m_ControllerLabel, LocID.UI_PlayerLetter, (i_PlayerID + 1).ToString());
            m_ControllerLabel.color = color;
        }
        else
        {
            m_ControllerGroup.SetActive(false);
            m_CPUControllerGroup.SetActive(true);
            m_CPUControllerIcon.sprite = i_ControllerSprite;
            LocalizationManager.Localize(m_CPUControllerLabel, LocID.UI_CPU, (i_PlayerID + 1).ToString());
            m_CPUControllerLabel.color = color;
        }

        InitSM();
    }

    /// <summary>
    /// Example: total 40, gains 10, MVP 5, highest 80 gives a full height of 465*0.5 = 232.5 and a
    /// base of 232.5 - 232.5*15/40 = 145.3125. The MVP split is 465*(0.5-0.0625) = 203.4375, and
    /// the counter starts at 25.
    /// </summary>
    public void SetupMeter(int i_TotalPoints, int i_Gains, int i_MVPGains, int i_HighestScore)
    {
        // Score shown before any animation: the total with this round's regular and MVP gains
        // removed.
        m_PointsBeforeGains = i_TotalPoints - i_Gains - i_MVPGains;
        m_TotalPoints = i_TotalPoints;
        m_Gains = i_Gains;
        m_MVPGains = i_MVPGains;
        m_GiveMVPPoints = i_MVPGains > 0;

        float currentPercentage = (float)i_TotalPoints / (float)i_HighestScore;

        m_ForegroundRT = m_ForegroundImage.GetComponent<RectTransform>();
        m_BackgroundRT = m_BackgroundImage.GetComponent<RectTransform>();

        m_MeterFullHeight = MAX_HEIGHT * currentPercentage;
        // Any positive total keeps at least a 10-unit sliver visible; a zero or negative total may
        // shrink to nothing.
        float minHeight = i_TotalPoints <= 0 ? 0 : REAL_MIN_HEIGHT;
        m_MeterFullHeight = Mathf.Clamp(m_MeterFullHeight, minHeight, MAX_HEIGHT);

        // Fraction of the total that came from this round. A zero total is checked first so this
        // line never divides by zero.
        float percentageOfpreviousHeight = i_TotalPoints == 0 ? 0f : (float)(i_Gains + i_MVPGains) / (float)i_TotalPoints;
        float heightGained = percentageOfpreviousHeight * m_MeterFullHeight;
        m_MeterBaseHeight = m_MeterFullHeight - heightGained;
        m_MeterBaseHeight = Mathf.Clamp(m_MeterBaseHeight, minHeight, MAX_HEIGHT);

        if (m_GiveMVPPoints)
        {
            // The MVP share is measured against the highest score, the same scale as full height,
            // so it is subtracted in height terms.
            percentageOfpreviousHeight = (float)i_MVPGains / (float)i_HighestScore;
            m_MeterPartialFullHeight = MAX_HEIGHT * (currentPercentage - percentageOfpreviousHeight);
            m_MeterPartialFullHeight = Mathf.Clamp(m_MeterPartialFullHeight, minHeight, MAX_HEIGHT);
            m_MeterPartialBaseHeight = m_MeterPartialFullHeight;
        }
        else
        {
            m_MeterPartialBaseHeight = m_MeterBaseHeight;
            m_MeterPartialFullHeight = m_MeterFullHeight;
        }
        
        // Both bars start at base height; GainsIntro grows the background first and the Give
        // states grow the foreground after it.
        SetMeterHeight(m_ForegroundRT, m_MeterBaseHeight);
        SetMeterHeight(m_BackgroundRT, m_MeterBaseHeight);

        m_TotalScoreLabel.text = m_PointsBeforeGains.ToString();
        m_ScoreGainsLabel.text = "+" + i_Gains.ToString();
    }

    public void ShowRanking()
    {
        if (m_IsMain)
            WwiseManager.Play(SoundID.ui_result_tournament_score_standing);

        // A negative ranking hides all three markers; rankings above 2 leave them untouched.
        if (m_Ranking <= 2)
        {
            m_FirstGO.SetActive(m_Ranking == 0);
            m_SecondGO.SetActive(m_Ranking == 1);
            m_ThirdGO.SetActive(m_Ranking == 2);
        }
    }

    /// <summary>
    /// Only the height changes; the width in sizeDelta is kept.
    /// </summary>
    private void SetMeterHeight(RectTransform i_RT, float i_Height)
    {
        Vector2 size = i_RT.sizeDelta;
        size.y = i_Height;
        i_RT.sizeDelta = size;
    }

    private enum State
    {
        Idle,
        GainsIntro,
        GiveGains,
        GiveMVP
    }

    #region State Machine
    private void InitSM()
    {
        m_SM = new StateMachine();

        m_SM.AddState((int)State.Idle);
        m_SM.OnUpdate((int)State.Idle, OnIdleUpdate);

        m_SM.AddState((int)State.GainsIntro);
        m_SM.OnEnter((int)State.GainsIntro, OnGainsIntroEnter);
        m_SM.OnUpdate((int)State.GainsIntro, OnGainsIntroUpdate);

        m_SM.AddState((int)State.GiveGains);
        m_SM.OnEnter((int)State.GiveGains, OnGiveGainsEnter);
        m_SM.OnUpdate((int)State.GiveGains, OnGiveGainsUpdate);

        m_SM.AddState((int)State.GiveMVP);
        m_SM.OnEnter((int)State.GiveMVP, OnGiveMVPEnter);
        m_SM.OnUpdate((int)State.GiveMVP, OnGiveMVPUpdate);

        // Starts idle with the initial delay counting down, after which Idle enters GainsIntro.
        m_SM.Init((int)State.Idle);

        m_Timer = m_Data.m_InitialDelay;
        m_NextState = State.GainsIntro;
    }

    private void ChangeState(State i_State)
    {
        m_SM.ChangeState((int)i_State);
    }

    #region Idle State
    private void OnIdleUpdate()
    {
        // Check if we need to do something later
        if (m_Timer > 0)
        {
            // At zero or below the timer stops, so the panel rests in Idle for good, which is how
            // it stays after ProgressEnd.
            m_Timer -= Time.deltaTime;
            if (m_Timer <= 0)
                ChangeState(m_NextState);
        }
    }
    #endregion

    #region Gains Intro State
    private void OnGainsIntroEnter()
    {
        // The first entry previews regular gains and the second previews MVP gains; the index
        // picks spans and next states below.
        m_GainsIntroIndex++;
        m_Timer = m_Data.m_GainsIntroTime;
        m_ScoreGainsLabel.gameObject.SetActive(true);

        if (m_IsMain || m_IsMainMVP)
            m_ScoreBarIncreaseID = WwiseManager.Play(SoundID.ui_result_tournament_score_bar_increase);
    }

    private void OnGainsIntroUpdate()
    {
        m_Timer -= Time.deltaTime;

        // Progress runs from 0 to 1 as m_Timer falls from m_GainsIntroTime to 0, eased by
        // m_LerpCurve.
        float t = m_LerpCurve.Evaluate(1f - m_Timer / m_Data.m_GainsIntroTime);

        // First pass grows the background from base to the partial height; the second grows it
        // from there to full.
        float startHeight = m_GainsIntroIndex == 1 ? m_MeterBaseHeight : m_MeterPartialBaseHeight;
        float endHeight = m_GainsIntroIndex == 1 ? m_MeterPartialFullHeight : m_MeterFullHeight;
        float currentHeight = Mathf.Lerp(startHeight, endHeight, t);
        SetMeterHeight(m_BackgroundRT, currentHeight);
        
        if (m_Timer <= 0)
        {
            if (m_IsMain || m_IsMainMVP)
                WwiseManager.Stop(m_ScoreBarIncreaseID);

            m_Timer = m_Data.m_FillMeterDelay;
            // After the fill-meter delay, the first intro leads to GiveGains and the second to
            // GiveMVP.
            m_NextState = m_GainsIntroIndex == 1 ? State.GiveGains : State.GiveMVP;
            ChangeState(State.Idle);
        }
    }
    #endregion

    #region Give Gains State
    private void OnGiveGainsEnter()
    {
        m_Timer = SHORT_DELAY;
        m_PreviousPoints = m_PointsBeforeGains;
        // Starting at 1 makes the done branch fire exactly once, on the first frame gains is 0,
        // even when m_Gains is 0.
        m_PreviousGains = 1;
    }

    private void OnGiveGainsUpdate()
    {
        m_Timer -= Time.deltaTime;

        // Mathf.Lerp clamps t to 0..1, so all values hold at their targets while m_Timer keeps
        // falling below zero.
        float t = m_LerpCurve.Evaluate(1f - m_Timer / SHORT_DELAY);

        // Update the + Points Label
        int gains = (int)Mathf.Lerp(m_Gains, 0, t);
        m_ScoreGainsLabel.text = "+" + gains.ToString();

        // Update the Total Points Label
        int totalPoints = (int)Mathf.Lerp(m_PointsBeforeGains, m_TotalPoints - m_MVPGains, t);
        m_TotalScoreLabel.text = totalPoints.ToString();

        // Update the fill amount
        float startHeight = m_FillMeterIndex == 0 ? m_MeterBaseHeight : m_MeterPartialBaseHeight;
        float endHeight = m_FillMeterIndex == 0 ? m_MeterPartialFullHeight : m_MeterFullHeight;
        float currentHeight = Mathf.Lerp(startHeight, endHeight, t);
        SetMeterHeight(m_ForegroundRT, currentHeight);

        // Adding points and count not done
        if (m_PreviousPoints != totalPoints && gains > 0)
        {
            m_TotalScoreAnimator.SetTrigger(ADD_HASH);

            // The per-digit sound is skipped on the step leaving one below the target, the step
            // that finishes the count.
            if (m_IsMain && m_PreviousPoints != m_TotalPoints - m_MVPGains - 1)
                WwiseManager.Play(SoundID.ui_result_tournament_score_digit_increase);
        }
        
        // Adding points and count done
        if (m_PreviousGains > 0 && gains <= 0)
        {
            // Writes the exact target into the label, so the count always ends on it.
            if (m_IsMainMVP)
            {
                WwiseManager.Play(SoundID.ui_result_tournament_score_digit_increase_last);
            }

            m_TotalScoreAnimator.SetTrigger(DONE_HASH);
            m_TotalScoreLabel.text = (m_TotalPoints - m_MVPGains).ToString();
        }

        m_PreviousPoints = totalPoints;
        m_PreviousGains = gains;

        // The exit waits until the timer is m_GoToMVPDelay seconds past zero.
        if (m_Timer <= -m_Data.m_GoToMVPDelay)
        {
            m_FillMeterIndex++;

            if (m_GiveMVPPoints)
            {
                // There is MVP points, we give them
                m_NextState = State.GiveGains;
                // Goes back through GainsIntro for the MVP preview; that state's second pass then
                // leads into GiveMVP.
                ChangeState(State.GainsIntro);
            }
            else if (m_Timer <= -1.5f)
            {
                // With no MVP points the panel reports its end 1.5 seconds past zero, then rests
                // in Idle with a zero timer.
                TournamentManager.ProgressEnd();
                m_Timer = 0;
                ChangeState(State.Idle);
            }
        }
    }
    #endregion

    #region Give MVP State
    private void OnGiveMVPEnter()
    {
        m_Timer = SHORT_DELAY;

        // Get the MVP bonus ready
        m_ScoreGainsLabel.gameObject.SetActive(false);
        // Turning the label off and on again re-runs OnEnable on its components, so the label
        // restarts for the MVP bonus.
        m_ScoreGainsLabel.gameObject.SetActive(true);
        m_ScoreGainsLabel.text = "+" + m_MVPGains.ToString();
        m_MVPGO.SetActive(true);

        // Setup the points to be given
        m_PointsBeforeGains = m_TotalPoints - m_MVPGains;
        // The count now runs from the total without MVP points up to the full total.
        m_PreviousPoints = m_PointsBeforeGains;
        m_PreviousGains = 1;

        if (m_IsMainMVP)
            WwiseManager.Play(SoundID.ui_result_tournament_score_mvp_tag);
    }

    private void OnGiveMVPUpdate()
    {
        m_Timer -= Time.deltaTime;
        
        // Unlike GiveGains, gains here are rounded up, so the label shows +1 until the lerp
        // reaches zero at the end of SHORT_DELAY.
        float t = m_LerpCurve.Evaluate(1f - m_Timer / SHORT_DELAY);

        // Update the + Points Label
        int gains = Mathf.CeilToInt(Mathf.Lerp(m_MVPGains, 0, t));
        m_ScoreGainsLabel.text = "+" + gains.ToString();

        // Update the Total Points Label
        int totalPoints = (int)Mathf.Lerp(m_PointsBeforeGains, m_TotalPoints, t);
        m_TotalScoreLabel.text = totalPoints.ToString();

        // Update the fill amount
        float startHeight = m_FillMeterIndex == 0 ? m_MeterBaseHeight : m_MeterPartialBaseHeight;
        // m_FillMeterIndex is 1 here, so the foreground grows from the partial height to full.
        float endHeight = m_FillMeterIndex == 0 ? m_MeterPartialFullHeight : m_MeterFullHeight;
        float currentHeight = Mathf.Lerp(startHeight, endHeight, t);
        SetMeterHeight(m_ForegroundRT, currentHeight);

        // Adding points and count not done
        if (m_PreviousPoints != totalPoints)
        {
            m_TotalScoreAnimator.SetTrigger(ADD_HASH);

            // As in GiveGains, the step leaving one below the final total plays no per-digit
            // sound.
            if (m_IsMainMVP && m_PreviousPoints != m_TotalPoints - 1)
                WwiseManager.Play(SoundID.ui_result_tournament_score_digit_increase);
        }

        // Adding points and count done
        if (m_PreviousGains > 0 && gains <= 0)
        {
            if (m_IsMainMVP)
            {
                WwiseManager.Play(SoundID.ui_result_tournament_score_digit_increase_last);
            }

            m_TotalScoreAnimator.SetTrigger(DONE_HASH);
            m_TotalScoreLabel.text = m_TotalPoints.ToString();
        }

        m_PreviousPoints = totalPoints;
        m_PreviousGains = gains;

        // The MVP run always ends 1.5 seconds past zero, reporting completion once and then
        // idling.
        if (m_Timer <= -1.5f)
        {
            TournamentManager.ProgressEnd();
            m_Timer = 0;
            ChangeState(State.Idle);
        }
    }
    #endregion
    #endregion
}
