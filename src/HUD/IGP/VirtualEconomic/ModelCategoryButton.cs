/*
 * A single toggle button that flips between the humanoid and bike categories each time a press is
 * released. The category lives in a serialized field. Setting it through the property swaps the
 * button's sprites and raises me_onModelCategoryChange, while Start only refreshes the sprites for
 * the serialized value and raises no event.
 */
using System;
using Fenrivel.Customization;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	[RequireComponent(typeof(UIImageButton))]
	public class ModelCategoryButton : MonoBehaviour 
	{
		public UIImageButton m_uiImageButton;
		public string m_characterButtonSprite;
		public string m_characterButtonHitSprite;
		public string m_bikeButtonSprite;
		public string m_bikeButtonHitSprite;
		
		[SerializeField]
		private EModelCategory _modelCategory;
		
		public event Action<EModelCategory> me_onModelCategoryChange; 
		
		public EModelCategory m_currentModelCategory
		{
			get
			{
				return _modelCategory;
			}
			set
			{
				// NONE and unchanged values are ignored, so listeners only see a real switch to
				// another category.
				if(_modelCategory != value && value != EModelCategory.NONE)
                {
                	UpdateImageButton(value);
					_modelCategory = value;
                    
                    
                    if(me_onModelCategoryChange != null)
                    {
                        me_onModelCategoryChange(value);
                    }
				}
			}
		}
		
		protected void Start()
		{
			if(m_uiImageButton == null)
			{
				m_uiImageButton = GetComponent(typeof(UIImageButton)) as UIImageButton;
			}
			
			UpdateImageButton(m_currentModelCategory);
		}
		
		public void UpdateImageButton()
		{
			UpdateImageButton(_modelCategory);
		}
		
		private void UpdateImageButton(EModelCategory modelCategory)
		{
			// The sprites show the category the button will switch to: while on BIKE it shows the
			// character images, and while on HUMANOID it shows the bike images. NONE leaves the
			// sprites as they are.
			if(modelCategory == EModelCategory.BIKE)
			{
				m_uiImageButton.normalSprite = m_characterButtonSprite;
   				m_uiImageButton.hoverSprite = m_characterButtonSprite;
   				m_uiImageButton.pressedSprite = m_characterButtonHitSprite;
   				m_uiImageButton.disabledSprite = m_characterButtonSprite;
			}
			else if(modelCategory == EModelCategory.HUMANOID)
			{
				m_uiImageButton.normalSprite = m_bikeButtonSprite;
   				m_uiImageButton.hoverSprite = m_bikeButtonSprite;
   				m_uiImageButton.pressedSprite = m_bikeButtonHitSprite;
   				m_uiImageButton.disabledSprite = m_bikeButtonSprite;
			}
		}
		

        private void OnDestroy()
        {
            me_onModelCategoryChange = null;
        }

        private void OnPress(bool isDown)
		{
			if(!isDown)
			{
				// Any category other than HUMANOID, including NONE, switches to HUMANOID.
				if(m_currentModelCategory == EModelCategory.HUMANOID)
				{
					m_currentModelCategory = EModelCategory.BIKE;
				}
				else
				{
					m_currentModelCategory = EModelCategory.HUMANOID;
				}
			}
		}
	}
}
