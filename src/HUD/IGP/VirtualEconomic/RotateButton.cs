/*
 * Spins the visible model while this button is held. OnPress tracks the held state, and Update
 * rotates the bike or character transform by m_sensitivity per second, which by default is 10
 * degrees a second around Y. The category button decides which model turns, and NONE turns
 * neither.
 */
using UnityEngine;
using Fenrivel.Customization;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class RotateButton : MonoBehaviour 
	{
		public Transform m_characterTransform;
		public Transform m_bikeTransform;
		public ModelCategoryButton m_modelCategoryButton;
		
		private bool _isPress;
	
		public Vector3 m_sensitivity = new Vector3(0.0f , 10.0f , 0.0f);
			
		private void Awake()
		{
			_isPress = false;
		}
		
		private void OnPress(bool isPress)
		{
			_isPress = isPress;
		}
		
		private void Update()
		{
			if(_isPress == true)
			{
				if(m_modelCategoryButton.m_currentModelCategory == EModelCategory.BIKE)
				{
					m_bikeTransform.Rotate(Time.deltaTime * m_sensitivity);
				}
				else if(m_modelCategoryButton.m_currentModelCategory == EModelCategory.HUMANOID)
				{
					m_characterTransform.Rotate(Time.deltaTime * m_sensitivity);
				}
			}
		}
	}
}
