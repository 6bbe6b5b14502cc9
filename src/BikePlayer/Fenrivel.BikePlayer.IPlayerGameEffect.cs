/*
 * A contract for reading active effect flags, the coin multiplier and the current block
 * difficulty, and for adding energy or adjusting speed.
 */
namespace Fenrivel.BikePlayer
{
	public interface IPlayerGameEffect
	{
		bool m_IsFastForward { get; }

		bool m_IsInvincible { get; }

		bool m_IsPassThrough { get; }

		bool m_HasCoinMagnet { get; }

		void AddEnergy ( float energyValue );

		/// <summary>
		/// The only member with a setter, so implementations must accept writes to the speed
		/// modifier.
		/// </summary>
		float m_SpeedModifier { get;set; }

		int m_coinCollectedMultiply { get; }

		Fenrivel.EDifficultyScore m_currentBlockDifficultyScore{ get; }
	}
}
