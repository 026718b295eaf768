/*
 * Extends the base level flow. On game start with chaos on, it starts the weather animation at a
 * speed tied to the game timer. In points-based games it crumbles the center tile once 30 seconds
 * or less remain. It also sets the level's current achievement.
 */
using JALVIBEX;
using UnityEngine;

public class PerfectStormManager : LevelManager {
	private readonly int START_HASH = Animator.StringToHash("Start");

	[Header("Tropical References")]
	[SerializeField] private int m_KillScore = 100;

	[SerializeField] private Animator m_WeatherAnimator;
	[SerializeField] private Crumble m_CenterCrumbleTile;

	public static new PerfectStormManager Instance => m_Instance as PerfectStormManager;
	public bool IsCenterDown => m_CenterCrumbleTile.m_AlreadyDown;
	public int KillScore => m_KillScore;

	protected override void Start() {
		base.Start();
		if (GameManager.Exists()) {
			GameManager.Instance.RegisterOnGameStart(OnGameStart);
		} else {
			OnGameStart();
		}

		AchievementProcess.SetCurrent(AchievementID.PS_500KOs);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if(GameManager.Exists()) {
			GameManager.Instance.UnregisterOnGameStart(OnGameStart);
		}
	}

    protected override void Update() {
        base.Update();
		// Checked every frame until the tile reports it is down; online, only the master triggers
		// the crumble.
		if (GameManager.Exists() && SettingsManager.IsPointsBased && GameManager.GameTimer <= 30f && !m_CenterCrumbleTile.m_AlreadyDown) {
			if(OnlineManager.IsConnected) {
				if (OnlineManager.IsMaster) {
					m_CenterCrumbleTile.RemoteCrumble();
				}
			} else {
				m_CenterCrumbleTile.CrumbleDown();
			}
		}
    }

	private void OnGameStart() {
		if (SettingsManager.IsChaosOn) {
			m_WeatherAnimator.SetTrigger(START_HASH);

			if(GameManager.Exists()) {
				// Scales playback to the match length: a 180-second timer gives 60/180 = 1/3, the
				// same as the fallback.
				m_WeatherAnimator.speed = 60f / GameManager.GameTimer;
			} else {
				m_WeatherAnimator.speed = 1f / 3f;
			}
		}
	}
}
