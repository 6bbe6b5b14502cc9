/*
 * A completion callback that carries an error string, AWS data and loading flags, and the gameplay
 * info.
 */
namespace Fenrivel.BikePlayer.Profile
{
	public delegate void OnFinishLoadGamePlayInfo( string error, EProfileAWSDataFlag dataAWSStatus, EProfileLoadingFlag loadingStatus, PlayerProfileGamePlayInfo profileGameplayInfo );
}
