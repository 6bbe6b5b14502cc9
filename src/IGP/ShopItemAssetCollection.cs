using System;

using UnityEngine;

using Fenrivel.IGP.IAP;

namespace Fenrivel.IGP {
	/// <summary>
	/// Load all shop item assets from resource folder.
	/// </summary>
	public class ShopItemAssetCollection {
		/// <summary>
		/// Arrays keep the length of all loaded assets; an asset that is not an IAPShopItem leaves
		/// a null entry at its index. The coin folder also holds the shop scene's coin packs
		/// (IAPIcon), so only its IAPShopItems are loaded.
		/// </summary>
		public IAPShopItem[]			m_shopHeartItems;
		public IAPShopItem[]			m_shopCoinItems;
		public IAPShopItem[]			m_shopDiamondItems;

		public ShopItemAssetCollection() {
			// Load Heart items.
			UnityEngine.Object[]	heartAssets		= Resources.LoadAll( "IAPItems/Hearts");
			m_shopHeartItems				= new IAPShopItem[ heartAssets.Length];

			for( int i = 0; i < heartAssets.Length; ++i) {
				IAPShopItem			heartShopItem	= heartAssets[i] as IAPShopItem;
				if( heartShopItem != null) {
					m_shopHeartItems[i]				= heartShopItem;
				}
			}

			UnityEngine.Object[]	coinAssets		= Resources.LoadAll( "IAPItems/Coins", typeof(IAPShopItem));
			m_shopCoinItems					= new IAPShopItem[ coinAssets.Length];

			for( int i = 0; i < coinAssets.Length; ++i) {
				IAPShopItem			coinShopItem	= coinAssets[i] as IAPShopItem;
				if( coinShopItem != null) {
					m_shopCoinItems[i]				= coinShopItem;
				}
			}

			UnityEngine.Object[]	diamondAssets		= Resources.LoadAll( "IAPItems/Diamonds");
			m_shopDiamondItems					= new IAPShopItem[ diamondAssets.Length];

			for( int i = 0; i < diamondAssets.Length; ++i) {
				IAPShopItem			diamondShopItem	= diamondAssets[i] as IAPShopItem;
				if( diamondShopItem != null) {
					m_shopDiamondItems[i]				= diamondShopItem;
				}
			}
		}
	}
}
