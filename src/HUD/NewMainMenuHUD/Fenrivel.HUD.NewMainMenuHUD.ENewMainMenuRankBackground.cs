/*
 * Me is -1, so FriendBackground1 is 0 and FriendBackground2 is 1.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
	public enum ENewMainMenuRankBackground
	{
		Me = -1,
		FriendBackground1,
		FriendBackground2
	}
}
