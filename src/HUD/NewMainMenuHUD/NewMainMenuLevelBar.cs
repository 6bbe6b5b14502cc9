/*
 * Shows the local player's level, the percentage of progress through that level, and a matching
 * slider. These are refreshed on Start, after any profile load that includes gameplay data, and
 * when the profile is unloaded.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuLevelBar : MonoBehaviour
	{
		[SerializeField]								UILabel						m_levelLabel;
		[SerializeField]								UILabel						m_percentLabel;
		[SerializeField]								UISlider					m_progressBar;
														PlayerProfile				m_playerProfile;

		void Start()
		{
			m_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			m_playerProfile.me_onFinishLoadProfileAWS += OnLoadProfile;
			m_playerProfile.me_onUnloadedProfileAWS += OnUnloadProfile;
			UpdateLevel(m_playerProfile);
		}

		/// <summary>
		/// Progress is the share of the current level's XP already earned. Example: 250 XP left and
		/// 750 current gives a total of 1000, so the percentage is 1 - 0.25 = 0.75, the label reads
		/// "75%", and the slider is at 0.75.
		/// </summary>
		void UpdateLevel(PlayerProfile playerProfile)
		{
			m_levelLabel.text = playerProfile.m_currentLevel.ToString();

			int xpToNextLevel = PlayerProgressionInfo.GetXPLeftToNextLevel(playerProfile.m_currentLevel, playerProfile.m_currentXP);
			int totalXPInCurrentLevel = xpToNextLevel + playerProfile.m_currentXP;
			float percentage = 1.0f - ((float) xpToNextLevel / (float) totalXPInCurrentLevel);

			m_percentLabel.text = string.Format("{0}%", Mathf.FloorToInt(percentage * 100));
			m_progressBar.sliderValue = percentage;
		}

		void OnLoadProfile(string error, EProfileAWSDataFlag dataFlag, EProfileLoadingFlag loadingFlag, PlayerProfile playerProfile)
		{
			// Skips loads whose data flags lack the GAMEPLAY_INFO bit.
			if (((int)dataFlag & (int)EProfileAWSDataFlag.GAMEPLAY_INFO) > 0)
			{
				UpdateLevel(playerProfile);
			}
		}

		void OnUnloadProfile(PlayerProfile playerProfile)
		{
			UpdateLevel(playerProfile);
		}

		void OnDestroy()
		{
			m_playerProfile.me_onFinishLoadProfileAWS -= OnLoadProfile;
			m_playerProfile.me_onUnloadedProfileAWS -= OnUnloadProfile;
		}
	}
}
