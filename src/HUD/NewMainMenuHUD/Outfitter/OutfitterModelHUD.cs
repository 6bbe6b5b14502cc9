/*
 * Connects the outfitter screen to the bike and character customizations. It reports the displayed
 * model's category, model type and set ID, and applies a virtual good set's parts and colors to
 * the matching customization for preview. It also saves a set into the per-category serialize
 * info, which is then written to the local player profile. NewMainMenuModelHUD decides which
 * category is active, and the four references are serialized fields set in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
    [Serializable]
	public class OutfitterModelHUD : IModelInfo
	{
        /// <summary>
        /// Categories other than BIKE and HUMANOID fall back to the character's model type, unlike
        /// GetModelType, which returns NONE for them.
        /// </summary>
        public EModelType m_currentModelType
        {
            get
            {
                if (_newMainMenuModelHUD.m_modelCategory == EModelCategory.BIKE)
                {
                    return _bikeCustomization.m_currentModelType;    
                }
                else if (_newMainMenuModelHUD.m_modelCategory == EModelCategory.HUMANOID)
                {
                    return _characterCustomization.m_currentModelType;
                }
                return _characterCustomization.m_currentModelType;
            }
        }

        public EModelCategory m_currentModelCategory
        {
            get
            {
                return _newMainMenuModelHUD.m_modelCategory;
            }
        }

        [SerializeField]
        private CharacterCustomization      _characterCustomization;
        [SerializeField]
        private BikeCustomization      _bikeCustomization;
        [SerializeField]
        private CustomizeSerialization       _customizeSerialization;
        [SerializeField]
        private NewMainMenuModelHUD          _newMainMenuModelHUD;

        /// <summary>
        /// Called by the outfitter's back button; it hands the local profile to the serializer so
        /// the current character's saved skin is applied again.
        /// </summary>
        public void SetModelToPlayerProfile()
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(playerProfile);
        }
        
        #region get current model

        /// <summary>
        /// Returns null when the category is neither bike nor humanoid; SetBuyHUD treats null as no
        /// highlight.
        /// </summary>
        public string GetCurrentModelSetID()
        {
            BaseCustomization baseCustomization = GetBaseCustomization(m_currentModelCategory);
            if (baseCustomization != null)
            {
                return baseCustomization.GetSetID();
            }
            return null;
        }

        private BaseCustomization GetBaseCustomization(EModelCategory modelCategory)
        {
            if (modelCategory == EModelCategory.BIKE)
            {
                return _bikeCustomization;
            }
            else if (modelCategory == EModelCategory.HUMANOID)
            {
                return _characterCustomization;
            }
            return null;
        }

        private EModelType GetModelType()
        {
            if (m_currentModelCategory == EModelCategory.BIKE)
            {
                return _bikeCustomization.m_currentModelType;
            }
            else if (m_currentModelCategory == EModelCategory.HUMANOID)
            {
                return _characterCustomization.m_currentModelType;
            }
            return EModelType.NONE;
        }
        #endregion

        #region set model
        public void SetModel(VirtualGoodSetInfo virtualGoodSetInfo)
        {
            // The customization is chosen by the set's own category, not by the category currently
            // displayed.
            BaseCustomization baseCustomization = GetBaseCustomization(virtualGoodSetInfo.m_modelCategory);
            VirtualGoodPart[] virtualGoodParts = virtualGoodSetInfo.m_virtualGoodParts;
            Dictionary<EColorMask, VirtualGoodColor> colorDict = virtualGoodSetInfo.m_displayVirtualGoodColor;

            for (int i = 0; i < virtualGoodParts.Length; ++i)
	        {		        
                // Each part's element key depends on the customization's current model type; then
                // every display color in the set is applied to that part, one mask at a time.
                string elementKey = virtualGoodParts[i].GetElementKey(baseCustomization.m_currentModelType);
                baseCustomization.SetElement(virtualGoodParts[i].m_part, elementKey);
                foreach (KeyValuePair<EColorMask, VirtualGoodColor> kvp in colorDict)
                {
                    baseCustomization.SetColor(virtualGoodParts[i].m_part, kvp.Key, kvp.Value.m_color);
                }
            }
        }

        public void SaveModel(VirtualGoodSetInfo virtualGoodSetInfo)
        {
            // The whole dictionary is fetched because every category is saved together below; the
            // indexer needs an entry for the set's category.
            Dictionary<EModelCategory, CustomSerializeInfo> modelCharacterSerializeInfo = _customizeSerialization.GetModelCharacterSerializeInfo();
            CustomSerializeInfo serializeInfo = modelCharacterSerializeInfo[virtualGoodSetInfo.m_modelCategory];

            VirtualGoodPart[] virtualGoodParts = virtualGoodSetInfo.m_virtualGoodParts;
            Dictionary<EColorMask, VirtualGoodColor> colorDict = virtualGoodSetInfo.m_displayVirtualGoodColor;
            // Element keys here use the displayed category's model type, whereas SetModel uses the
            // model type of the set's own customization.
            EModelType modelType = GetModelType();
            for (int i = 0; i < virtualGoodParts.Length; ++i)
            {
                VirtualGoodPart virtuagGoodPart = virtualGoodParts[i];
                serializeInfo.SetElementKey(virtuagGoodPart.m_part, virtuagGoodPart.GetElementKey(modelType));
                foreach (KeyValuePair<EColorMask, VirtualGoodColor> kvp in colorDict)
                {
                    serializeInfo.SetColor(virtuagGoodPart.m_part, kvp.Key, kvp.Value.m_color);
                }
            }

            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            // Once the serialize info holds the set, all categories are saved for the profile's
            // current character, then SetModel applies the set so the displayed model matches the
            // saved data.
            _customizeSerialization.SaveCustomizeInfoToProfile(playerProfile.m_currentCharacter, modelCharacterSerializeInfo, playerProfile);
            SetModel(virtualGoodSetInfo);
        }
        #endregion
    }
}
