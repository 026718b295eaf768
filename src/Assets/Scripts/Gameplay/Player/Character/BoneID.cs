/// <summary>
/// Names the bones of a character: its root, spine, head and blower.
/// </summary>
public enum BoneID
{
    Root,
    Spine,
    Head,
    Blower,
}
