

/*
 * Input source contract: each implementation receives the PlayerInputManager through Initialize.
 */
namespace Fenrivel.PlayerInput
{
	public interface IPlayerInput
	{
		void Initialize(PlayerInputManager inputManager);
	}
}
