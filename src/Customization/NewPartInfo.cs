/*
 * Serializable description of one part in a customization set: its name, EPart slot, price tiers
 * and currency, plus one custom element per model type. Initialize must be called with the owning
 * set before any set-based property is read, and it passes this part down to each element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace Fenrivel.Customization
{
    [Serializable]
    public class NewPartInfo
    {
        [SerializeField] string _name;
        [SerializeField] EPart _part;

        [SerializeField] private int _nutPriceTier;
        [SerializeField] private int _wrenchPriceTier;
        [SerializeField]
        private IGP.VirtualEconomic.EUsedCurrency _usedCurrency;

        /// <summary>
        /// Not serialized, because private fields need SerializeField. It is null until Initialize
        /// runs, and m_setID, m_modelCategory and m_id read through it.
        /// </summary>
        private CustomizationSetInfo _customizationSetInfo;
        [SerializeField][HideInInspector]
        private int _index;

        [SerializeField] [HideInInspector]
        private PartCustomElement[] _partCustomElements;

        // properties ------------------------------------------------------------
        public string m_name
        {
            get { return this._name; }
        }

        public EPart m_part
        {
            get { return _part; }
        }
        public int m_nutPriceTier
        {
            get { return this._nutPriceTier; }
        }
        public int m_wrenchPriceTier
        {
            get { return this._wrenchPriceTier; }
        }
        public ReadOnlyCollection<PartCustomElement> m_partCustomElements
        {
            get { return Array.AsReadOnly(this._partCustomElements); }
        }

        public string m_setID
        {
            get { return this._customizationSetInfo.m_SetID; }
        }

        public EModelCategory m_modelCategory
        {
            get { return this._customizationSetInfo.m_modelCategory; }
        }

        /// <summary>
        /// In an outfit set the ID is the set ID followed by the part name, so set "S1" with HELMET
        /// gives "S1HELMET". In other sets the stored index is appended instead, so index 3 gives
        /// "S13".
        /// </summary>
        public string m_id
        {
            get { 
                  if(_customizationSetInfo.m_isThisSetAnOutfit)
                        return  m_setID  + m_part.ToString();
                  else 
                        return m_setID + _index; 
            }
        }

        //------------------------------------------------------------------------
        public PartCustomElement GetPartCustomElement(EModelType modelType)
        {
            for(int i = 0; i < _partCustomElements.Length; i++)
            {
                if(_partCustomElements[i].m_modelType == modelType)
                    return _partCustomElements[i];
            }
            return null;
        }

        /// <summary>
        /// Each element gets a back-reference to this part, which its m_part and ID properties
        /// need.
        /// </summary>
        public void Initialize(CustomizationSetInfo customizationSetInfo)
        {
            this._customizationSetInfo = customizationSetInfo;
            if(_partCustomElements != null)
            {
                for(int i = 0; i < _partCustomElements.Length; i++)
                {
                    _partCustomElements[i].Initialize(this);
                }
            }
        }
    }




}
