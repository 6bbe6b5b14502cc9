/*
 * Wraps AdColony rewarded video for boosters. The constructor subscribes to three static AdColony
 * events, and OnDestroy must be called to remove them because this is a plain class, not a
 * component. WatchAdColony blocks the UI and starts the video when one is available. The start and
 * finish events mute and unmute music. The reward result unblocks the UI and, when the reward
 * matches the configured currency, raises me_onRewardBrooster with a randomly chosen booster type.
 */
using UnityEngine;
using Fenrivel.Adcolony;
using Fenrivel.Setting;
using Fenrivel.Brooster;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuWatchBroosterAdcolony
	{
		private MTBAudioSettingContainer _audioSetting;
		private AdcolonyConfig _config;
		private NGUIHelper _nguiHelper;

		/// <summary>
		/// Raised at most once per successful reward, and only when a listener is attached.
		/// </summary>
		public event System.Action<BroosterInfo.EBroosterType> me_onRewardBrooster;

		public NewMainMenuWatchBroosterAdcolony(MTBAudioSettingContainer audioSetting, NGUIHelper nguiHelper, AdcolonyConfig config)
		{
			_audioSetting = audioSetting;
			_config = config;

			_nguiHelper = nguiHelper;

			//Adcolony
			AdColony.OnV4VCResult += OnV4VCResult;
			AdColony.OnVideoFinished += OnVideoFinished;
			AdColony.OnVideoStarted += OnVideoStarted;
		}

		/// <summary>
		/// Queries AdColony on every read, using the booster zone's ID.
		/// </summary>
		public bool m_isVideoAvailable 	{ get { return AdColony.IsV4VCAvailable(_config.m_broosterZone.m_zoneID); } }

		public void OnDestroy()
		{
			//Adcolony
			AdColony.OnV4VCResult -= OnV4VCResult;
			AdColony.OnVideoFinished -= OnVideoFinished;
			AdColony.OnVideoStarted -= OnVideoStarted;

			me_onRewardBrooster = null;
			
			_audioSetting = null;
			_config = null;
		}

		public void WatchAdColony()
		{
			if(m_isVideoAvailable)
			{
				//block UI
				_nguiHelper.EnableUIRecieveMask(false);
				// The UI stays blocked until OnV4VCResult runs.
				AdColony.ShowV4VC(false, _config.m_broosterZone.m_zoneID);
			}
		}

		private void OnVideoStarted()
		{
			_audioSetting.m_muteMusic = true;
		}

		private void OnVideoFinished(bool ad_was_shown)
		{
			_audioSetting.m_muteMusic = false;
		}

		private void OnV4VCResult(bool success, string name, int amount)
		{
			//enable UI
			_nguiHelper.EnableUIRecieveMask(true);

			if(success && name == _config.m_broosterZone.m_currencyName)
			{
				if(me_onRewardBrooster != null)
				{
					//Get random Brooster
					int broosterPercent = UnityEngine.Random.Range(0,100);
					broosterPercent += UnityEngine.Random.Range(0,100);
					broosterPercent += UnityEngine.Random.Range(0,100);
					broosterPercent += UnityEngine.Random.Range(0,100);

					broosterPercent /= 4;

					if(broosterPercent >= 90)
					{
						me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
					}
					else if(broosterPercent >= 70)
					{
						me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_FAST_START);
					}
					else if(broosterPercent >=35)
					{
						me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_DOUBLE_XP);
					}
					else
					{
						me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME);
					}
					
				}
			}
		}
	}
}
