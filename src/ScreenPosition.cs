/// <summary>
/// Nine positions numbered 0 to 8, in rows from upper to lower, each row running left, middle,
/// right.
/// </summary>
public enum ScreenPosition
{
	UpperLeft,
	UpperMiddle,
	UpperRight,
	Left,
	Middle,
	Right,
	LowerLeft,
	LowerMiddle,
	LowerRight
}
