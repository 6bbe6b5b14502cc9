using UnityEngine;
using PathologicalGames;
using Fenrivel.Events;
using Fenrivel.Level;
using Fenrivel.BikePlayer;

namespace Fenrivel.Items
{
	/// <summary>
	/// A score pickup: each one collected counts one score item for the run (SCORE_COLLECTED).
	/// </summary>
	public class ItemScore : ItemBase
	{
		public Transform m_cachTransform { get; private set; }
		public IGameDifficultyInfo m_gameDifficultyInfo { get; set; }

		void Awake()
		{
			m_cachTransform = transform;
		}

		public void Initialize(ItemPlacementManager itemPlacementManager, SpawnPool pool)
		{
			_pool = pool;
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_SCORE;
		}

		protected override void OnCollected(Player player)
		{
			player.SendEvent(EMTBEventType.SCORE_COLLECTED);
		}
	}
}
