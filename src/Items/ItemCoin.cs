using UnityEngine;
using PathologicalGames;
using Fenrivel.Events;
using Fenrivel.Level;
using Fenrivel.BikePlayer;

namespace Fenrivel.Items
{
	/// <summary>
	/// A nut coin: collecting it counts its type's number of nuts for the run (COIN_COLLECTED),
	/// which the game manager multiplies by the rider's coin multiplier.
	/// </summary>
	public class ItemCoin : ItemBase
	{
		public enum ENutCoinType
		{
			ENCT_1 = 1,
			ENCT_2 = 2,
			ENCT_3 = 3,
		}

		/// <summary>
		/// Set on each coin prefab: the plain, blue and red coins of ItemPlacementManager.
		/// </summary>
		public ENutCoinType m_coinType = ENutCoinType.ENCT_1;

		public Transform m_cachTransform { get; private set; }
		public IGameDifficultyInfo m_gameDifficultyInfo { get; set; }

		/// <summary>
		/// Seconds left before the coin collects itself; below zero it waits for the rider.
		/// </summary>
		private float _autoCollectTime = -1.0f;

		void Awake()
		{
			m_cachTransform = transform;
		}

		public void Initialize(ItemPlacementManager itemPlacementManager, SpawnPool pool)
		{
			_pool = pool;
		}

		public override void Reset()
		{
			base.Reset();
			_autoCollectTime = -1.0f;
		}

		/// <summary>
		/// Coins thrown out of a smashed obstacle go to the rider by themselves after the delay.
		/// </summary>
		public void SetAutoCollect(float delay)
		{
			_autoCollectTime = delay;
		}

		void Update()
		{
			if (_autoCollectTime < 0.0f)
			{
				return;
			}
			_autoCollectTime -= Time.deltaTime;
			if (_autoCollectTime < 0.0f)
			{
				Collect(GameObject.FindWithTag("Player"));
			}
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_COIN;
		}

		protected override void OnCollected(Player player)
		{
			player.SendEvent(EMTBEventType.COIN_COLLECTED, (int)m_coinType);
		}
	}
}
