/*
 * Version check result: current is latest, newer is available, or cannot determine.
 */
namespace Fenrivel.Version
{
	public enum EVersionCheck
	{
		CURRENT_VERSION_IS_LASTEST,
		NEW_VERSION_IS_AVAILABLE,
		CANNOT_DETERMINE
	}
}
