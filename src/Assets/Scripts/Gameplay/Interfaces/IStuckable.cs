//An object a player's aspiration can hold on its blower
public interface IStuckable
{
    bool IsPickable { get; }

    void Stuck(int i_PlayerID, bool i_IsPlayerMine);

    void Unstuck(int i_PlayerID, bool i_IsPlayerMine);
}
