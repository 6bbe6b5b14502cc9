using PathologicalGames;
using Fenrivel.Level;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;

namespace Fenrivel.Items
{
	/// <summary>
	/// The fast-forward power-up: the speed boost that carries the rider through obstacles, for
	/// the fast-forward skill's duration.
	/// </summary>
	public class ItemFastForward : ItemBase
	{
		public void Initialize(ItemPlacementManager itemPlacementManager, SpawnPool pool, float intervalScale)
		{
			_pool = pool;
			_intervalScale = intervalScale;
			Reset();
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_FAST_FORWARD;
		}

		protected override void OnCollected(Player player)
		{
			float duration;
			GetSkillManager().GetFastForwardSkillInfo(out duration);
			player.ApplyGameEffect(new FastForwardEffect(player.m_PlayerCollider, player.m_FrontWheelCollider, player.m_RearWheelCollider,
			                                             player.m_fastForwardRenderer, duration * _intervalScale / NORMAL_INTERVAL_SCALE, null, player));
		}
	}
}
