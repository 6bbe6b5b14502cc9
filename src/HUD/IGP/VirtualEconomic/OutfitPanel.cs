/*
 * Fills a scrolling grid with buttons for the outfit parts or outfit sets of the current
 * customization tab, and turns selections into events. Initialize takes effect once: it sets up
 * the tab manager, builds the first list and subscribes to model and tab changes. Every tab or
 * model change destroys the old buttons and rebuilds them. Each button is given this panel as its
 * m_outfitPanel. The public select methods raise me_onOutfitPartSelect or me_onOutfitSetSelect for
 * a new usable choice, and then mark the chosen entry as selected.
 */
using System;
using System.Collections.Generic;
using Fenrivel.Customization;
using Fenrivel.HUD.IGP.VirtualEconomic.Tab;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class OutfitPanel : MonoBehaviour 
	{
		[SerializeField]private UIDraggablePanel _virtualGoodDragablePanel;
		[SerializeField]private UIGrid _virtualGoodGrid;
		[SerializeField]private VirtualGoodHud _prefabVirtualGoodHud;
		[SerializeField]private CustomizationTabManager _customizationTabManager;
		private VirtualEconomicManager _virtualEconomicManager;
		
		private List<VirtualGoodHud> _listVirtualGoodHud;
		private CustomizationHUDData _customizationHUDData;	
		
		private bool _initialize;
		
		public event Action<EModelType , EPart , VirtualGoodPart> me_onOutfitPartSelect; // (vitualGoodPart)
		public event Action<EModelType , VirtualGoodSetInfo> me_onOutfitSetSelect;//(setID)
		public event Action<EModelType , EPart , VirtualGoodPart> me_onSelectPartTab;    
		public event Action<EModelType , VirtualGoodSetInfo> me_onSelectSetTab;    
		
        public EPart m_currentPart
        {
             get
			{
                return _customizationTabManager.m_currentPart;
			}
        }
        
        public Tab.TabCustomizeInfo m_currentCustomTab
        {
            get
            {
                return _customizationTabManager.m_currentCustomTab;
            }
        }
        
		private void Awake()
		{
			_initialize = false;
		}
		
		public void Initialize(CustomizationHUDData customizationHUDData , VirtualEconomicManager virtualEconomicManager)
		{
			// A second call neither rebuilds the list nor subscribes the handlers again.
			if(!_initialize)
			{
				_virtualEconomicManager = virtualEconomicManager;			
				_initialize = true;
				_listVirtualGoodHud = new List<VirtualGoodHud>();
				_customizationHUDData = customizationHUDData;
				// The tab manager gets the starting category before its m_currentCustomTab is read
				// for the first list.
				_customizationTabManager.Initialize(_customizationHUDData.m_currentModelCategory);
			
				ClearAndCreateVirtualGoodList(_virtualEconomicManager , _customizationTabManager.m_currentCustomTab);
			
				//register action
				_customizationHUDData.me_onModelChanged += OnModelChange;
	
				_customizationTabManager.me_onCustomTabChange += OnOutfitTabChange;
								
				_customizationTabManager.Initialize(_customizationHUDData.m_currentModelCategory);
			}
		}
		
		public void OnVirtualGoodPartSelect(VirtualGoodPart vg)
		{
            EModelType modelType = _customizationHUDData.m_currentModelType;
            CustomSerializeInfo serializeInfo = _customizationHUDData.m_currentSerializeInfo;            
            string currentElementKey;
            // The event fires when the current part has no stored element key yet, or when the
            // clicked good maps to a different, usable element for this model type. Example: a
            // SHIRT slot holding key A plus a usable good with key B fires the event, but clicking
            // the key A good again does not. The list highlight moves to the clicked good either
            // way.
            if(!serializeInfo.TryGetElementKey(m_currentPart , out currentElementKey) || (vg.GetElementKey(modelType) != currentElementKey && vg.m_canUsed == true && me_onOutfitPartSelect != null))
            {
                me_onOutfitPartSelect(modelType , m_currentPart , vg);
            }
			
			UpdateVirtualGoodList(vg.m_id);
		}
		
		public void OnVirtualGoodSetSelect(VirtualGoodSetInfo vgsi)
		{
            EModelCategory modelCategory = _customizationHUDData.m_currentModelCategory;
            // A set already in use for this category, or one that cannot be used whole, raises
            // nothing, but its entry is still highlighted.
            if(!_customizationHUDData.IsUsingCustomizeSet(modelCategory, vgsi.m_setID))
            {
                if(vgsi.m_canUseWholeSet == true)
                {
                    if(me_onOutfitSetSelect != null)
                    {
                        me_onOutfitSetSelect(_customizationHUDData.m_currentModelType ,  vgsi);
                    }

                }
            }
			UpdateVirtualGoodList(vgsi.m_setID);
		}
		
		private void OnOutfitTabChange(Tab.TabCustomizeInfo tabInfo)
		{
			ClearAndCreateVirtualGoodList(_virtualEconomicManager , tabInfo);
			
			EModelType modelType = _customizationHUDData.m_currentModelType;
			// A part tab reports the good for the element stored for that part. A set tab reports
			// the set in use for the category, or null when there is none.
			if(tabInfo.m_isSet == false)
			{
				if(me_onSelectPartTab != null)
				{
                    string elementID;
                    CustomSerializeInfo serializeIngo = _customizationHUDData.m_currentSerializeInfo;
                    // The bool result is not checked, so the lookup receives whatever elementID
                    // holds after the call.
                    serializeIngo.TryGetElementKey(tabInfo.m_part , out elementID);
                    VirtualGoodPart virtualGoodPart = _virtualEconomicManager.GetVirtualGoodPartByElementID(elementID);
                        
					me_onSelectPartTab(modelType , m_currentPart ,  virtualGoodPart);
				}
			}
			else if(tabInfo.m_isSet == true)
			{
				if(me_onSelectSetTab != null)
                {
                    string currentSetID = _customizationHUDData.GetUsedCustomizeSetID(_customizationHUDData.m_currentModelCategory);
                    VirtualGoodSetInfo vgsi = null;
                    if(currentSetID != null)
                    {	
                        vgsi = _virtualEconomicManager.m_modelSetGood[currentSetID];
                    }
                   
                    me_onSelectSetTab(modelType , vgsi);
				}
			}
		}
        
		private void OnModelChange(EModelType modelType)
		{
            // The tab set is switched only when the category differs. The list is rebuilt in every
            // case, because the icons depend on the model type.
            if(_customizationHUDData.m_currentModelCategory != _customizationTabManager.m_modelCategory)
            {
                _customizationTabManager.SwitchModelCategory(_customizationHUDData.m_currentModelCategory);
            }
			ClearAndCreateVirtualGoodList(_virtualEconomicManager , m_currentCustomTab);
		}
        
		private VirtualGoodHud CreateVirtualGoodHudPrototype(VirtualGoodHud prefabVirtualGoodHud , Transform gridTransform)
		{
			// Each button is a fresh prefab copy parented under the grid with its local position
			// and scale reset, so the grid's Reposition can lay it out.
			VirtualGoodHud virtualGoodHud = Instantiate(prefabVirtualGoodHud) as VirtualGoodHud;
			Transform virtualGoodHudTransform = virtualGoodHud.m_cachTransform;
			
			virtualGoodHudTransform.parent = gridTransform;
			virtualGoodHudTransform.localPosition = Vector3.zero;
			virtualGoodHudTransform.localScale = Vector3.one;
			
			virtualGoodHud.m_outfitPanel = this;
			
			return virtualGoodHud;
		}

		private void CreateVirtualGoodHud(VirtualGoodHud prefabVirtualGoodHud , Transform gridTransform , VirtualEconomicManager vm , string goodID , bool isSelect , ref List<VirtualGoodHud> listVirtualGoodHud)
		{  
            EModelType modelType = _customizationHUDData.m_currentModelType;
			VirtualGoodHud virtualGoodHud = CreateVirtualGoodHudPrototype(prefabVirtualGoodHud , gridTransform);
			// Set IDs are checked before single parts, so an ID present in both tables is shown as
			// a set. A set's icon is its SHIRT part for humanoids and its BIKE_FRAME part for
			// bikes; NONE leaves the texture null.
			if(vm.m_modelSetGood.ContainsKey(goodID) == true)
			{
				VirtualGoodSetInfo virtualGoodSetInfo = vm.m_modelSetGood[goodID];
				virtualGoodHud.m_virtualGoodSetInfo = virtualGoodSetInfo;
				Texture2D texture = null;
				//For character, Use Shirt as icon,  for bike , use bike as icon
                if(_customizationHUDData.m_currentModelCategory == EModelCategory.HUMANOID)
                {
					VirtualGoodPart virtuaGoodPart = virtualGoodSetInfo.GetVirtualGoodPart(EPart.SHIRT);
                    texture = virtuaGoodPart.GetElementIcon(modelType);
                }
                else if(_customizationHUDData.m_currentModelCategory == EModelCategory.BIKE)
                {
                    VirtualGoodPart virtuaGoodPart = virtualGoodSetInfo.GetVirtualGoodPart(EPart.BIKE_FRAME);
                    texture = virtuaGoodPart.GetElementIcon(modelType);
                }
				
				virtualGoodHud.m_icon.mainTexture = texture;
			}
			else if(vm.m_allVirtualGood.ContainsKey(goodID) == true)
			{
				VirtualGoodPart virtualGoodPart = vm.m_allVirtualGood[goodID] as VirtualGoodPart;
				virtualGoodHud.m_virtualGoodPart = virtualGoodPart;
				virtualGoodHud.m_icon.mainTexture = virtualGoodPart.GetElementIcon(modelType);
			}
			
			virtualGoodHud.m_select = isSelect;
			virtualGoodHud.m_equip = isSelect;
			listVirtualGoodHud.Add(virtualGoodHud);
		}
		
		private bool CanWeUseThisGoodID(VirtualEconomicManager vm , string id)
		{
			// Null or empty IDs are never shown. A set counts as usable when it can be used whole,
			// and a single part counts as usable when some whole-usable set contains it. Example:
			// a part that appears only in sets that cannot be used whole is hidden.
			if(string.IsNullOrEmpty(id) == true)
			{
				return false;
			}
			
			if(vm.m_modelSetGood.ContainsKey(id) == true)
			{
				return vm.m_modelSetGood[id].m_canUseWholeSet;
			}
			else if(vm.m_allVirtualGood.ContainsKey(id) == true)
			{
				foreach (KeyValuePair<string, VirtualGoodSetInfo> kvp in vm.m_modelSetGood)
				{
					VirtualGoodPart virtualGoodPart = vm.m_allVirtualGood[id] as VirtualGoodPart;
					if(kvp.Value.m_canUseWholeSet == true && kvp.Value.ContainThisVirtualGoodPart(virtualGoodPart) == true)
					{
						return true;
					}
				}
			}
			return false;
		} 
        
		private void ClearVirtualGoodList()
		{
			for(int i = 0 ; i < _listVirtualGoodHud.Count ; i++)
			{
				// Destroy removes the object only at the end of the frame, so unparenting first
				// keeps a Reposition in the same frame from counting it.
				_listVirtualGoodHud[i].m_cachTransform.parent = null;
				Destroy(_listVirtualGoodHud[i].gameObject);
			}
			_listVirtualGoodHud.Clear();
		}
		
		
		public void UpdateVirtualGoodList(string id)
		{
			for(int i = 0 ; i < _listVirtualGoodHud.Count ; i++)
			{
				// Entries are matched by ID, so the given one becomes the only entry highlighted
				// and equipped. An ID not in the list clears every entry.
				bool theSelectOne = _listVirtualGoodHud[i].m_id == id;
				_listVirtualGoodHud[i].m_equip = theSelectOne;
				_listVirtualGoodHud[i].m_select  = theSelectOne;
			}
		}
		
		private void ClearAndCreateVirtualGoodList(VirtualEconomicManager vm , Tab.TabCustomizeInfo tabInfo)
		{
			ClearVirtualGoodList();
			
			//this function is the center of roll item...
			string selectedVirtualPartID = null;
			List<string> listVirtualGood_ID = null;
            EModelCategory modelCategory = _customizationHUDData.m_currentModelCategory;
			// Set tabs list the category's available sets with the used set first. Part tabs list
			// the goods available for the tab's part, with the good matching the stored element
			// first.
			if(tabInfo.m_isSet == true)
			{
                selectedVirtualPartID = _customizationHUDData.GetUsedCustomizeSetID(modelCategory);
                listVirtualGood_ID = _customizationHUDData.m_availableGoodSetInfo[modelCategory];
			}
			else if(tabInfo.m_isSet == false)
			{
                string elementKey;
                CustomSerializeInfo serializeInfo = _customizationHUDData.m_currentSerializeInfo;
                serializeInfo.TryGetElementKey(tabInfo.m_part , out elementKey);
				selectedVirtualPartID = vm.GetVirtualGoodPartByElementID(elementKey).m_id ;
                listVirtualGood_ID = _customizationHUDData.m_availableGoodParts[tabInfo.m_part];
			}
			
			Transform girdTransform = _virtualGoodGrid.transform;
            
			//Create The selected one...
			if(CanWeUseThisGoodID(vm , selectedVirtualPartID) == true)
			{
                CreateVirtualGoodHud(_prefabVirtualGoodHud , girdTransform , vm , selectedVirtualPartID ,true , ref _listVirtualGoodHud);
			}
			
			
			
			for(int i = 0 ; i < listVirtualGood_ID.Count ; i++)
			{
			
				if(listVirtualGood_ID[i] != selectedVirtualPartID && CanWeUseThisGoodID(vm , listVirtualGood_ID[i]) == true)
				{	
                    CreateVirtualGoodHud(_prefabVirtualGoodHud , girdTransform, vm , listVirtualGood_ID[i] , false , ref _listVirtualGoodHud);
				}
			}
			
			_virtualGoodGrid.Reposition();
			// Scrolls back to the start after every rebuild.
			_virtualGoodDragablePanel.SetDragAmount(0.0f , 0.0f , false);
		}
        
        
        void OnDestroy()
        {
            me_onOutfitPartSelect = null;
            me_onSelectPartTab = null;
            me_onSelectSetTab = null;
            me_onOutfitSetSelect = null;
        }
	}
}
