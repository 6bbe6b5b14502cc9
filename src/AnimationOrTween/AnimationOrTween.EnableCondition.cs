/*
 * Two implicit values: DoNothing is 0, so it is the default, and EnableThenPlay is 1.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}
}
