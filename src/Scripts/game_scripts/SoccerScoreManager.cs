//The goals of each team in Soccer and Hockey
public class SoccerScoreManager : TeamScoreManager
{
    public static new SoccerScoreManager Instance => SceneSingleton<ScoreManager>.Instance as SoccerScoreManager;
}
