/*
 * Control scheme setting: TILTING (the zero default) or HUD.
 */
namespace Fenrivel.Setting
{
	public enum EInputType
	{
		TILTING,
		HUD
	}
}
