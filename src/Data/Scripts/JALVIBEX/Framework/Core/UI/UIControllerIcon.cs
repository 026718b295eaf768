/*
 * Controller kinds with implicit values from Keyboard 0 to PS4 4, in declaration order.
 */
namespace JALVIBEX.UI
{
	public enum ControllerType
	{
		Keyboard,
		Generic_DInput,
		Generic_Joystick,
		XBox,
		PS4,
	}
}
