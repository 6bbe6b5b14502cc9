namespace Fenrivel.HUD
{
	public enum EWidgetGroupPivot
	{
		/// <summary>
		/// The only member, so every unset pivot reads as CENTER_HORIZON.
		/// </summary>
		CENTER_HORIZON
	}
}
