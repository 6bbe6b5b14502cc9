/*
 * On pickup, reads the invincible skill's duration, wrench setting and smashed-coin ratios from
 * the skill manager, then applies an invincibility effect built from the rider's colliders and
 * renderers.
 */
using System.Collections.Generic;
using PathologicalGames;
using Fenrivel.Level;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;

namespace Fenrivel.Items
{
	/// <summary>
	/// The armor power-up: makes the rider invincible for the invincible skill's duration.
	/// </summary>
	public class ItemArmor : ItemBase
	{
		public void Initialize(ItemPlacementManager itemPlacementManager, SpawnPool pool, float intervalScale)
		{
			_pool = pool;
			_intervalScale = intervalScale;
			// Clears the collected and magnet flags so a pooled item can be picked up again.
			Reset();
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_ARMOR;
		}

		protected override void OnCollected(Player player)
		{
			float duration;
			bool enableSmashedWrench;
			Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio = new Dictionary<ItemCoin.ENutCoinType, int>();
			GetSkillManager().GetInvincibleSkillInfo(out duration, out enableSmashedWrench, smashedCoinsRatio);
			// The duration scales by _intervalScale over NORMAL_INTERVAL_SCALE: with a 4 second
			// skill, a scale of 5 keeps 4 seconds and a scale of 10 gives 8.
			player.ApplyGameEffect(new InvincibleEffect(player.m_PlayerCollider, player.m_FrontWheelCollider, player.m_RearWheelCollider,
			                                            player.m_invincibleRenderer, player.m_fastForwardRenderer,
			                                            duration * _intervalScale / NORMAL_INTERVAL_SCALE, enableSmashedWrench, smashedCoinsRatio, null));
		}
	}
}
