/*
 * Checks that energy drains with time at the set ratio, and that one-hit mode empties it on a hit.
 */
using UnityEngine.Internal;
using Fenrivel.BikePlayer;
using Xunit;

namespace Fenrivel.Tests
{
	public class PlayerEnergyTests : World
	{
		[Fact]
		public void EnergyDrainsWithTimeAndAHitInOneHitModeEmptiesIt()
		{
			PlayerEnergy energy = new PlayerEnergy(100f);
			energy.SetConsumeRatio(10f);
			for (int i = 0; i < 50; i++)
			{
				Engine.Step();
				energy.Update();
			}
			Assert.Equal(90f, energy.m_currentRealEnergy, 3);
			Assert.False(energy.IsRunOutOfEnergy());

			// With one-hit mode on, the hit empties energy even though m_godMode is set.
			energy.EnableOnHitDead();
			energy.m_godMode = true;
			energy.ConsumeEnergy(1f);
			Assert.True(energy.IsRunOutOfEnergy());
		}
	}
}
