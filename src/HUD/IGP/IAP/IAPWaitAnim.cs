/*
 * Animates a Please Wait label with trailing dots while enabled.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPWaitAnim : MonoBehaviour 
	{
		public UILabel m_pleaseWaitLabel;
		private float _duration;
		private readonly string SHOW_TEXT = "Please Wait";

		void OnEnable()
		{
			_duration = 0;
			m_pleaseWaitLabel.text = SHOW_TEXT;
			gameObject.SetActive(true);
		}
		
		void OnDisable()
		{
			gameObject.SetActive(false);
		}
		
		void Update () 
		{
			_duration += Time.deltaTime;
			
			if(_duration >= 0.5f)
			{
				_duration -= 0.5f;
				
				// Every half second a dot is added until there are three, then the text starts
				// over; the cap is the 11 characters of the text plus 3.
				if(m_pleaseWaitLabel.text.Length < SHOW_TEXT.Length + 3)
				{
					m_pleaseWaitLabel.text += ".";				
				}
				else
				{
					m_pleaseWaitLabel.text = SHOW_TEXT;
				}
			}
		}
	}
}
