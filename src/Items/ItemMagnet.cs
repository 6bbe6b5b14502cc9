using PathologicalGames;
using Fenrivel.Level;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;

namespace Fenrivel.Items
{
	/// <summary>
	/// The magnet power-up: pulls nearby items to the rider, with the magnet skill's duration and
	/// coin multiplier.
	/// </summary>
	public class ItemMagnet : ItemBase
	{
		public void Initialize(ItemPlacementManager itemPlacementManager, SpawnPool pool, float intervalScale)
		{
			_pool = pool;
			_intervalScale = intervalScale;
			Reset();
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_MAGNET;
		}

		protected override void OnCollected(Player player)
		{
			float duration;
			int coinMultiply;
			GetSkillManager().GetMagnetSkillInfo(out duration, out coinMultiply);
			player.ApplyGameEffect(new MagnetEffect(player.transform, player.m_magnetRenderer,
			                                        duration * _intervalScale / NORMAL_INTERVAL_SCALE, coinMultiply, null));
		}
	}
}
