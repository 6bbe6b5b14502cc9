/*
 * Exposes the EIAPTabType of the selected tab, which must be an IAPTabButton.
 */
using UnityEngine;


namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPTabManager : UITabManager 
	{
		public EIAPTabType m_currentType
		{
			get 
			{
				IAPTabButton iapTabButton = m_currentSelectTab as IAPTabButton;
				return iapTabButton.m_type;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();
		}
	}
}
