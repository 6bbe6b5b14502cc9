/*
 * Holds the bike and character customization models and keeps the one matching the category button
 * visible and dressed. Initialize takes effect once: it loads the player's saved skin into the
 * serialization, sets the starting category, and subscribes to the category button and to the HUD
 * data's colour, part and set events. Those handlers apply elements and colours to whichever model
 * is current. A category switch first reloads the HUD data's current serialized info into its
 * model, then toggles which model is shown, and then raises me_onModelChange with the model type.
 */
using System;
using System.Collections.Generic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class ModelPanel : MonoBehaviour 
	{
		[SerializeField]private BikeCustomization _bikeCustomization;
		[SerializeField]private CharacterCustomization _characterCustomization;
        [SerializeField]private ModelCategoryButton _modelCategoryButton;

        private CustomizeSerialization _customizationSerialization;
		private CustomizationHUDData _customizationHUDData;	
        private CustomizeAssetCollection _customizeAssetCollection;  
        
		private PlayerProfile _playerProfile;
		private bool _initialize;
		
        public event Action<EModelType> me_onModelChange;
		
		public BikeCustomization m_bikeCustomization
		{
			get
			{
                return _bikeCustomization;
			}
		}

        public CharacterCustomization m_characterCustomization
		{
			get
			{
                return _characterCustomization;
			}
		}
		
        /// <summary>
        /// Follows the category button live and returns null for NONE. The handlers below
        /// dereference it directly, so they need HUMANOID or BIKE to be set.
        /// </summary>
        public BaseCustomization m_currentBaseCustomization
		{
			get
			{
                if(m_currentModelCategory == EModelCategory.HUMANOID)
                {               
                    return _characterCustomization;
                }
                else if(m_currentModelCategory == EModelCategory.BIKE)
                {
                    return _bikeCustomization;
                }
                return null;
			}
		}
		
		/// <summary>
		/// Humanoid always reports MALE here, whatever the character's gender, and NONE also falls
		/// back to MALE.
		/// </summary>
		public EModelType m_currentModelType
		{
			get
			{
                if(m_currentModelCategory == EModelCategory.BIKE)
                {
                    return EModelType.BIKE;
                }
                else if(m_currentModelCategory == EModelCategory.HUMANOID)
                {
                    return EModelType.MALE;
                }
                return EModelType.MALE;
			}
		}
        
        public EModelCategory m_currentModelCategory
        {
            get
            {
                // The button owns the category; this panel keeps no copy of it.
                return _modelCategoryButton.m_currentModelCategory;
            }
        }
		
		private void Awake()
		{
			_initialize = false;
		}
		
		public void Initialize(CustomizationHUDData customizationHUDData, PlayerProfile playerProfile, CustomizeSerialization customizationSerialization, CustomizeAssetCollection customizeAssetCollection, EModelCategory modelCategory)
		{

			// Later calls are ignored, so the handlers are subscribed only once.
			if(!_initialize)
			{
				_playerProfile = playerProfile;
                _customizationSerialization = customizationSerialization;      
                //set serialization's model information from user
                _customizationSerialization.SetSkinToCurrentCharacterInPlayerProfile(_playerProfile);         
                _customizeAssetCollection = customizeAssetCollection;       
				_customizationHUDData = customizationHUDData;
				// Set before subscribing, so assigning the starting category does not run
				// OnModelCategoryChange.
				_modelCategoryButton.m_currentModelCategory = modelCategory;
				_modelCategoryButton.me_onModelCategoryChange += OnModelCategoryChange;
			
 				_customizationHUDData.me_onColorChanged += OnColorChanged;
 				_customizationHUDData.me_onOutfitPartSelect += OnOutfitPartSelect;
                _customizationHUDData.me_onOutfitSetSelect += OnOutfitSetSelect;
              
                UpdateShowModel(m_currentModelCategory);
				_initialize = true;
			}
		}

        public Dictionary<EModelCategory , CustomSerializeInfo> GetCharacterModelSerializeInfo()
        {
            return _customizationSerialization.GetModelCharacterSerializeInfo();
        }
        
        public bool IsBikePart(EPart part)
        {
            return _customizeAssetCollection.IsBikePart(part);
        }
        
        public bool IsHumanoidPart(EPart part)
        {
            return _customizeAssetCollection.IsHumanoidPart(part);
        }

		private void OnColorChanged(EModelType modelType , EPart part , EColorMask mask , VirtualGoodColor colorGood)
		{	
			// Colours the player cannot use are skipped. modelType is not consulted; the colour
			// goes to whichever model is current.
			if(colorGood.m_canUsed == true)
			{
                m_currentBaseCustomization.SetColor(part , mask , colorGood.m_color);
			}
		}
        private void OnOutfitSetSelect(EModelType modelType , VirtualGoodSetInfo vgsi)
		{
			// Each part in the set is switched to its element for this model type. Then every
			// colour mask the part supports is restored from the current serialized info, so the
			// new element keeps the stored colours. No m_canUsed check is made here; OutfitPanel
			// raises set selection only for sets whose m_canUseWholeSet is true.
			VirtualGoodPart[] virtualGoodParts = vgsi.m_virtualGoodParts;
            BaseCustomization baseCustomization = m_currentBaseCustomization;
            CustomSerializeInfo serializeInfo = _customizationHUDData.m_currentSerializeInfo;
            // Enum.GetValues returns an EColorMask[] at runtime, so this cast yields every
            // declared mask.
            EColorMask[] colorValues = (System.Enum.GetValues(typeof(EColorMask)) as EColorMask[]);
			for(int i = 0 ; i < virtualGoodParts.Length ; i++)
			{
				string elementID = virtualGoodParts[i].GetElementKey(modelType);
                EPart part = virtualGoodParts[i].m_part;
                
                baseCustomization.SetElement(part , elementID);	

                //set proper color
                for(int j = 0 ; j < colorValues.Length ; j++)
                {
                    EColorMask mask = (colorValues[j] as EColorMask?).Value;
                    Color32 color;
                    // A mask is applied only when the part exposes it and the serialized info
                    // holds a colour for it. Other masks keep whatever colour the new element
                    // brought.
                    if(baseCustomization.HasMask(part , mask) && serializeInfo.TryGetColor(part , mask , out color))
                    {
                        baseCustomization.SetColor(part , mask , color);
                    }
                }
			}
		}

		private void OnOutfitPartSelect(EModelType modelType , EPart part , VirtualGoodPart virtualGood)
		{			
			// Goods the player cannot use are skipped entirely, so neither the element nor its
			// colours change.
			if(virtualGood.m_canUsed == true)
			{
                BaseCustomization baseCustomization = m_currentBaseCustomization;
                
                baseCustomization.SetElement(part , virtualGood.GetElementKey(modelType));	

                CustomSerializeInfo serializeInfo = _customizationHUDData.m_currentSerializeInfo;
                EColorMask[] colorValues = (System.Enum.GetValues(typeof(EColorMask)) as EColorMask[]);
                for(int i = 0 ; i < colorValues.Length ; i++)
                {
                    EColorMask mask = (colorValues[i] as EColorMask?).Value;
                    Color32 color;
                    if(baseCustomization.HasMask(part , mask) && serializeInfo.TryGetColor(part , mask , out color))
                    {
                        baseCustomization.SetColor(part , mask , color);
                    }
                }
			}
		}
		
		
        //forcus more on assign virtual good to the model BUT NOT save data to PlayerProfile
		private void OnModelCategoryChange(EModelCategory modelCategory)
		{
			// The info is routed by its own m_modelType to the bike or character model before
			// visibility is toggled.
			AssignCustomSerializeInfoToModelSkin(_customizationHUDData.m_currentSerializeInfo);
            
			UpdateShowModel(modelCategory);
		
			if(me_onModelChange != null)
			{
				me_onModelChange(m_currentModelType);
			}
		}
   	
		private void OnModelGenderChange(EModelGender modelGender)
		{
			// Changes the gender, notifies listeners with the model type, then rereads the used
			// serialized info stored for the current category into the model. The dictionary
			// indexer throws if that category has no entry.
			m_characterCustomization.ChangeGender(modelGender);
            
			if(me_onModelChange != null)
			{
				me_onModelChange(m_currentModelType);
			}
            
            //assign the selected class with the proper serialized Virutalgood
            
            CustomSerializeInfo characterCustomSerializeInfo = _customizationHUDData.m_usedSerializeInfo[m_currentModelCategory];
            
            AssignCustomSerializeInfoToModelSkin(characterCustomSerializeInfo);
		}
		
		private void UpdateShowModel(EModelCategory modelCategory)
		{
			// Exactly one model is active for BIKE or HUMANOID, and NONE hides both.
			_bikeCustomization.gameObject.SetActive(modelCategory == EModelCategory.BIKE);
			_characterCustomization.gameObject.SetActive(modelCategory == EModelCategory.HUMANOID);
		}

            
		//Don't forcus on storeing data to PlayerProfile
		public void AssignPlayerProfileToModelSkin(PlayerProfile playerProfile)
		{  
            _customizationSerialization.SetSkinToCurrentCharacterInPlayerProfile(_playerProfile);		
        }
        
        public void AssignCustomSerializeInfoToModelSkin(CustomSerializeInfo customSerializeInfo)
		{
            //First Decide Model
            if(customSerializeInfo.m_modelType == EModelType.BIKE)
            {
                _bikeCustomization.ReadCustomSerializeInfo(customSerializeInfo);
            }
            else if(customSerializeInfo.m_modelType == EModelType.FEMALE || customSerializeInfo.m_modelType == EModelType.MALE)
            {
                _characterCustomization.ReadCustomSerializeInfo(customSerializeInfo);
            }
		}
        
        private void OnDestroy()
        {
            me_onModelChange = null;
        }
    }
}
