namespace Fenrivel.Events.Trigger
{
	public enum EEventTrigger
	{
		/// <summary>
		/// START is zero; the _FF junction members follow FAILED and are numbered 6 and 7.
		/// </summary>
		START,
		MIDDLE,
		END,
		JUNCTION_LEFT,
		JUNCTION_RIGHT,
		FAILED,
		JUNCTION_LEFT_FF,
		JUNCTIOn_RIGHT_FF,
		ENTER_TRICK_AREA
	}
}
