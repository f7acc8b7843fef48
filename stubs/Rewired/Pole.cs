// Stand-in for Rewired's Rewired.Pole: the direction a button or half axis pushes an axis action.
namespace Rewired
{
	public enum Pole
	{
		Positive = 0,
		Negative = 1
	}
}
