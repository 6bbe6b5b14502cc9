using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Internal;
using PathologicalGames;
using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.Items;
using Fenrivel.Level;
using Fenrivel.Scene;
using Fenrivel.Setting;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The only in-process test that goes through the game's ApplicationFactory (process-wide state):
	/// its data folder is the first one the factory and the settings' paths see.
	/// </summary>
	public class PowerUpTests : World
	{
		/// <summary>Hears the power-ups' events on the bus, as the HUD does.</summary>
		private class Bus : EventMonoBehavior
		{
			private readonly List<EMTBEventType> _heard = new List<EMTBEventType>();

			private void Awake()
			{
				InitializeEventClient();
				foreach (EMTBEventType type in new[] { EMTBEventType.ENERGY_REGEN_EFFECT, EMTBEventType.INVINCIBLE_EFFECT_ON, EMTBEventType.INVINCIBLE_EFFECT_OFF, EMTBEventType.MAGNET_EFFECT_ON, EMTBEventType.MAGNET_EFFECT_OFF })
				{
					RegisterCallBackForEvent(() => _heard.Add(type), type);
				}
			}

			public EMTBEventType[] Heard()
			{
				EMTBEventType[] heard = _heard.ToArray();
				_heard.Clear();
				return heard;
			}
		}

		/// <summary>On for the given seconds of play, then off.</summary>
		private static void Lasts(Func<bool> on, float seconds)
		{
			Engine.Run(seconds - 0.1f);
			Assert.True(on());
			Engine.Run(0.2f);
			Assert.False(on());
		}

		[Fact]
		public void EachPowerUpCollectedOnTheRunGivesItsEffectForItsSkillsDurationAndGoesBackToThePoolOrAway()
		{
			// A returning rider (the tutorial is done) starts a run, as the host starts the game.
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "global.json"), "{\"PlayTutorialTilt\":false,\"PlayTutorialHUD\":false}");
			Fenrivel.Host.Program.Start(data);
			Engine.LoadFirstLevel(SceneCollection.GameScene);
			Engine.Step();
			// No other test of this process has set up the game's statics from another folder.
			Assert.Equal(data, SettingDefaultSavePathInfo.m_settingFolderPath);
			GameManager game = GameObject.FindWithTag("GameManager").GetComponent<GameManager>();
			Player player = GameObject.FindWithTag("Player").GetComponent<Player>();
			ItemPlacementManager placement = UnityEngine.Object.FindObjectOfType<ItemPlacementManager>();
			SpawnPool pool = UnityEngine.Object.FindObjectsOfType<SpawnPool>().Single(p => p.poolName == "ItemPool");
			Bus bus = new GameObject("Bus").AddComponent<Bus>();
			float full = player.m_playerEnergy.m_currentRealEnergy;
			Engine.Run(5f);
			Assert.Equal(GameManager.EState.RUN, game.m_gameManagerState);

			// A power-up of m_itemPrefabs, placed as the placement manager places one (no power-up time booster) and collected.
			Func<int, ItemBase> collect = index =>
			{
				ItemBase item = pool.Spawn(placement.m_itemPrefabs[index]).GetComponent<ItemBase>();
				((dynamic)item).Initialize(placement, pool, 5f);
				item.Collect(player.gameObject);
				Assert.False(item.gameObject.activeSelf);
				Assert.Same(item, pool.Spawn(placement.m_itemPrefabs[index]).GetComponent<ItemBase>());
				return item;
			};
			float seconds;
			game.m_skillManager.GetInvincibleSkillInfo(out seconds, out _, new Dictionary<ItemCoin.ENutCoinType, int>());
			Assert.IsType<ItemArmor>(collect(0));
			Assert.Equal(new[] { EMTBEventType.INVINCIBLE_EFFECT_ON }, bus.Heard());
			Lasts(() => player.m_IsInvincible, seconds);
			Assert.Equal(new[] { EMTBEventType.INVINCIBLE_EFFECT_OFF }, bus.Heard());

			game.m_skillManager.GetMagnetSkillInfo(out seconds, out _);
			Assert.IsType<ItemMagnet>(collect(1));
			Assert.Equal(new[] { EMTBEventType.MAGNET_EFFECT_ON }, bus.Heard());
			Lasts(() => player.m_HasCoinMagnet, seconds);
			Assert.Equal(new[] { EMTBEventType.MAGNET_EFFECT_OFF }, bus.Heard());

			// Fast-forward lasts in real time while the game manager runs the game faster.
			game.m_skillManager.GetFastForwardSkillInfo(out seconds);
			Assert.IsType<ItemFastForward>(collect(2));
			Engine.Run(1f);
			Assert.Equal(1.5f, Time.timeScale);
			Lasts(() => player.m_IsFastForward, seconds - 1f);

			// An energy can (from the pool, given none) gives 20 energy back, up to full, and is destroyed.
			Engine.Run(10f);
			float energy = player.m_playerEnergy.m_currentRealEnergy;
			Assert.True(energy < full - 20f);
			ItemEnergy can = pool.Spawn(placement.m_energyItemPrefab).GetComponent<ItemEnergy>();
			can.Collect(player.gameObject);
			Assert.Equal(energy + 20f, player.m_playerEnergy.m_currentRealEnergy, 3);
			Assert.Equal(new[] { EMTBEventType.ENERGY_REGEN_EFFECT }, bus.Heard());
			ItemEnergy tutorialCan = pool.Spawn(placement.m_energyItemPrefab).GetComponent<ItemEnergy>();
			tutorialCan.m_energyTimes = 5f;
			tutorialCan.Collect(player.gameObject);
			Assert.Equal(full, player.m_playerEnergy.m_currentRealEnergy);
			Engine.Step();
			Assert.True(can == null && tutorialCan == null);
			Assert.Equal(GameManager.EState.RUN, game.m_gameManagerState);
		}
	}
}
