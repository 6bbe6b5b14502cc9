/*
 * Wraps the static Unibiller billing API. It forwards Unibiller's purchase, ready and restore
 * callbacks as events and mirrors the biller's readiness in m_state. A purchase arms a small wait:
 * InitialPurchase waits for app focus, OnApplicationFocus(true) moves it to waiting for a
 * callback, and Update counts down from four seconds. When the countdown ends before a complete or
 * cancel callback, Update calls Unibiller.Initialise again. Update and OnApplicationFocus must be
 * called by the owner.
 */
using System;

using UnityEngine;


namespace Fenrivel.IGP.IAP {
	public class IAPManager {
		private enum EPurchaseState
		{
			EPS_NONE		= 0x0,
			EPS_WAITING_FOR_FOCUS,	//	Waiting util the app focus.
			EPS_WAITING_FOR_CALLBACK,
		};
		private EPurchaseState	_purchaseState;
		private bool			_alreadyRestoreTransaction	= false;
		/// <summary>
		/// Countdown in seconds used only in EPS_WAITING_FOR_CALLBACK; every focus change resets it
		/// to the full four seconds.
		/// </summary>
		private float			_delayCheckTime				= DELAY_CHECK_PURCHASE_TIME;

		#region CONSTANT_MEMBER

		private const float		DELAY_CHECK_PURCHASE_TIME	= 4.0f;

		#endregion

		public event			Action<PurchasableItem> m_onPurchaseCancelled;

		public event			Action<PurchasableItem> m_onPurchaseComplete;

		public event			Action<PurchasableItem> m_onPurchaseFailed;

		public event			Action<PurchasableItem> m_onPurchaseRefunded;

		public event			Action m_onIAPManagerReady;

		public event			Action<bool> m_onTransactionsRestored;

		//-------------------------------------------------
		//	CONSTRUCTOR
		//-------------------------------------------------
		public IAPManager() {
			// First
			this.m_state	= EIAPState.NOT_INITIALIZE;

			// Handlers are attached before Initialise, so a ready callback raised during
			// Initialise still reaches OnBillerReady.
			Unibiller.onPurchaseCancelled	+= this.OnPurchaseCancelled;
			Unibiller.onPurchaseComplete	+= this.OnPurchaseComplete;
			Unibiller.onPurchaseFailed		+= this.OnPurchaseFailed;
			Unibiller.onPurchaseRefunded	+= this.OnPurchaseRefunded;

			Unibiller.onBillerReady			+= this.OnBillerReady;
			Unibiller.onTransactionsRestored += this.onTransactionsRestored;

			Unibiller.Initialise();
			Unibiller.clearTransactions();

			_alreadyRestoreTransaction		= false;
			_purchaseState					= EPurchaseState.EPS_NONE;
		}

		public EIAPState	m_state			{ get; private set; }

		public bool			m_isInitialise	{
			get {
				// True for any state but NOT_INITIALIZE, including CRITICAL_ERROR.
				return !( this.m_state== EIAPState.NOT_INITIALIZE);
			}
		}

		public bool			m_isReady		{
			get {
				// CRITICAL_ERROR counts as initialised but not ready.
				return ( this.m_state== EIAPState.SUCCESS) || ( this.m_state== EIAPState.SUCCESS_WITH_ERRORS);
			}
		}

		public PurchasableItem[] m_allPurchaseableItems {
			get {return Unibiller.AllPurchasableItems;}
		}

		public PurchasableItem[] m_allConsumablePurchasableItems {
			get {return Unibiller.AllConsumablePurchasableItems;}
		}

		public PurchasableItem[] m_allNonConsumablePurchasableItems {
			get {return Unibiller.AllNonConsumablePurchasableItems;}
		}

		public PurchasableItem[] m_allSubscriptions  {
			get { return Unibiller.AllSubscriptions; }
		}

		public UnibillError[] m_errors {
			get {return Unibiller.Errors;}
		}

		public bool								m_alreadyRestoreTransaction
		{
			get { return _alreadyRestoreTransaction; }
		}

		//-------------------------------------------------
		//	PURCHASE
		//-------------------------------------------------
		public void				InitialPurchase( string id) {
			//	Waiting util the app focus to avoid problem.
			_purchaseState		= EPurchaseState.EPS_WAITING_FOR_FOCUS;
			Unibiller.initiatePurchase( id);
		}

		public void				RestoreTransaction() {
			Unibiller.restoreTransactions();
		}

		public void				OnApplicationFocus( bool focusStatus) {
			_delayCheckTime		= DELAY_CHECK_PURCHASE_TIME;
			if( focusStatus) {
				// Focus returning outside a pending purchase changes nothing but the timer.
				if( _purchaseState == EPurchaseState.EPS_WAITING_FOR_FOCUS) {
					_purchaseState	= EPurchaseState.EPS_WAITING_FOR_CALLBACK;
				}
			}
		}

		#region FUNCTIONS

		//-------------------------------------------------
		//	FUNCTIONS
		//-------------------------------------------------
		private void			onTransactionsRestored( bool success) {
			if( success) {
				// Only a successful restore sets the flag, so after a failed one a later ready
				// callback restores again.
				_alreadyRestoreTransaction	= true;
			}
			if( this.m_onTransactionsRestored != null) {
				this.m_onTransactionsRestored( success);
			}
		}
		
		private void			OnPurchaseCancelled( PurchasableItem item) {
			// A cancel or a completion ends any pending wait, so Update will not re-initialise the
			// biller for it.
			_purchaseState	= EPurchaseState.EPS_NONE;
			if( this.m_onPurchaseCancelled != null) {
				this.m_onPurchaseCancelled( item);
			}
		}

		private void			OnPurchaseComplete( PurchasableItem item) {
			_purchaseState	= EPurchaseState.EPS_NONE;
			// Price is sent in hundredths; decimal.ToInt32 truncates toward zero, so 1.999 becomes
			// 199 and 0.99 becomes 99.
			decimal		price	= item.priceInLocalCurrency * 100;
			GA.API.Business.NewEvent( item.Id, item.isoCurrencySymbol, decimal.ToInt32( price));
			if( this.m_onPurchaseComplete != null) {
				this.m_onPurchaseComplete( item);
			}
		}

		/// <summary>
		/// A failure leaves _purchaseState as it was, so a running countdown continues.
		/// </summary>
		private void			OnPurchaseFailed( PurchasableItem item) {
			if( this.m_onPurchaseFailed != null) {
				this.m_onPurchaseFailed( item);
			}
		}

		private void			OnPurchaseRefunded( PurchasableItem item) {
			if( this.m_onPurchaseRefunded != null) {
				this.m_onPurchaseRefunded( item);
			}
		}

		private void			OnBillerReady( UnibillState state) {
			// Any other biller state leaves m_state unchanged.
			if( state == UnibillState.SUCCESS) {
				this.m_state	= EIAPState.SUCCESS;
			}
			else if( state == UnibillState.SUCCESS_WITH_ERRORS) {
				this.m_state	= EIAPState.SUCCESS_WITH_ERRORS;
			}
			else if( state == UnibillState.CRITICAL_ERROR) {
				this.m_state	= EIAPState.CRITICAL_ERROR;
			}

			// Earlier purchases are restored once the biller is ready; real-money goods wait on it.
			if( this.m_isReady && !_alreadyRestoreTransaction) {
				this.RestoreTransaction();
			}
			if( this.m_isReady && this.m_onIAPManagerReady != null) {
				this.m_onIAPManagerReady();
			}
		}

		public int			GetNumberOfPurchase( string itemID) {
			return Unibiller.GetPurchaseCount( itemID);
		}

		public PurchasableItem		GetPurchasableById( string itemID) {
			return Unibiller.GetPurchasableItemById( itemID);
		}

		#endregion

		public void				Update() {
			// Only the callback wait counts down; EPS_WAITING_FOR_FOCUS waits without a limit.
			if( _purchaseState == EPurchaseState.EPS_WAITING_FOR_CALLBACK) {
				_delayCheckTime		= _delayCheckTime - Time.deltaTime;
				if( _delayCheckTime <= 0f) {
					_purchaseState	= EPurchaseState.EPS_NONE;
					Unibiller.Initialise();
				}
			}
		}
	}
}
