namespace Fenrivel.HUD
{
	public enum EWidgetGroupPivot
	{
		/// <summary>
		/// CENTER_HORIZON is zero, so an unset pivot reads as CENTER_HORIZON.
		/// </summary>
		CENTER_HORIZON,
		HORIZONTAL_LEFT
	}
}
