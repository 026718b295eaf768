public class UITournamentCSCharacter : UIResultCharacter
{
    // The winners stand in the cutscene's stage, not in the interface
    protected override int CharacterLayer { get { return ProjectUtils.PLAYER_VALUE; } }
}
