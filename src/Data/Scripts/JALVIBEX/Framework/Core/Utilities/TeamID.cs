public enum TeamID
{
	Blue = 0,
	Red = 1,

	NONE = 255
}
