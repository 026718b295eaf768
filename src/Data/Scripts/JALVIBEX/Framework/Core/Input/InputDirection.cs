/*
 * Four directions with implicit values: Down 0, Left 1, Right 2, Up 3.
 */
namespace JALVIBEX.Input
{
	public enum InputDirection
	{
		Down,
		Left,
		Right,
		Up
	}
}
