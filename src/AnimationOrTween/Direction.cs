/*
 * Playback direction for an animation or tween, with Reverse at -1, Forward at 1 and a neutral
 * Toggle at 0.
 */
using System.Linq.Expressions;

namespace AnimationOrTween {
	public enum Direction {
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
