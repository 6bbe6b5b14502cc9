/*
 * Defines a purchasable store item as a ScriptableObject, with its tier-based prices and limited
 * owned amount, plus subclasses for bike frame parts and colours. Prices come from
 * VirtualEconomicManager's static tier functions and are zero for real-money items. The owned
 * amount is kept only at runtime and is clamped and validated through m_amount, which the manager
 * uses for ownership and purchase limits.
 */
using UnityEngine;
using System;
using Fenrivel.Customization;

namespace Fenrivel.IGP.VirtualEconomic
{
    /// <summary>
    /// The asset fields are set in the editor or, for colours, by VirtualEconomicManager; only
    /// _amount changes at runtime.
    /// </summary>
    public class VirtualGood : ScriptableObject
    {
        public string m_id;
        public Texture2D m_icon;
        public int m_nutPriceTier;
        public int m_wrenchPriceTier;

        public EUsedCurrency m_usedCurrency;
        public PurchasableItem m_purchasableItem;

        /// <summary>
        /// A maximum of 0 means no upper limit, both in the setter and in m_canPurchaseMore.
        /// </summary>
        public int m_maxAmount = 0;
        public int m_minAmount = 0;

        /// <summary>
        /// Not saved with the asset; ownership is restored from the purchase info instead.
        /// </summary>
        [NonSerialized]
        private int _amount;

        public EVirtualGoodUsedType m_usedType;

        /// <summary>
        /// 所屬種類, 此處用來區分道具罐頭與模組零件
        /// </summary>
        public EVirtualGoodType m_type;

#region GameProperty
        /// <summary>
        /// Real-money goods report 0 here, so the virtual balance checks always pass for them.
        /// </summary>
        public uint m_wrenchCoinPrice
        {
            get 
            {
                if (m_usedCurrency == EUsedCurrency.REAL_CURRENCY)
                    return 0;
                else
                    return VirtualEconomicManager.GetWrenchPrice(m_wrenchPriceTier);
            }
        }

        public uint m_nutCoinPrice
        {
            get
            {
                if (m_usedCurrency == EUsedCurrency.REAL_CURRENCY)
                    return 0;
                else
                    return VirtualEconomicManager.GetNutsPrice(m_nutPriceTier);
            }
        }

        /// <summary>
        /// Returns the text "0" when no store item is linked; otherwise the store's localized
        /// price.
        /// </summary>
        public string m_realPriceString
        {
            get 
            {
                if (m_purchasableItem == null)
                    return "0";

                return m_purchasableItem.localizedPriceString;
            }
        }
              
        /// <summary>玩家擁有此物品的數量, 低於下限時回傳下限值</summary>
        public int m_amount
        {
            // Reads never go below the minimum, even before any value has been set.
            get
            {
                if (_amount < m_minAmount)
                    return m_minAmount;
                else
                    return _amount;
            }
            set
            {
                // A write is ignored when it is below the minimum or above a non-zero maximum, and
                // for non-consumable goods when it does not increase the amount. For example, a
                // colour with max 1 and amount 1 ignores both 0 and 2.
                if (value >= m_minAmount && (m_maxAmount == 0 || value <= m_maxAmount)
                    && (m_usedType != EVirtualGoodUsedType.NONCONSUMEABLE || value > _amount))
                    _amount = value;
            }
        }

        /// <summary>
        /// Bypasses the setter, so it can lower a non-consumable amount; this is used when saved
        /// purchases are reloaded.
        /// </summary>
        public void ResetAmount()
        {
            _amount = m_minAmount;
        }

        /// <summary>能否繼續購買</summary>
        public bool m_canPurchaseMore
        {
            // For example, with max 1 and amount 0 this is true; after one purchase it becomes
            // false.
            get { return m_maxAmount == 0 || m_amount < m_maxAmount; }
        }

        /// <summary>是否已擁有此物品</summary>
        public bool m_canUsed
        {
            // A good is usable when owned at least once or when it is free.
            get { return (m_amount > 0) || (this.m_free); }
        }

        /// <summary>是否為免費物品</summary>
        public bool m_free
        {
            // Real-money goods are never free, even though both of their virtual prices are 0.
            get { return (m_wrenchCoinPrice == 0 && m_nutCoinPrice == 0 && m_usedCurrency != EUsedCurrency.REAL_CURRENCY); }
        }

        #endregion
    }

    /// <summary>
    /// A bike part holds a single customization element, and its key is taken from the part info.
    /// </summary>
    public class VirtualGoodBikePart : VirtualGoodPart
    {
        private string _bikeElementKey;

        public string m_bikeElementKey
        {
            get { return _bikeElementKey; }
        }

        /// <summary>
        /// Uses only the first custom element for both the icon and the key, so the part info must
        /// hold at least one element.
        /// </summary>
        public override void Initialize(Customization.NewPartInfo newPartInfo, IAP.IAPManager iapManager)
        {
            base.Initialize(newPartInfo, iapManager);
            var partElements = newPartInfo.m_partCustomElements;
            m_icon = partElements[0].m_icon;
            _bikeElementKey = partElements[0].m_id;
        }

        /// <summary>
        /// Matches only the stored key; any other element ID, including null, is false.
        /// </summary>
        public override bool HaveElement(string elementID)
        {
            return (elementID == _bikeElementKey);            
        }

        /// <summary>
        /// Only the BIKE model type has an element or an icon; every other type returns null.
        /// </summary>
        public override string GetElementKey(EModelType modelType)
        {
            if (modelType == EModelType.BIKE)
                return _bikeElementKey;

            return null;
        }

        public override Texture2D GetElementIcon(EModelType modelType)
        {
            if (modelType == EModelType.BIKE)
                return m_icon;

            return null;         
        }
    }

    public class VirtualGoodColor : VirtualGood
    {
        public Color32 m_color;
    }
}
