/*
 * Builds the in-game shop list. Awake loads the trick, skill and coin-pack assets from Resources.
 * Each tab change destroys the current rows and instantiates one IAPItemHUD per asset of the
 * selected type under the grid. Rows call back into this class when their button is released. Coin
 * packs go to IAPManager as real-money purchases, while skill upgrades and tricks are paid in nuts
 * and wrenches through VirtualEconomicManager. Only when that payment succeeds are the analytics
 * events sent, the upgrade or trick applied and the purchase info saved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fenrivel.IGP.IAP;
using Fenrivel.Factory;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPHud : MonoBehaviour 
	{
		public IAPItemHUD m_IAPItemPrefab;
		
		private List<IAPIcon> _coinIcons;
		private List<IAPSkill> _skillItems;
		private List<IAPTrick> _trickItems;
		
		public IAPTabManager m_iapTabManager;
		public UIGrid m_uiGrid;
		public SkillManager m_skillManager;
		public UIDraggablePanel m_itemDraggablePanel;
		private IAPManager _iapManager;
		private VirtualEconomicManager _vem;
		private List<IAPItemHUD> _itemHUDs;
		void Awake()
		{
			_trickItems = new List<IAPTrick>();
			// Every asset in the tricks and skills folders is cast directly to its type. One asset
			// of any other type makes the cast throw.
			UnityEngine.Object[] iapTricks = Resources.LoadAll("IAPItems/Tricks");
			for (int i = 0; i < iapTricks.Length; ++i)
			{
				ScriptableObject scriptableObject = (ScriptableObject)iapTricks[i];
				_trickItems.Add((IAPTrick)scriptableObject);
			}

			_skillItems = new List<IAPSkill>();
			UnityEngine.Object[] iapSkills = Resources.LoadAll("IAPItems/Skills");
			for (int i = 0; i < iapSkills.Length; ++i)
			{
				ScriptableObject scriptableObject = (ScriptableObject)iapSkills[i];
				_skillItems.Add((IAPSkill)scriptableObject);
			}
			
			_coinIcons = new List<IAPIcon>();
			// The coin folder also holds the main menu's coin shop items (IAPShopItem): only the
			// IAPIcon coin packs are taken.
			UnityEngine.Object[] coinIcons = Resources.LoadAll("IAPItems/Coins", typeof(IAPIcon));
			for (int i = 0; i < coinIcons.Length; ++i)
			{
				ScriptableObject scriptableObject = (ScriptableObject)coinIcons[i];
				_coinIcons.Add((IAPIcon)scriptableObject);
			}
		}
		
		void Start () 
		{
			// Plain assignment, so this replaces any tab-change handler already on the manager.
			m_iapTabManager.me_onTabChange = OnTabChange;
			_iapManager = ApplicationFactory.GetIAPManager();
			_vem = ApplicationFactory.GetVirtualEconomicManager();
			// Purchase completion arrives through this event rather than as a result of
			// InitialPurchase.
			_iapManager.m_onPurchaseComplete += OnPurchaseComplete;
			_itemHUDs = new List<IAPItemHUD>();
			
			// Relies on the lists filled in Awake and builds rows for whichever tab starts
			// selected.
			UpdateIAPItemList(m_iapTabManager.m_currentType);
			UpdateCoins();
		}

		private void OnPurchaseComplete (PurchasableItem item)
		{
			UpdateCoins();
		}
		
		void UpdateCoins () 
		{
		}

		private void OnTabChange(UITabButton m_tabButton)
		{
			UpdateIAPItemList(m_iapTabManager.m_currentType);
		}
		
		private void ClearItemHUDS()
		{
			for (int i = 0; i < _itemHUDs.Count; ++i)
			{
				// Destroy only takes effect at the end of the frame, so each row is detached first
				// to keep the Reposition call in the same update from laying it out.
				_itemHUDs[i].transform.parent = null;
				Destroy(_itemHUDs[i].gameObject);
			}
			
			_itemHUDs.Clear();
		}

		private void UpdateIAPItemList (EIAPTabType tabButtonType)
		{
			ClearItemHUDS();

			// Tab types other than these three leave the grid empty.
			if (tabButtonType == EIAPTabType.COIN)
			{
				Transform gridTransform = m_uiGrid.transform;
				for (int i = 0; i < _coinIcons.Count; ++i)
				{
					IAPItemHUD itemHUD = Instantiate(m_IAPItemPrefab) as IAPItemHUD;
					Transform itemTransform = itemHUD.transform;
					itemTransform.parent = gridTransform;
					itemTransform.localPosition = Vector3.zero;
					itemTransform.localScale = Vector3.one;
					IAPIcon iapIcon = _coinIcons[i];
					// A null lookup still yields a row, but its button does nothing on release
					// because IAPItemHUD only buys when it holds an item.
					PurchasableItem item = _iapManager.GetPurchasableById(iapIcon.m_id);
					itemHUD.Initialize(iapIcon.m_icon, iapIcon.m_name, iapIcon.m_count, item, this);
					
					_itemHUDs.Add(itemHUD);
				}
			}
			else if (tabButtonType == EIAPTabType.ABILITY)
			{	
				Transform gridTransform = m_uiGrid.transform;
				for (int i = 0; i < _skillItems.Count; ++i)
				{
					IAPItemHUD itemHUD = Instantiate(m_IAPItemPrefab) as IAPItemHUD;
					Transform itemTransform = itemHUD.transform;
					itemTransform.parent = gridTransform;
					itemTransform.localPosition = Vector3.zero;
					itemTransform.localScale = Vector3.one;
					IAPSkill iapSkill = _skillItems[i];
					itemHUD.Initialize(iapSkill, this);
					
					_itemHUDs.Add(itemHUD);
				}
			}
			else if (tabButtonType == EIAPTabType.TRICK)
			{	
				Transform gridTransform = m_uiGrid.transform;
				for (int i = 0; i < _trickItems.Count; ++i)
				{
					IAPItemHUD itemHUD = Instantiate(m_IAPItemPrefab) as IAPItemHUD;
					Transform itemTransform = itemHUD.transform;
					itemTransform.parent = gridTransform;
					itemTransform.localPosition = Vector3.zero;
					itemTransform.localScale = Vector3.one;
					IAPTrick iapTrick = _trickItems[i];
					itemHUD.Initialize(iapTrick, this);
					
					_itemHUDs.Add(itemHUD);
				}
			}
			
			// Lays the new rows out and scrolls the panel back to its start.
			m_uiGrid.Reposition();
			m_itemDraggablePanel.ResetPosition();
		}

		public void OnBuyItem(PurchasableItem item)
		{
			_iapManager.InitialPurchase(item.Id);
		}
		
		public void OnUpgradeSkill(uint nutCount, uint wrenchCount, SkillManager.ESkillTypes skillType)
		{
			if(_vem.ConsumeNutsAndWrenches(nutCount, wrenchCount))
			{
				// Two business events are sent per purchase: nuts logged as Coin and wrenches as
				// Diamond, both cast from uint to int.
				GA.API.Business.NewEvent("Purchase:" + skillType, "Coin", (int)nutCount);
				GA.API.Business.NewEvent("Purchase:" + skillType, "Diamond", (int)wrenchCount);
				m_skillManager.UpgradeSkill(skillType);
				// Saved only after the upgrade has been applied.
				_vem.SavePurchaseInfo();
			}
			else
			{
				print("Buy More Coins!!!" );  
			}
		}
		
		public void OnPurchaseTrick(uint nutCount, uint wrenchCount, Fenrivel.Trick.ETrick trick)
		{
			if(_vem.ConsumeNutsAndWrenches(nutCount, wrenchCount))
			{
				GA.API.Business.NewEvent("Purchase:" + trick, "Coin", (int)nutCount);
				GA.API.Business.NewEvent("Purchase:" + trick, "Diamond", (int)wrenchCount);
				m_skillManager.PurchaseTrick(trick);
				// Tricks are recorded in both the skill manager and the local player profile
				// before saving.
				ApplicationFactory.GetLocalPlayerProfile().AddOwnTrick(trick);
				_vem.SavePurchaseInfo();
			}
			else
			{
				print("Buy More Coins!!!" );  
			}
		}
	}
}
