/*
 * Login results numbered from 0; CANCLE is 0, so an unset result reads as CANCLE.
 */
namespace Fenrivel.HUD.Facebook
{
	public enum EFBLoginResult
	{
		CANCLE,
		SUCCESS,
		FAIL
	}
}
