/*
 * Fills a fresh profile with XP, coins, hearts, tricks, bike levels, purchases and a customized
 * second character, then saves it. It then builds a second ProfileManager with new money and
 * purchase holders and checks that each value was read back from the save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.Facebook;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Trick;
using Xunit;

namespace Fenrivel.Tests
{
	public class LocalProfileTests : World
	{
		[Fact]
		public void WhatThePlayerEarnedAndChoseIsSavedLocallyAndReadBackAtTheNextStart()
		{
			FacebookManager facebook = new GameObject("FacebookManager").AddComponent<FacebookManager>();
			PurchaseSerializeInfo purchases = new PurchaseSerializeInfo();
			// A ProfileManager is built only to reach its owner profile.
			PlayerProfile profile = new ProfileManager(new PlayerVirtualMoney(0, 0), purchases, facebook, null, null).m_ownerProfile;
			bool leveledUp;
			// 1,000 XP leaves the profile at level 2 with 100 XP, as checked below.
			profile.AddXP(1000, out leveledUp);
			profile.AddCoins(250, 7);
			// Two hearts used from the starting count leave 3.
			profile.ConsumeHeart();
			profile.ConsumeHeart();
			profile.AddOwnTrick(ETrick.TRICK3);
			profile.SetTrickAtSlot(1, ETrick.TRICK3);
			profile.SetBikeLevel("frame2", 4);
			purchases.m_buyModelSetKeys.Add("set7");
			purchases.m_buyVirtualGoodAmounts["boost"] = 2;
			profile.CreateCharacter("Rider2");
			profile.SelectCharacter("Rider2");
			CustomSerializeInfo look = CustomSerializeInfoFactory.CreateEmptySerializeInfo("Rider2", EModelCategory.HUMANOID);
			look.SetElementKey(EPart.HELMET, "helmet3");
			look.SetColor(EPart.HELMET, EColorMask.RED, new Color32(10, 200, 30, 255));
			profile.SetCustomSerializeInfoDict("Rider2", new Dictionary<EModelCategory, CustomSerializeInfo> { { EModelCategory.HUMANOID, look } });
			profile.SaveProfile();

			PlayerVirtualMoney money = new PlayerVirtualMoney(0, 0);
			PurchaseSerializeInfo nextPurchases = new PurchaseSerializeInfo();
			// Loading fills the new money and purchase objects passed in, so the checks read those
			// objects rather than the profile.
			PlayerProfile next = new ProfileManager(money, nextPurchases, facebook, null, null).m_ownerProfile;
			Assert.Equal(250u, money.m_playerNutCoin);
			Assert.Equal(7u, money.m_playerWrenchCoin);
			Assert.Equal(2, next.m_currentLevel);
			Assert.Equal(100, next.m_currentXP);
			Assert.Equal(3, next.m_heartCount);
			// The saved timestamps come back within a second of the originals.
			Assert.InRange((next.m_nextHeartGenerateTimestamp - profile.m_nextHeartGenerateTimestamp).TotalSeconds, -1, 1);
			Assert.InRange((next.m_lastLoginDateTime - profile.m_newLoginDateTime).TotalSeconds, -1, 1);
			Assert.True(next.OwnThisTrick(ETrick.TRICK3));
			Assert.Equal(ETrick.TRICK3, next.GetTrickAtSlot(1));
			Assert.Equal(4, next.GetBikeLevel("frame2"));
			Assert.Contains("set7", nextPurchases.m_buyModelSetKeys);
			Assert.Equal(2, nextPurchases.m_buyVirtualGoodAmounts["boost"]);
			// "Raider" is the character already in the list before Rider2 was created.
			Assert.Equal(new[] { "Raider", "Rider2" }, next.m_characterList);
			Assert.Equal("Rider2", next.m_currentCharacter);
			Color32 red;
			Assert.True(next.m_currentSerializeInfo[EModelCategory.HUMANOID].TryGetColor(EPart.HELMET, EColorMask.RED, out red));
			Assert.Equal(new Color32(10, 200, 30, 255), red);
			// The empty humanoid look created earlier reads back as MALE.
			Assert.Equal(EModelType.MALE, next.m_currentSerializeInfo[EModelCategory.HUMANOID].m_modelType);
		}
	}
}
