// Stand-in for Rewired's Rewired.ControllerType: the kind of device a map or assignment is for.
namespace Rewired
{
	public enum ControllerType
	{
		Keyboard = 0,
		Joystick = 2
	}
}
