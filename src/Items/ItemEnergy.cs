using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;

namespace Fenrivel.Items
{
	/// <summary>
	/// An energy can: gives the rider energy back through the energy effect, m_energyTimes times
	/// the effect's amount (1 for a can on the road, 5 for a tutorial can).
	/// </summary>
	public class ItemEnergy : ItemBase
	{
		public float m_energyTimes = 1.0f;

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_ENERGY;
		}

		protected override void OnCollected(Player player)
		{
			player.ApplyGameEffect(new EnergyEffect(player.m_energyRenderer, m_energyTimes));
		}
	}
}
