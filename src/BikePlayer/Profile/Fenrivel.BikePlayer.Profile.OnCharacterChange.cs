/*
 * A callback type that takes the previous character string and the new one, in that order.
 */
namespace Fenrivel.BikePlayer.Profile
{
	public delegate void OnCharacterChange( string oldCharacter, string newCharacter );
}
