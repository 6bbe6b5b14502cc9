/*
 * Fills a profile card from a leaderboard score entry: picture, shortened name, formatted score,
 * and a caption that follows the current model category. The local player's skin is applied at
 * once. For anyone else, character data is requested and a loading label is shown; the skin is
 * applied right away if that data is present, or later when the profile manager reports a finished
 * load for the same profile. Initialize runs from Start or from SetProfileUsingScore, whichever
 * comes first, and the back button restores the owner's skin.
 */
using UnityEngine;
using Fenrivel.Facebook;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.BikePlayer;
using Fenrivel.Factory;
using System.Text;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuProfile : MonoBehaviour
	{

		[SerializeField] 							UITexture				m_profileUITexture;
		[SerializeField] 							UILabel					m_nameUILabel;
		[SerializeField] 							UILabel					m_scoreLabel;
		[SerializeField]							UILabel					m_charNameUILabel;
		[SerializeField]							CustomizeSerialization	m_customizeSerialization;
		[SerializeField]							ButtonCallBack			m_backButtonCallBack;
		[SerializeField]							UILabel					m_loadingLabel;
		[SerializeField]							int						m_nameMaxLength					= 10;
		[SerializeField]							int						m_charNameMaxLength				= 5;
		[SerializeField]							NewMainMenuModelHUD		m_newMainMenuModelHUD;
													PlayerProfile			m_friendProfile;
													ProfileManager			m_profileManager;
													PlayerProfile			m_ownerProfile;
													bool					m_isInitialize					= false;
													string					m_modelName;

		void Start()
		{
			Initialize();
		}

		void Initialize()
		{
			if (!m_isInitialize)
			{
				m_profileManager = ApplicationFactory.GetProfileManager();
				m_profileManager.me_onFinishLoadingEachProfile += OnProfileFinishLoading;
				m_ownerProfile = ApplicationFactory.GetLocalPlayerProfile();

				m_backButtonCallBack.m_OnPress += OnBackButtonPress;

				m_newMainMenuModelHUD.me_onModelCategoryChanged += OnModelCategoryChange;
				m_isInitialize = true;
			}
		}

		void OnModelCategoryChange(EModelCategory modelCategory)
		{
			UpdateCharName(modelCategory);
		}

		void OnProfileFinishLoading(string err, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile profile)
		{
			// Ignored while the card is inactive, when the profile is not the one being shown, or
			// while any LOADING_ALL bit is set in the loading flags.
			if (!gameObject.activeSelf || m_friendProfile != profile || (loadingStatus & EProfileLoadingFlag.LOADING_ALL) > 0)
			{
				return;
			}
			ShowModel(profile);
		}

		void ShowModel(PlayerProfile profile)
		{
			m_loadingLabel.enabled = false;
			// Falls back to the default skin when the profile has no character data.
			if ((profile.m_awsDataStatus & EProfileAWSDataFlag.CHARACTER_INFO) > 0)
			{
				m_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(profile);
			}
			else
			{
				m_customizeSerialization.SetToDefaultSkin();
			}
		}

		/// <summary>
		/// On release, the owner's skin is restored so the shared model shows the local player
		/// again.
		/// </summary>
		void OnBackButtonPress(bool isPress)
		{
			if (!isPress)
			{
				m_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(m_ownerProfile);
			}
		}

		void UpdateCharName(EModelCategory modelCategory)
		{
			if (modelCategory == EModelCategory.BIKE)
			{
				m_charNameUILabel.text = m_modelName + "'s Bike";
			}
			else if (modelCategory == EModelCategory.HUMANOID)
			{
				m_charNameUILabel.text = m_modelName + "'s\nCharacter";
			}
		}

		public void SetProfileUsingScore(FBScoreObj scoreObj)
		{
			Initialize();

			m_profileUITexture.mainTexture = scoreObj.m_profilePicture;
			// The ASCII round trip turns each non-ASCII character into '?'. Example: a
			// 14-character name with a limit of 10 becomes its first 10 characters plus "...".
			string formattedUsername = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(scoreObj.m_userName));
			if (formattedUsername.Length > m_nameMaxLength)
			{
				m_nameUILabel.text = formattedUsername.Substring(0, m_nameMaxLength) + "...";
			}
			else
			{
				m_nameUILabel.text = formattedUsername;
			}
			if (formattedUsername.Length > m_charNameMaxLength)
			{
				m_modelName = formattedUsername.Substring(0, m_charNameMaxLength) + "...";
			}
			else
			{
				m_modelName = formattedUsername;
			}
			UpdateCharName(m_newMainMenuModelHUD.m_modelCategory);
			// "#,0" adds digit grouping with no decimals, so 1234567 becomes "1,234,567" in a
			// culture that groups with commas.
			m_scoreLabel.text = scoreObj.m_score.ToString("#,0");

			if (scoreObj.m_userID == m_ownerProfile.m_userID)
			{
				m_loadingLabel.enabled = false;
				m_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(m_ownerProfile);
			}
			else
			{
				m_loadingLabel.enabled = true;
				// The profile is kept so OnProfileFinishLoading can match later completions
				// against it.
				m_friendProfile = m_profileManager.GetOrLoadProfile(scoreObj.m_userID, EProfileAWSDataFlag.CHARACTER_INFO, 600);
				if ((m_friendProfile.m_awsDataStatus & EProfileAWSDataFlag.CHARACTER_INFO) > 0)
				{
					ShowModel(m_friendProfile);
				}
			}
		}
	}
}
