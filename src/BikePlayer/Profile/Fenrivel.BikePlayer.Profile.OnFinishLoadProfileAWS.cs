/*
 * A completion callback that carries an error string, both flag sets, and the full player profile.
 */
namespace Fenrivel.BikePlayer.Profile
{
	public delegate void OnFinishLoadProfileAWS( string err, EProfileAWSDataFlag awsDataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile playerProfile );
}
