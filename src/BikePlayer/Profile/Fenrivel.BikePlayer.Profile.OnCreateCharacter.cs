/*
 * A callback type that takes a single character string and returns void.
 */
namespace Fenrivel.BikePlayer.Profile
{
	public delegate void OnCreateCharacter( string character );
}
