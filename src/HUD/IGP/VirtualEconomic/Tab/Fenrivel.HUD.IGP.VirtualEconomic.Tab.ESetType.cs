/*
 * Set kinds numbered from 0; NONE is 0, then BIKE_SET is 1 and OUTFIT_SET 2.
 */
namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
	public enum ESetType
	{
		NONE,
		BIKE_SET,
		OUTFIT_SET
	}
}
