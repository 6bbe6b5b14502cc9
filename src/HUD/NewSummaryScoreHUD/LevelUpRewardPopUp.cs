/*
 * A popup listing level-up rewards: diamonds, coins and a coin bonus percentage. Its close button
 * hides it.
 */
namespace Fenrivel.HUD.NewSummaryScoreHUD
{
	using UnityEngine;

	public class LevelUpRewardPopUp : Popup
	{
		[SerializeField] private UILabel m_diamondCountLabel;
		[SerializeField] private UILabel m_coinCountLabel;
		[SerializeField] private UILabel m_levelBonusLabel;
		[SerializeField] private ButtonCallBack m_closeButton;
		
		protected override void OnInitialize()
		{
			m_closeButton.m_OnClick += this.OnCloseButtonPress;
		}
		
		private void OnCloseButtonPress()
		{
			this.Hide();
		}
		
		public override void Setting(params object[] input)
		{
			// The three values must come in the order int diamonds, int coins, float bonus. Any
			// other count leaves the labels unchanged, and a wrongly typed value throws on
			// unboxing.
			if(input.Length == 3)
			{
				int diamondCount = (int)input[0];
				int coinCount = (int)input[1];
				float coinLevelBonus = (float)input[2];
				
				m_diamondCountLabel.text = diamondCount.ToString();
				m_coinCountLabel.text = coinCount.ToString();
				// A bonus of 12.5 shows as "12.5%".
				m_levelBonusLabel.text = string.Format("{0}%", coinLevelBonus.ToString());
			}
		}
	}
}
