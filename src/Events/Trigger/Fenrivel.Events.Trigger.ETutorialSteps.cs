namespace Fenrivel.Events.Trigger
{
	public enum ETutorialSteps
	{
		/// <summary>
		/// INVALID is zero, so an unset tutorial step reads as INVALID.
		/// </summary>
		INVALID,
		START_TEACH_TURNING,
		START_TEACH_JUMPING,
		START_TEACH_DUCKING
	}
}
