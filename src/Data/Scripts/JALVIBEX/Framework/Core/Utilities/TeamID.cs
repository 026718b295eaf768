/// <summary>
/// COUNT equals the number of teams; NONE at 255 lies outside that range.
/// </summary>
public enum TeamID
{
	Blue = 0,
	Red = 1,
	COUNT = 2,

	NONE = 255
}
