/*
 * Eight player colours with values 0 to 7, then the two team colours 8 and 9.
 */
namespace AT
{
	public enum GlobalColors
	{
		Purple = 0,
		Orange = 1,
		Green = 2,
		Blue = 3,
		Red = 4,
		Yellow = 5,
		Dark = 6,
		Light = 7,

		TeamBlue = 8,
		TeamRed = 9,
	}
}
