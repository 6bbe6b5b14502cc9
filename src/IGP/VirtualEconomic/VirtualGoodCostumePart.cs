/*
 * Holds one costume part's male and female variants. After the base class copies the shared part
 * data, Initialize keeps the id and icon of the male and female custom elements, and the lookups
 * below answer by gender from those four fields.
 */
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.IGP.IAP;
using System.Collections.ObjectModel;

namespace Fenrivel.IGP.VirtualEconomic
{
    public class VirtualGoodCostumePart : VirtualGoodPart
    {
        private string _maleElementKey;		
		private string _femaleElementKey;

        private Texture2D _maleIcon;
        private Texture2D _femaleIcon;

		// Properties
		public string m_maleElementKey {
			get { return _maleElementKey; }
		}

		public string m_femaleElementKey {
			get { return _femaleElementKey; }
		}

        public Texture2D m_maleIcon
        {
            get { return _maleIcon; }
        }

        public Texture2D m_femaleIcon
        {
            get { return _femaleIcon; }
        }

		// Public functions
        public override void Initialize(NewPartInfo newPartInfo, IAPManager iapManager)
        {
            base.Initialize(newPartInfo, iapManager);

			ReadOnlyCollection<PartCustomElement> partElements = newPartInfo.m_partCustomElements;

			for(int i=0; i<partElements.Count; i++)
			{
				PartCustomElement partElement = partElements[i];

				// A later element of the same gender overwrites an earlier one. Other model types
				// are skipped, so a gender with no element keeps a null key and icon.
				if(partElement.m_modelType == EModelType.MALE)
				{
					_maleElementKey = partElement.m_id;

                    _maleIcon = partElement.m_icon;
				}
				else if(partElement.m_modelType == EModelType.FEMALE)
				{
					_femaleElementKey = partElement.m_id;

                    _femaleIcon = partElement.m_icon;
				}
			}
        }

        public override bool HaveElement(string elementID)
        {
            // An id of either variant identifies this part. A null elementID also matches a gender
            // that got no element.
            return _maleElementKey == elementID || _femaleElementKey == elementID;
        }

        public override Texture2D GetElementIcon(EModelType modelType)
        {
            // Fallback order is the requested gender, then male, then female. Example: FEMALE
            // requested with only a male element loaded returns the male icon; with no icons at
            // all the final return gives null.
            if (modelType == EModelType.MALE && _maleIcon != null)
            {
                return _maleIcon;
            }
            else if(modelType == EModelType.FEMALE && _femaleIcon != null)
            {
                return _femaleIcon;
            }
            else if (_maleIcon != null)
            {
                return _maleIcon;
            }
            else if(_femaleIcon != null)
            {
                return _femaleIcon;
            }

            return _maleIcon;
        }

        public override string GetElementKey(EModelType modelType)
        {
            // Unlike GetElementIcon there is no fallback here: a gender with no element, or any
            // other model type, yields null.
            if (modelType == EModelType.MALE)
            {
                return _maleElementKey;
            }
            else if (modelType == EModelType.FEMALE)
            {
                return _femaleElementKey;
            }
            else
            {
                return null;
            }
        }
	}
}
