/*
 * Checks that SkillManager levels outlive the component that set them. A fresh component reports
 * the magnet skill at ESL_0, and three UpgradeSkill calls are then made on it. After it is
 * destroyed, a second component reports ESL_3 with a 5.5 duration and a coin multiplier of 2,
 * while the untouched coin skill stays at ESL_0.
 */
using UnityEngine;
using UnityEngine.Internal;
using Xunit;
using ESkillLevel = Fenrivel.SkillManager.ESkillLevel;
using ESkillTypes = Fenrivel.SkillManager.ESkillTypes;

namespace Fenrivel.Tests
{
	public class SkillTests : World
	{
		[Fact]
		public void SkillsStartAtTheirFirstLevelAndTheUpgradedLevelsAreSavedAndUsedInTheNextRun()
		{
			SkillManager shop = new GameObject("IAPHud").AddComponent<SkillManager>();
			Engine.Step();
			Assert.Equal(ESkillLevel.ESL_0, shop.GetSkillLevel(ESkillTypes.EST_MAGNET));
			for (int i = 0; i < 3; i++)
			{
				shop.UpgradeSkill(ESkillTypes.EST_MAGNET);
			}
			Object.Destroy(shop.gameObject);
			Engine.Step();

			SkillManager run = new GameObject("GameManager").AddComponent<SkillManager>();
			Engine.Step();
			float duration;
			int coinMultiply;
			run.GetMagnetSkillInfo(out duration, out coinMultiply);
			Assert.Equal(ESkillLevel.ESL_3, run.GetSkillLevel(ESkillTypes.EST_MAGNET));
			Assert.Equal(5.5f, duration);
			Assert.Equal(2, coinMultiply);
			Assert.Equal(ESkillLevel.ESL_0, run.GetSkillLevel(ESkillTypes.EST_COIN));
		}
	}
}
