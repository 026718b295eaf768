/// <summary>
/// Animator layer indices by name; the base layer is index 0.
/// </summary>
public enum AnimatorLayer
{
    Base = 0,
}
