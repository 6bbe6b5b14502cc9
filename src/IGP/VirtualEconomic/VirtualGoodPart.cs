/*
 * Abstract base for purchasable customization parts. Initialize copies the id, part slot, model
 * category, set id and both price tiers from a NewPartInfo, and marks the good as a non-consumable
 * model bought with virtual currency. Subclasses override Initialize, call this first, and supply
 * the element key, icon and membership lookups by model type.
 */
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.IGP.IAP;

namespace Fenrivel.IGP.VirtualEconomic
{
    public abstract class VirtualGoodPart : VirtualGood
    {
        private EModelCategory _modelCategory;
        private EPart _part;
        private string _setID;

		// Properties
		public EModelCategory m_modelCategory {
			get { return _modelCategory; }
		}
		
		public EPart m_part {
			get { return _part; }
		}

        public string m_setID {
            get { return _setID; }
        }
		
        // Public functions
        public virtual void Initialize(NewPartInfo newPartInfo, IAPManager iapManager)
        {
            m_id = newPartInfo.m_id;
            _part = newPartInfo.m_part;
            _modelCategory = newPartInfo.m_modelCategory;
			_setID = newPartInfo.m_setID;
            m_nutPriceTier = newPartInfo.m_nutPriceTier;
            m_wrenchPriceTier = newPartInfo.m_wrenchPriceTier;

            // These three classifications are fixed here for every part rather than read from the
            // NewPartInfo.
            m_usedType = EVirtualGoodUsedType.NONCONSUMEABLE;
            m_type = EVirtualGoodType.MODEL;
			m_usedCurrency = EUsedCurrency.VIRTUAL_CURRENCY;

            if (m_usedCurrency == EUsedCurrency.REAL_CURRENCY)
            {
				m_purchasableItem = iapManager.GetPurchasableById(m_id);
            }
        }

        public abstract bool HaveElement(string elementID);

        public abstract string GetElementKey(EModelType modelType);
        public abstract Texture2D GetElementIcon(EModelType modelType);
    }
}
