// Stand-in for Rewired's Rewired.ControllerElementType: the kind of a device element (only buttons are
// bound here; the number is Rewired's, as saved maps hold it).
namespace Rewired
{
	public enum ControllerElementType
	{
		Button = 1
	}
}
