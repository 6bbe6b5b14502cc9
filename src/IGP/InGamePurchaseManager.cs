/*
 * Keeps one persistent purchase-manager object across scenes and owns the IAPManager and
 * VirtualEconomicManager. It forwards Unity's frame, focus and quit messages to them, so the IAP
 * timeout and focus handling only run through this object.
 */
using Fenrivel.BikePlayer.Profile;

using Fenrivel.IGP.IAP;

using Fenrivel.IGP.VirtualEconomic;


using UnityEngine;

namespace Fenrivel.IGP
{
	public class InGamePurchaseManager : MonoBehaviour
	{
		#region		CONSTANT_MEMBER

		private static InGamePurchaseManager	_cach;

		#endregion

		private bool							_isInitialized	= false;

		public IAPManager						m_iapManager	{ get; private set; }

		public VirtualEconomicManager			m_virtualEconomicManager	{get; private set;}

		private void Awake() {
			_isInitialized		= false;
			// A later copy destroys itself and returns before registering, so _cach keeps the
			// first instance.
			if( _cach != null) {
				Destroy( gameObject);
				return;
			}

			DontDestroyOnLoad( gameObject);
			_cach			= this;
		}

		public void		Initialize( PlayerVirtualMoney playerMoney, PurchaseSerializeInfo purchaseSerializeInfo, Fenrivel.BikePlayer.Profile.PlayerProfile localProfile, Fenrivel.Customization.CustomizeAssetCollection customizeAssetCollection) {
			if( !_isInitialized) {
				// IAPManager is built first because VirtualEconomicManager takes it; repeated
				// calls are ignored once _isInitialized is true.
				m_iapManager	= new IAPManager();

				m_virtualEconomicManager	= new VirtualEconomicManager( m_iapManager, playerMoney, purchaseSerializeInfo, localProfile, customizeAssetCollection);
				_isInitialized		= true;
			}
		}

		private void OnApplicationQuit() {
			m_virtualEconomicManager.OnApplicationQuit();
		}	
		
		private void Update() {
			if( m_iapManager != null) {
				m_iapManager.Update();
			}
		}

		private void OnApplicationFocus(bool focusStatus) {
			if( m_iapManager != null) {
				m_iapManager.OnApplicationFocus( focusStatus);
			}
		}
	}
}
