//The knock-outs each team scores in Dodgeball
public class DodgeballScoreManager : TeamScoreManager
{
    public static new DodgeballScoreManager Instance => SceneSingleton<ScoreManager>.Instance as DodgeballScoreManager;
}
