// Stand-in for Rewired's Rewired.ControllerElementType: whether a device element is an axis or a button.
namespace Rewired
{
	public enum ControllerElementType
	{
		Axis = 0,
		Button = 1
	}
}
