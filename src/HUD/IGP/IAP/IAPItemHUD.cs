/*
 * Fills one shop row for a coin pack, a skill or a trick, each through its own Initialize
 * overload, and wires the row's button to OnBuyPress. Which of _item, _iapSkill and _iapTrick is
 * set decides what a release does. It either buys through IAPHud with real money, or spends the
 * nut and wrench prices held in _nutPrice and _wrenchPrice, after which the row is refreshed to
 * show the new level or ownership. Prices come from tier numbers converted by
 * VirtualEconomicManager.
 */
using UnityEngine;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPItemHUD : MonoBehaviour 
	{
		public UITexture m_itemIcon;
		public UILabel m_itemName;
		public UILabel m_itemPrice;
		public UILabel m_description;
		public UILabel m_nutPrice;
		public UILabel m_wrenchPrice;
		public GameObject m_coinPanel;
		
		public IAPProgressPoint m_progressPoints;
		public GameObject m_buyButton;
		public ButtonCallBack m_buttonCallBack;
		private PurchasableItem _item;
		private IAPHud _iapHUD;
		private SkillLevelInfo _skillLevelInfo;
		private SkillManager _skillManager;
		private IAPSkill _iapSkill;
		private IAPTrick _iapTrick;
		private uint _nutPrice;
		private uint _wrenchPrice;
		private void internalInitialize(IAPHud iapHud)
		{
			m_buttonCallBack.m_OnPress = OnBuyPress;
			_iapHUD = iapHud;
		}
		
		public void Initialize(Texture2D icon, string itemName, int count, PurchasableItem item, IAPHud iapHud)
		{
			m_itemIcon.mainTexture = icon;
			string translatedItemName = Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText(itemName);
			// The translated name is used as a format string for the pack count, so a name
			// containing {0} with a count of 500 shows 500 in its place.
			m_itemName.text = string.Format(translatedItemName, count);
			
			// With no purchasable, the price label keeps its prefab text and _item stays null.
			if (item != null)
			{
				m_itemPrice.text = item.localizedPriceString;
				_item = item;
			}
			
			m_itemPrice.enabled = true;
			m_coinPanel.SetActive(false);
			m_description.enabled = false;
			m_progressPoints.gameObject.SetActive(false);
			internalInitialize(iapHud);
		}
		
		public void Initialize(IAPSkill iapSkill, IAPHud iapHud)
		{
			internalInitialize(iapHud);
			_iapSkill = iapSkill;
			_skillManager = iapHud.m_skillManager;
			RefreshSkillItem();
		}

		public void Initialize(IAPTrick iapTrick, IAPHud iapHud)
		{
			internalInitialize(iapHud);
			_iapTrick = iapTrick;
			_skillManager = iapHud.m_skillManager;
			RefreshTrickItem();
		}
			
		private void RefreshTrickItem()
		{
			m_itemIcon.mainTexture = _iapTrick.m_icon;
			m_itemName.text = Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText(_iapTrick.m_name);
			_nutPrice = VirtualEconomicManager.GetNutsPrice(_iapTrick.m_nutPrice);
			_wrenchPrice = VirtualEconomicManager.GetWrenchPrice(_iapTrick.m_wrenchPrice);
			
			// Prices show only for a trick that costs something and is not yet owned. A free or
			// owned trick shows the yellow Owned text and loses its button and coin panel.
			if((_nutPrice > 0 || _wrenchPrice > 0) && !_skillManager.OwnThisTrick(_iapTrick.m_trick))
			{
				m_nutPrice.text = string.Format("{0}", _nutPrice);
				m_wrenchPrice.text = string.Format("{0}", _wrenchPrice);
				m_description.text = string.Empty;
			}
			else
			{
				m_description.text = Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("Owned");
				m_description.color = new Color(0.75f,0.75f,0.0f);
				m_coinPanel.SetActive(false);
				m_buyButton.SetActive(false);
			}
			m_progressPoints.gameObject.SetActive(false);
		}
		
		private void RefreshSkillItem()
		{
			m_itemIcon.mainTexture = _iapSkill.m_icon;
			m_itemName.text = Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText(_iapSkill.m_name);

			SkillManager.ESkillLevel skillLevel = _skillManager.GetSkillLevel(_iapSkill.m_skillType);
			// The level number indexes m_skillLevels; outside that range the row gets no buy
			// button or prices.
			int skillLevelNumber = SkillManager.ConvertSkillLevelToInt(skillLevel);
			
			if(skillLevelNumber >= 0 
				&& skillLevelNumber < _iapSkill.m_skillLevels.Length)
			{
				m_coinPanel.SetActive(true);
				var skillLevelInfo = _iapSkill.m_skillLevels[skillLevelNumber];
				m_description.text = Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText(skillLevelInfo.m_description);
				_nutPrice = VirtualEconomicManager.GetNutsPrice(skillLevelInfo.m_nutPriceTier);
				_wrenchPrice = VirtualEconomicManager.GetWrenchPrice(skillLevelInfo.m_wrenchPriceTier);
				
				// The last entry is the maximum level, so its description shows but nothing can be
				// bought; with four entries, level number 3 hides the button.
				if(skillLevelNumber == _iapSkill.m_skillLevels.Length - 1)
				{
					m_buyButton.SetActive(false);
					m_coinPanel.SetActive(false);
				}
				else
				{
					m_nutPrice.text = string.Format("{0}", _nutPrice);
					m_wrenchPrice.text = string.Format("{0}", _wrenchPrice);
				}				
				
				m_itemPrice.enabled = false;
				m_progressPoints.SetupProgressPoints(skillLevel);
			}
			else
			{
				m_buyButton.SetActive(false);
				m_coinPanel.SetActive(false);
			}
		}

		private void OnBuyPress(bool isPress)
		{
			// Acts on release, not on press.
			if(isPress == false)
			{
				if(_item != null)
				{
					_iapHUD.OnBuyItem(_item);
				}
				else if(_iapSkill != null)
				{
					_iapHUD.OnUpgradeSkill(_nutPrice, _wrenchPrice, _iapSkill.m_skillType);
					// Refreshes whether or not the payment went through, re-reading the skill
					// level from the skill manager.
					RefreshSkillItem();
				}
				else if (_iapTrick != null)
				{
					_iapHUD.OnPurchaseTrick(_nutPrice, _wrenchPrice, _iapTrick.m_trick);
					RefreshTrickItem();
				}
			}
		}
	}
}
