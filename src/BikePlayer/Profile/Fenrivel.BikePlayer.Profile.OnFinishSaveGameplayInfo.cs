/*
 * A completion callback that carries only an error string for the gameplay save.
 */
namespace Fenrivel.BikePlayer.Profile
{
	public delegate void OnFinishSaveGameplayInfo( string error );
}
