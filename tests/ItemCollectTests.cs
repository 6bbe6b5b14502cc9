/*
 * Builds a bare rider, an item pool and item prefabs in the in-process engine, then drives pickups
 * by hand. It counts what each pickup sends on the event bus, as the game manager would, and
 * checks that collected items go back to the pool for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Internal;
using PathologicalGames;
using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.Items;
using Xunit;

namespace Fenrivel.Tests
{
	public class ItemCollectTests : World
	{
		/// <summary>Counts the run's pickups from the bus, as the game manager does.</summary>
		private class RunCounter : EventMonoBehavior
		{
			public readonly List<int> m_coins = new List<int>();
			public int m_scoreItems;

			private void Awake()
			{
				InitializeEventClient();
				RegisterCallBackForIntEvent(m_coins.Add, EMTBEventType.COIN_COLLECTED);
				RegisterCallBackForEvent(() => m_scoreItems++, EMTBEventType.SCORE_COLLECTED);
			}
		}

		/// <summary>
		/// The rider as far as collecting needs: its body and collider, and a Player that wakes;
		/// its Start, which needs the application's profile and a game manager, is kept from running.
		/// </summary>
		private static Player Rider()
		{
			GameObject rider = new GameObject("Player");
			// The rider is inactive while its parts are added, so Player's Awake runs at
			// SetActive(true) with the collider and wheel already set. Disabling the Player first
			// keeps its Start from running.
			rider.SetActive(false);
			rider.tag = "Player";
			rider.AddComponent<Rigidbody>();
			Player player = rider.AddComponent<Player>();
			player.m_PlayerCollider = rider.AddComponent<CapsuleCollider>();
			player.m_FrontWheel = new GameObject("FrontWheel").AddComponent<MeshRenderer>().transform;
			player.m_FrontWheel.parent = rider.transform;
			player.enabled = false;
			rider.SetActive(true);
			return player;
		}

		/// <summary>Spawns from the pool and readies the item, as ItemPlacementManager does.</summary>
		private static T Spawn<T>(SpawnPool pool, GameObject prefab) where T : ItemBase
		{
			T item = pool.Spawn(prefab.transform).GetComponent<T>();
			// T must be ItemCoin or ItemScore; for any other type the as-cast gives null and
			// Initialize throws.
			if (item is ItemCoin)
			{
				(item as ItemCoin).Initialize(null, pool);
			}
			else
			{
				(item as ItemScore).Initialize(null, pool);
			}
			item.Reset();
			return item;
		}

		private static GameObject Prefab<T>(string name) where T : ItemBase
		{
			GameObject prefab = new GameObject(name);
			// An inactive prefab keeps its own item from waking; only the spawned copies are live.
			prefab.SetActive(false);
			prefab.AddComponent<BoxCollider>().isTrigger = true;
			prefab.AddComponent<T>();
			return prefab;
		}

		[Fact]
		public void ACoinTheRiderReachesCountsItsNutsOnceThenGoesBackToThePoolForTheNextSpawn()
		{
			RunCounter counter = new GameObject("GameManager").AddComponent<RunCounter>();
			Player rider = Rider();
			SpawnPool pool = PoolManager.Pools.Create("ItemPool");
			GameObject redCoin = Prefab<ItemCoin>("RedCoin");
			redCoin.GetComponent<ItemCoin>().m_coinType = ItemCoin.ENutCoinType.ENCT_3;

			ItemCoin coin = Spawn<ItemCoin>(pool, redCoin);
			GameObject elephant = new GameObject("Elephant");
			elephant.AddComponent<Rigidbody>();
			// A collider that isn't the rider's triggers no collection, so no coins are counted.
			coin.SendMessage("OnTriggerEnter", elephant.AddComponent<BoxCollider>());
			Assert.Empty(counter.m_coins);
			// Both the trigger and the direct Collect reach the same coin, yet it counts only
			// once: one entry of 3, from ENCT_3.
			coin.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			coin.Collect(rider.gameObject);
			Assert.Equal(new[] { 3 }, counter.m_coins);
			Assert.False(coin.gameObject.activeSelf);

			ItemCoin smashedOut = Spawn<ItemCoin>(pool, redCoin);
			// The despawned coin is the one handed back by the next spawn from the pool.
			Assert.Same(coin, smashedOut);
			// Auto-collect after 0.1 s; running 0.5 s lets it fire with no touch, adding a second
			// 3 and despawning the coin.
			smashedOut.SetAutoCollect(0.1f);
			Engine.Run(0.5f);
			Assert.Equal(new[] { 3, 3 }, counter.m_coins);
			Assert.False(smashedOut.gameObject.activeSelf);
		}

		[Fact]
		public void AScoreItemCollectedCountsOneScoreItemAndGoesBackToThePool()
		{
			RunCounter counter = new GameObject("GameManager").AddComponent<RunCounter>();
			Player rider = Rider();
			SpawnPool pool = PoolManager.Pools.Create("ItemPool");
			GameObject scorePrefab = Prefab<ItemScore>("ScoreItem");

			ItemScore item = Spawn<ItemScore>(pool, scorePrefab);
			item.Collect(rider.gameObject);
			Assert.Equal(1, counter.m_scoreItems);
			Assert.Empty(counter.m_coins);
			Assert.False(item.gameObject.activeSelf);
			// The next spawn again reuses the collected item.
			Assert.Same(item, Spawn<ItemScore>(pool, scorePrefab));
		}
	}
}
