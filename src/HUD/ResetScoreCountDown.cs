/*
 * Asks the server for the next weekly reset time and reports how long remains until it. It returns
 * zero until the time has been parsed, and again once that time has passed.
 */
using UnityEngine;
using System;
using Fenrivel.AWS;

namespace Fenrivel.HUD
{
	public class ResetScoreCountDown
	{
		public bool m_isReady { get; private set; }
		public TimeSpan m_timeTillReset 
		{
			get
			{
				if (m_isReady && 
				    this._resetTime > DateTime.Now)
				{
					return this._resetTime - DateTime.Now;
				}

				return new TimeSpan(0, 0, 0, 0);
			}
		}

		private DateTime _resetTime;

		public ResetScoreCountDown(AWSElasticBeanStalk elasticeBeanStalk)
		{
			this.m_isReady = false;
			elasticeBeanStalk.API("/getNextWeekTimestamp",
			                      this.ResetTimeCallback);
		}

		private void ResetTimeCallback(AWSElasticReponse res)
		{
			if (string.IsNullOrEmpty(res.m_error))
			{
				// Ready only when no error came back and the text parsed as a DateTime.
				this.m_isReady =  DateTime.TryParse(res.m_text, out this._resetTime);
			}
		}
	}
}
