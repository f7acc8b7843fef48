/*
 * When to disable after playing: after reverse (-1), never (0) or after forward (1), the same
 * signs Direction uses.
 */
namespace AnimationOrTween {
	public enum DisableCondition {
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
