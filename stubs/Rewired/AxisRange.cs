// Stand-in for Rewired's Rewired.AxisRange: which part of an axis an element map uses.
namespace Rewired
{
	public enum AxisRange
	{
		Full = 0
	}
}
