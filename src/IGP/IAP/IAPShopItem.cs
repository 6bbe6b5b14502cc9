/*
 * Data asset for a main-menu shop item priced in diamonds, whose granted count adds either a
 * percentage bonus or a fixed number of extra items.
 */
using UnityEngine;

namespace Fenrivel.IGP.IAP
{
	public class IAPShopItem : ScriptableObject 
	{
		public enum EShopItemType
		{
			ESIT_COIN,
			ESIT_HEART,
			ESIT_DIAMOND
		}
		public enum EBonusType
		{
			EBT_PERCENT,
			EBT_ITEM_NUBER
		}

		public EBonusType m_bonusType;
		public EShopItemType m_shopItemType;
		public Texture2D m_icon;
		public string m_itemStringKey;
		[HideInInspector]public string m_id;
		public int m_diamondPrice;
		public int m_itemCount;
		public float m_bonusRatio;
		public int m_bonusItemCount;
		
		public int m_itemCountWithBonus
		{
			get 
			{
				if(m_bonusType == EBonusType.EBT_PERCENT)
				{
					// Truncates toward zero: 100 items with a 0.5 ratio give 150, and 7 items with
					// 0.5 give 10.
					return (int)(m_itemCount * (1 + m_bonusRatio));
				}
				else 
				{
					return m_itemCount + m_bonusItemCount;
				}
			}
		}
	}
}
