/*
 * Shows the time left until the score reset. Start builds a ResetScoreCountDown from the factory's
 * Elastic Beanstalk object. Every frame, Update shows a localized "Loading" text until the
 * countdown reports ready, and after that it shows the remaining days, hours, minutes and seconds.
 */
using UnityEngine;
using Fenrivel.AWS;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using System;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuResetCountdownHUD : MonoBehaviour 
	{
		[SerializeField]
		private UILabel _resetLabel;
		
		private ResetScoreCountDown _resetCountDown;

		private void Start()
		{
			AWSElasticBeanStalk aWSElasticBeanStalk = ApplicationFactory.GetAWSElasticBeanStalk();
			_resetCountDown = new ResetScoreCountDown(aWSElasticBeanStalk);
		}

		private void Update()
		{
			if(_resetCountDown.m_isReady)
			{
				TimeSpan timeTillReset = _resetCountDown.m_timeTillReset;
				string content = GameLocalizationManager.GetTranslateText("ResetTime");
				// The "ResetTime" text is expected to use placeholders {0} to {3} for days, hours,
				// minutes and seconds, in that order.
				_resetLabel.text = string.Format(content , timeTillReset.Days, timeTillReset.Hours, timeTillReset.Minutes, timeTillReset.Seconds);

			}
			else
			{
				_resetLabel.text = GameLocalizationManager.GetTranslateText("Loading");
			}
		}
	}
}
