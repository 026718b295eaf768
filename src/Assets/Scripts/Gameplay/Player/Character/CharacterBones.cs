/// <summary>
/// A separate type over BaseBoneReferences for a character, adding no members.
/// </summary>
public class CharacterBones : BaseBoneReferences
{
}
