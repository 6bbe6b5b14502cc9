/*
 * Shows the bike or character drawing in m_texture to match the category selected on
 * m_modelCategoryButton, and hides the texture for any other category. It subscribes in Awake,
 * applies the current category in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class BackgroundScrollDrawingHUD : MonoBehaviour
    {
        public ModelCategoryButton m_modelCategoryButton;
        public UITexture m_texture;
        public Texture2D m_characterDrawing;
        public Texture2D m_bikeDrawing;
        
        void Awake()
        {
            m_modelCategoryButton.me_onModelCategoryChange += OnModelCategoryChange;
        }
        
        void Start()
        {
            OnModelCategoryChange(m_modelCategoryButton.m_currentModelCategory);
        }

        private void OnModelCategoryChange(EModelCategory modelCategory)
        {
            if(modelCategory == EModelCategory.BIKE)
            {
                m_texture.enabled = true;
                m_texture.mainTexture = m_bikeDrawing; 
            }
            else if(modelCategory == EModelCategory.HUMANOID)
            {
                m_texture.enabled = true;
                m_texture.mainTexture = m_characterDrawing; 
            }
            else
            {
                 m_texture.enabled = false;
            }
        }
        
        private void OnDestroy()
        {
            // The button may be destroyed first, in which case Unity's null check reports it as
            // null and unsubscribing is skipped.
            if(m_modelCategoryButton != null)
            {
                m_modelCategoryButton.me_onModelCategoryChange -= OnModelCategoryChange;
            }
        }
    }
}
