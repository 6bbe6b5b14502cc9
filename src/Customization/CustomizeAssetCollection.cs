/*
 * Loads the shared CustomizationInfo asset from Resources once and reshapes it into lookup tables.
 * It copies the available colors into a list and the default free colors into a dictionary keyed
 * by color mask. It also walks every customization set and builds flat dictionaries of sets by set
 * ID, of parts by part ID, and of custom elements by element key, merged across all model types.
 * The remaining members are small classifiers for model types and EPart flags.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenrivel.BikePlayer;

namespace Fenrivel.Customization
{
	public class CustomizeAssetCollection 
	{
        /// <summary>
        /// Three-state result code with fail, searching and success values.
        /// </summary>
        public enum EError
        {
            FAIL,
            SEARCHING, 
            SUCCESS,
        }
        private readonly CustomizationInfo _customizationInfo;
        /// <summary>
        /// Every customization set, keyed by its m_SetID.
        /// </summary>
        public readonly Dictionary<string, CustomizationSetInfo> m_customSetDict;
        /// <summary>
        /// Parts of all sets flattened into one table keyed by part ID.
        /// </summary>
        public readonly Dictionary<string, NewPartInfo> m_newPartInfoDict;
        /// <summary>
        /// Custom elements of every set and model type flattened into one table, keyed by the same
        /// keys the per-set dictionaries use.
        /// </summary>
        public readonly Dictionary<string, PartCustomElement> m_customElementDict;

        /// <summary>
        /// Everything is built here eagerly. Dictionary.Add throws ArgumentException on a repeated
        /// key, so a set ID, part ID, default color mask or element key that appears twice in the
        /// asset makes construction fail.
        /// </summary>
        public CustomizeAssetCollection()
        {
            _customizationInfo = UnityEngine.Resources.Load("Customization/CustomizationInfo", typeof(CustomizationInfo)) as CustomizationInfo;
            // The auto-property has a private setter, so the list is assigned here and its
            // reference cannot be replaced from outside.
            this.m_availableColor = new List<CustomizationColorInfo>();
            
            foreach(CustomizationColorInfo colorInfo in _customizationInfo.m_availableCustomColors )
            {
                this.m_availableColor.Add(colorInfo);
            }
            //populate free colors
            this.m_defaultFreeColorInfo = new Dictionary<EColorMask, CustomizationColorInfo>();
            DefaultColorInfo[] defaultFreeColors = _customizationInfo.m_defaultColorInfo;
            for (int i = 0; i < defaultFreeColors.Length; i++)
            {
                this.m_defaultFreeColorInfo.Add(defaultFreeColors[i].m_colorMask, defaultFreeColors[i].m_customizationColorInfo);
            }

            //-----------------------------------------------------------------------------
            this.m_customSetDict = new Dictionary<string, CustomizationSetInfo>();
            this.m_customElementDict = new Dictionary<string, PartCustomElement>();
            this.m_newPartInfoDict = new Dictionary<string, NewPartInfo>();
            
            foreach (CustomizationSetInfo info in _customizationInfo.m_customizationSetInfoes)
            {
                this.m_customSetDict.Add(info.m_SetID, info);
                //---
                ReadOnlyCollection<NewPartInfo> newPartInfoList = info.m_newPartInfoes;
                for (int i = 0; i < newPartInfoList.Count; i++)
                {
                    m_newPartInfoDict.Add(newPartInfoList[i].m_id, newPartInfoList[i]);
                }

                //---
                Dictionary<EModelType, Dictionary<string, PartCustomElement>> partCustomElementModelDict = info.m_customElementDict;
                // Each set stores elements per model type. Flattening them means element keys must
                // be unique across model types and across sets, not only inside one dictionary.
                foreach (Dictionary<string, PartCustomElement> partCustomElementDict in partCustomElementModelDict.Values)
                {
                    foreach (KeyValuePair<string, PartCustomElement> customElementIdPair in partCustomElementDict)
                    {
                        this.m_customElementDict.Add(customElementIdPair.Key, customElementIdPair.Value);
                    }
                }
            }
        }

        public CustomizationInfo m_customizationInfo
        {
            get { return _customizationInfo; }
        }

        /// <summary>
        /// Forwards to the loaded asset's own lookup by frame model name.
        /// </summary>
        public ObjectUpgradeInfo[] GetObjectUpgradeInfoListByFrame(string frameNameModel)
        {
            return m_customizationInfo.GetObjectUpgradeInfoListByFrame(frameNameModel);
        }

        public List<CustomizationColorInfo> m_availableColor
        {
            get;
            private set;
        }

        public Dictionary<EColorMask, CustomizationColorInfo> m_defaultFreeColorInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Only FEMALE and MALE count as humanoid. Every other model type returns false.
        /// </summary>
        public bool IsHumanoidModel(EModelType modelType)
        {
            return modelType == EModelType.FEMALE || modelType == EModelType.MALE;
        }

        public bool IsBikeModel(EModelType modelType)
        {
            return modelType == EModelType.BIKE;
        }

        /// <summary>
        /// EPart is treated as flags. A part counts as humanoid if it shares any bit with the
        /// body parts, head to gloves.
        /// </summary>
        public bool IsHumanoidPart(EPart part)
        {
            return (part & (EPart.HEAD | EPart.HELMET | EPart.SHOES | EPart.PANT | EPart.SHIRT | EPart.GLOVES)) > 0;
        }

        /// <summary>
        /// Same flag test as IsHumanoidPart. It is true when the part shares any bit with the frame
        /// or the wheels, so a value with both humanoid and bike bits passes both tests.
        /// </summary>
        public bool IsBikePart(EPart part)
        {
            return  (part & (EPart.BIKE_FRAME | EPart.BIKE_WHEELS)) > 0;
        }

        private void Assert(EModelType modelType, EPart part)
        {
        }
	}
}
