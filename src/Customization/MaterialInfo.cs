/*
 * Asset that describes one material choice: its textures, the mask color bits, its icon and its
 * pricing, with an ID that depends on the currency.
 */
using UnityEngine;

namespace Fenrivel.Customization
{
	public class MaterialInfo : ScriptableObject 
	{
		public string m_matName;
		[HideInInspector]
		public Texture2D m_BaseTextures;
        [HideInInspector]
		public Texture2D m_MaskTextures;
        [HideInInspector]
        public byte m_MaskColor;
        [HideInInspector]
        public Texture2D m_icon;
        [HideInInspector]
        public int m_nutPriceTier;
        [HideInInspector]
        public int m_wrenchPriceTier;
        [HideInInspector]
        public IGP.VirtualEconomic.EUsedCurrency m_usedCurrency;

        [SerializeField]
        [HideInInspector]
        private string m_iapID;

        /// <summary>
        /// Items bought with real currency use the stored IAP ID. Every other currency uses the
        /// asset's own name.
        /// </summary>
        public string m_id
        {
            get
            {
                if(this.m_usedCurrency == IGP.VirtualEconomic.EUsedCurrency.REAL_CURRENCY)
                    return this.m_iapID;

                return name;
            }
        }


	}
}
