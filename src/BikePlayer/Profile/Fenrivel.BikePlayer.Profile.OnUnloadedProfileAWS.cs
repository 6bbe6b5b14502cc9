/*
 * A callback type that receives the player profile after it has been unloaded.
 */
namespace Fenrivel.BikePlayer.Profile
{
	public delegate void OnUnloadedProfileAWS( PlayerProfile playerProfile );
}
