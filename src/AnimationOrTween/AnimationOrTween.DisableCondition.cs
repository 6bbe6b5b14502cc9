/*
 * DisableAfterReverse is -1, so DoNotDisable becomes 0 and DisableAfterForward 1, matching the
 * signs used by Direction.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
}
