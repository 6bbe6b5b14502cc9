/*
 * Describes one customization set asset: its model category, whether it counts as an outfit, its
 * lock info, icons, upgrade list and the part infos it contains. Initialize turns the serialized
 * part infos into two lookups, from part id to NewPartInfo and from model type to element id to
 * PartCustomElement. It also resolves the display default colors against the palette. Until
 * Initialize runs with part infos present, both lookups are null. OnEnable clears the flag, so
 * they are rebuilt on the next Initialize after the asset is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
namespace Fenrivel.Customization
{
    public class CustomizationSetInfo : ScriptableObject
    {
        [SerializeField][HideInInspector]
        private DefaultColorInfo[] _displayDefaultColorInfoes;

        [SerializeField]
        private bool _isThisSetAnOutfit = true;

        [SerializeField]
        private EModelCategory _modelCategory;

        [HideInInspector][SerializeField]
        private IconInfo[] _icons;

        [SerializeField]
        private Fenrivel.ContentLock.ContentLockInfo _lockInfo;

        [SerializeField][HideInInspector]
        private NewPartInfo[] _newPartInfos;

        /// <summary>
        /// Upgrade data returned for this set when CustomizationInfo matches one of its bike
        /// frames.
        /// </summary>
        public BikePlayer.ObjectUpgradeInfo[] m_objectUpgradeInfoList;
        //- member variables --------------------------------------
        private bool _initialized;

        private Dictionary<string, NewPartInfo> _newPartInfoDict;
        /// <summary>
        /// Maps model type to element id to element. Only the types that match the category get a
        /// bucket.
        /// </summary>
        private Dictionary<EModelType, Dictionary<string, PartCustomElement>> _modelElementDict;

        //- properties --------------------------------------------
        public DefaultColorInfo[] m_displayDefaultColorInfoes
        {
            get
            {
                Assert();
                return _displayDefaultColorInfoes;
            }
        }

        public bool m_isThisSetAnOutfit
        {
            get { Assert(); return this._isThisSetAnOutfit; }
        }
        public EModelCategory m_modelCategory
        {
            get { Assert(); return this._modelCategory; }
        }

        public ContentLock.ContentLockInfo m_lockInfo
        {
            get { Assert(); return this._lockInfo; }
        }
        public ReadOnlyCollection<NewPartInfo> m_newPartInfoes
        {
            // Wraps the same array without copying, so callers see the serialized part infos but
            // cannot replace entries.
            get { Assert(); return Array.AsReadOnly(this._newPartInfos); }
        }

        public string m_SetID
        {
            get { Assert(); return this.name; }
        }

        public string m_name
        {
            get { return this.name; }
        }
     
        private void Assert()
        {
        }

        private void OnEnable()
        {
            // Resetting here makes each enable rebuild the dictionaries on the next Initialize,
            // instead of relying on state left from before the asset was enabled.
            this._initialized = false;
        }
        public Dictionary<string, NewPartInfo> m_newPartInfoDict
        {
            get
            {
                Assert();
                return _newPartInfoDict;
            }
        }

        public Dictionary<EModelType, Dictionary<string, PartCustomElement>> m_customElementDict
        {
            get { Assert(); return _modelElementDict; }
        }
        public void Initialize(CustomizationColorInfo[] availableColors)
        {
            if (!this._initialized)
            {
                // Display default colors receive the palette on every call until the flag is set.
                // DefaultColorInfo itself ignores calls after its first.
                if(_displayDefaultColorInfoes != null)
                {
                    for(int i =0; i < _displayDefaultColorInfoes.Length;i++)
                    {
                        _displayDefaultColorInfoes[i].Initialize(availableColors);
                    }
                }
                if(_newPartInfos != null)
                {
                    // The flag is set only when part infos exist, so a set without them is tried
                    // again on each call and keeps null lookups.
                    this._initialized = true;
                    _newPartInfoDict = new Dictionary<string, NewPartInfo>();
                    _modelElementDict = new Dictionary<EModelType, Dictionary<string, PartCustomElement>>();
                    // Humanoid sets get MALE and FEMALE buckets and bike sets get a BIKE bucket.
                    // An element of any other type, or a duplicate part or element id, makes the
                    // lookups and Add calls below throw.
                    if (_modelCategory == EModelCategory.HUMANOID)
                    {
                        _modelElementDict.Add(EModelType.MALE, new Dictionary<string, PartCustomElement>());
                        _modelElementDict.Add(EModelType.FEMALE, new Dictionary<string, PartCustomElement>());
                    }
                    else if (_modelCategory == EModelCategory.BIKE)
                    {
                        _modelElementDict.Add(EModelType.BIKE, new Dictionary<string, PartCustomElement>());
                    }

                    for (int i = 0; i < _newPartInfos.Length; i++)
                    {
                        // Each part info is initialized with this set before its elements are
                        // read.
                        _newPartInfos[i].Initialize(this);
                        _newPartInfoDict.Add(_newPartInfos[i].m_id, _newPartInfos[i]);
                        ReadOnlyCollection<PartCustomElement> partCustomElementList = _newPartInfos[i].m_partCustomElements;
                        for (int j = 0; j < partCustomElementList.Count; j++)
                        {
                            EModelType modelType = partCustomElementList[j].m_modelType;
                            string partCustomId = partCustomElementList[j].m_id;
                            _modelElementDict[modelType].Add(partCustomId, partCustomElementList[j]);
                        }
                    }
                }
               
            }
        }

        public void GetCustomSetIcon(EModelType modelType, out Texture2D icon)
        {
            Assert();

            icon = null;
                
            // Returns the first icon whose model type matches. A humanoid set with no match falls
            // back to its first non-null icon, so a female request on a set with only a male icon
            // gets the male icon. A bike set with no match returns null.
            for(int i = 0; i < _icons.Length;i++)
            {
                if(_icons[i].m_modelType == modelType)
                {
                    icon = _icons[i].m_icon;
                    return;
                }
            }

            if(icon == null && _modelCategory == EModelCategory.HUMANOID)
            {
                for (int i = 0; i < _icons.Length; i++)
                {
                    if ( _icons[i].m_icon != null)
                    {
                        icon = _icons[i].m_icon;
                        return;
                    }
                }
            }
        }
    }
    [Serializable]
    public class IconInfo
    {
        [SerializeField]
        private EModelType _modelType;
        [SerializeField]
        private Texture2D _icon;

        public EModelType m_modelType
        {
            get { return this._modelType; }
        }

        public Texture2D m_icon
        {
            get { return this._icon; }
        }
            
    }
 
}
