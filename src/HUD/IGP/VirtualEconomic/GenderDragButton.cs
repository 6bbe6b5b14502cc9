/*
 * Drives a two-position slider that picks the character gender from how far a draggable panel has
 * been dragged. Awake reads the panel's normalized X position to choose the starting gender and
 * icon, and raises no callback. When a press is released, or a drag finishes while nothing is
 * pressed, OnModelChange compares the position with the halfway point. On an actual change it
 * switches gender through the property, which raises me_onModelGenderChange, and plays the slider
 * sound. Setting the property from code also snaps the panel to the matching end.
 */
using System;
using Fenrivel.Factory;
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class GenderDragButton : MonoBehaviour
	{
		public UIDraggablePanel m_uiDraggablePanel = null;
		public GameObject m_backgroundBarPanel = null;
		public UIImageButton m_uiButton;
		public string m_maleIconName = null;
		public string m_femaleIconName = null;
		
		private Customization.EModelGender _modelGender;
		private bool _pressed;
		
		public Action<Customization.EModelGender> me_onModelGenderChange;
        
		public Customization.EModelGender m_currentModelGender
		{
			get
			{
				return _modelGender;
			}
			set
			{
				// An unchanged value is ignored, so the sprite, drag position and callback are
				// left alone. Awake writes the backing field directly, so startup never raises the
				// callback.
				if(_modelGender != value)
				{
					SetGender(value);
					if(me_onModelGenderChange != null)
					{
						me_onModelGenderChange(value);
					}
				}
			}
		}
		
		public void ShowGenderBar(bool show)
		{
			m_uiDraggablePanel.gameObject.SetActive(show);    
			m_backgroundBarPanel.gameObject.SetActive(show);
		}
		
		private void SetGender(Customization.EModelGender modelGender)
		{
			_modelGender = modelGender;   
			SetGenderSprite(modelGender);
			SetDragButtonPosition(modelGender);
		}
		
        private void SetDragButtonPosition(Customization.EModelGender modelGender)
        {
            // MALE sits at drag amount 1 and FEMALE at 0, which matches the 0.5 threshold used in
            // Awake and OnModelChange. Any other enum value leaves the panel where it is.
            if(modelGender == Customization.EModelGender.MALE)
            {
            	m_uiDraggablePanel.SetDragAmount(1f , 0f , false);
            }
            else if(modelGender == Customization.EModelGender.FEMALE)
            {
            	m_uiDraggablePanel.SetDragAmount(0f , 0f , false);
            }
        }
        
        private void SetGenderSprite(Customization.EModelGender modelGender)
		{
			if(modelGender == Customization.EModelGender.MALE)
			{
				m_uiButton.normalSprite = m_maleIconName;
				m_uiButton.hoverSprite = m_maleIconName;
				m_uiButton.disabledSprite = m_maleIconName;
				m_uiButton.target.spriteName = m_maleIconName;
			}
			else if(modelGender == Customization.EModelGender.FEMALE)
			{
				m_uiButton.normalSprite = m_femaleIconName;
				m_uiButton.hoverSprite = m_femaleIconName;
				m_uiButton.disabledSprite = m_femaleIconName;;
				m_uiButton.target.spriteName = m_femaleIconName;
			}
		}
		
		private void Awake()
		{
			m_uiDraggablePanel.onDragFinished = OnFinishedDrag;
			_pressed = false;
           
			// Only the sprite is set here, because the panel's serialized position already decides
			// the gender. Example: a normalized X of 0.7 starts as MALE, and exactly 0.5 starts as
			// FEMALE.
			if(UIDraggablePanelHelper.GetNormalizePosX(m_uiDraggablePanel) > 0.5f)
			{
				_modelGender = Customization.EModelGender.MALE;
           		SetGenderSprite(Customization.EModelGender.MALE);
			}
			else
			{
				_modelGender = Customization.EModelGender.FEMALE;
           		SetGenderSprite(Customization.EModelGender.FEMALE);
			}
		}
        
        private void OnModelChange()
		{
            float m_normalizePosX = UIDraggablePanelHelper.GetNormalizePosX(m_uiDraggablePanel);
            // Example: releasing at 0.6 while FEMALE switches to MALE and plays the sound, while
            // releasing at 0.6 when already MALE does nothing.
            if(m_normalizePosX > 0.5f && _modelGender != Customization.EModelGender.MALE)
            {
                m_currentModelGender = Customization.EModelGender.MALE;
                float _soundEffectVolume = ApplicationFactory.GetAudioSetting().m_soundEffectVolume;
				NGUITools.PlaySound(m_dragButtonAudioClip, _soundEffectVolume, 1.0f);
            }
            else if(m_normalizePosX <= 0.5f && _modelGender != Customization.EModelGender.FEMALE)
            {
                m_currentModelGender = Customization.EModelGender.FEMALE;
                float _soundEffectVolume = ApplicationFactory.GetAudioSetting().m_soundEffectVolume;
				NGUITools.PlaySound(m_dragButtonAudioClip, _soundEffectVolume, 1.0f);
            }
		}
        
		private void OnFinishedDrag()
		{
			// While the press is still down, the end of a drag is ignored; OnPress(false) runs the
			// same check once the user lets go.
			if(_pressed) 
			{
				return;
			}
			OnModelChange();
        }
        
        private void OnDrag(Vector2 delta)
		{
			if(this.enabled && NGUITools.GetActive(this.gameObject) && m_uiDraggablePanel != null)
			{
				// Horizontal deltas beyond 3 units overwrite the panel's momentum with a fixed 0.1
				// in that direction. Smaller deltas leave the momentum unchanged.
				if(delta.x < -3f)
				{
					m_uiDraggablePanel.currentMomentum = new Vector3(-0.1f,0f,0f); 
				}
				else if(delta.x > 3f)
				{
					m_uiDraggablePanel.currentMomentum = new Vector3(0.1f,0f,0f); 
				}
			}
		}
		
		private void OnPress(bool isDown)
		{
			_pressed = isDown;
			if(!isDown) 
			{
				OnModelChange();
			}
		}
        
        private void OnDestroy()
		{
			me_onModelGenderChange = null;
		}
        
        public AudioClip m_dragButtonAudioClip;
	}
}
