/*
 * Drives the main-menu leaderboard panel. Initialize subscribes once to the login, logout,
 * leaderboard-ready, tab-change and per-profile-load events, and each handler reruns some of the
 * same refresh steps. The refresh waits until both weekly score lists are ready and every
 * this-week user's gameplay profile data has loaded; until then rank rows stay hidden and, when
 * logged in, the message label reads "Loading...". Rank rows come from a pool that grows to the
 * larger of the two weekly counts and is never shrunk, and rows past the shown list are hidden.
 * The class is not a MonoBehaviour, so its owner must forward Update and OnDestroy.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using Fenrivel.Scene;
using Fenrivel.Facebook;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.HUD.Facebook;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	[System.Serializable]
	public class NewMainMenuLeaderboardHUD
	{
		[SerializeField] Transform m_addFriendButtonTransform;
		[SerializeField] Transform m_resetTransform;
		[SerializeField] UIGrid m_uiGrid;
		[SerializeField] UIDraggablePanel m_dragPanel;
		[SerializeField] ButtonCallBack m_loginButton;
		[SerializeField] LeaderboardTab m_tabs;
		[SerializeField] UILabel m_message;
		[SerializeField] Color m_messageThisWeekColor;
		[SerializeField] Color m_messageLastWeekColor;
		[SerializeField] NewMainMenuRankHUD m_prefabRank;
		[SerializeField] Texture2D m_defaultProfilePicture;

		FacebookLeaderboardManager m_leaderboardManager;
		ProfileManager m_profileManager;
		FacebookManager m_facebookManager;
		bool m_initialize = false;
		FacebookHUDPopupManager m_facebookHUDPopupManager;
		NewMainMenuRankHUD[] m_rankPool = null;
		private LocalScore m_localScore;

		System.Action<FBScoreObj> m_onPressShowProfile, m_onPressAddingHeart;
		/// <summary>
		/// Handlers go into the backing delegate and then both delegates are pushed into every
		/// existing rank row. A row keeps the delegate instance it was given, and += builds a new
		/// instance, so existing rows would otherwise keep the old handler list. Rows set up later
		/// get the current delegates in UpdateLeaderboardHUD.
		/// </summary>
		public event System.Action<FBScoreObj> me_onClickShowProfile
		{
			add
			{
				m_onPressShowProfile += value;
				UpdateRankPoolDelegate();
			}
			remove
			{
				m_onPressShowProfile -= value;
				UpdateRankPoolDelegate();
			}
		}
		public event System.Action<FBScoreObj> me_onClickAddingHeart
		{
			add
			{
				m_onPressAddingHeart += value;
				UpdateRankPoolDelegate();
			}
			remove
			{
				m_onPressAddingHeart -= value;
				UpdateRankPoolDelegate();
			}
		}

		/// <summary>
		/// The m_initialize guard makes repeat calls do nothing, so handlers are never subscribed
		/// twice. The full refresh at the end covers leaderboards that were already ready before
		/// the subscription.
		/// </summary>
		public void Initialize(FacebookManager facebookManager, FacebookLeaderboardManager leaderboardManager, FacebookHUDPopupManager facebookHUDPopupManager, ProfileManager profileManager, LocalScore localScore)
		{
			if (!m_initialize)
			{
				m_initialize = true;
				m_facebookHUDPopupManager = facebookHUDPopupManager;
				m_facebookHUDPopupManager.me_onFBLoginResult += OnFBHUDLoginResult;

				m_loginButton.m_OnPress += OnLoginPress;

                m_facebookManager = facebookManager;
                m_facebookManager.me_onLogout += OnLogout;
                
                m_leaderboardManager = leaderboardManager;
				m_leaderboardManager.me_onBothLeaderboardReady += OnBothLeaderboardReady;

				m_tabs.me_onTabChange += OnTabChange;

				m_localScore = localScore;

				m_profileManager = profileManager;
				m_profileManager.me_onFinishLoadingEachProfile += OnFinishLoadingEachProfile;

				UpdateButtonVisibility();
				LoadProfilesForScore();
				UpdateLeaderboardHUD(m_tabs.m_activeLeaderboardTimestamp);
				UpdateMessage();
				UpdateMessageColor();
			}
		}

		/// <summary>
		/// Reacts only once no profile is loading at all, so the table is rebuilt once per batch
		/// rather than once per profile.
		/// </summary>
		void OnFinishLoadingEachProfile(string err, EProfileAWSDataFlag awsDataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile playerProfile)
		{
			if (!m_profileManager.m_isThereAnyProfileLoading)
			{
				// Bitwise test on the finished load's data flags: a value without the
				// GAMEPLAY_INFO bit gives 0 and is ignored.
				int loadFlag = (int)awsDataStatus & (int)EProfileAWSDataFlag.GAMEPLAY_INFO;
				if (loadFlag > 0)
				{
					UpdateMessage();
					UpdateLeaderboardHUD(m_tabs.m_activeLeaderboardTimestamp);
				}
			}
		}

		void OnTabChange(ELeaderboardTimestamp timestamp)
		{
			UpdateMessageColor();
			UpdateLeaderboardHUD(timestamp);
		}

		/// <summary>
		/// Profile loads are requested before the message and table are refreshed, so both see the
		/// loading state these requests start.
		/// </summary>
		void OnBothLeaderboardReady()
		{
			UpdateButtonVisibility();
			LoadProfilesForScore();
			UpdateMessage();
			UpdateLeaderboardHUD(m_tabs.m_activeLeaderboardTimestamp);
		}

		void OnFBHUDLoginResult(EFBLoginResult result)
		{
			if (result == EFBLoginResult.SUCCESS)
			{
				UpdateButtonVisibility();
				UpdateMessage();
			}
		}

		/// <summary>
		/// The login popup starts on release (isPress false), not on press.
		/// </summary>
		void OnLoginPress(bool isPress)
		{
			if (!isPress)
			{
				m_facebookHUDPopupManager.StartFacebookLoginPopupSequence();
			}
		}

		void Assert()
		{
		}

		void OnLogout()
		{
			m_loginButton.gameObject.SetActive(true);
			m_addFriendButtonTransform.gameObject.SetActive(false);
			UpdateMessage();
			UpdateLeaderboardHUD(m_tabs.m_activeLeaderboardTimestamp);
		}

		/// <summary>
		/// Any timestamp other than the two weeks leaves the colour unchanged.
		/// </summary>
		void UpdateMessageColor()
		{
			if (m_tabs.m_activeLeaderboardTimestamp == ELeaderboardTimestamp.THIS_WEEK)
			{
				m_message.color = m_messageThisWeekColor;
			}
			else if (m_tabs.m_activeLeaderboardTimestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				m_message.color = m_messageLastWeekColor;
			}
		}

		void UpdateButtonVisibility()
		{
			m_loginButton.gameObject.SetActive(!m_facebookManager.m_isLogin);
			m_addFriendButtonTransform.gameObject.SetActive(m_facebookManager.m_isLogin);
		}

		/// <summary>
		/// True only when no profile load is in flight, both weekly lists are ready, and every user
		/// in the this-week list has GAMEPLAY_INFO data; any one missing user makes it false.
		/// </summary>
		bool IsProfilesReadyForScore()
		{
			if (!m_profileManager.m_isThereAnyProfileLoading)
			{
				if (m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK) && m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK))
				{
					var thisWeekScores = m_leaderboardManager.GetScores(ELeaderboardTimestamp.THIS_WEEK);
					for (int i = 0; i < thisWeekScores.Count; ++i)
					{
						if (!m_profileManager.IsProfileDataReady(thisWeekScores[i].m_userID, EProfileAWSDataFlag.GAMEPLAY_INFO))
						{
							return false;
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing until both weekly lists are ready. The returned profiles are not used here;
		/// completions arrive through OnFinishLoadingEachProfile, which then refreshes the table.
		/// </summary>
		void LoadProfilesForScore()
		{
			if (m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK) && m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK))
			{
				var thisWeekScores = m_leaderboardManager.GetScores(ELeaderboardTimestamp.THIS_WEEK);
				for (int i = 0; i < thisWeekScores.Count; ++i)
				{
					m_profileManager.GetOrLoadProfile(thisWeekScores[i].m_userID, EProfileAWSDataFlag.GAMEPLAY_INFO, 600);
				}
			}
		}

		/// <summary>
		/// Chooses one of three displays: the full table when logged in and all data is ready, a
		/// single local-score row when logged out on the this-week tab, and otherwise no rows.
		/// </summary>
		void UpdateLeaderboardHUD(ELeaderboardTimestamp timestamp)
		{
			if (m_facebookManager.m_isLogin && IsProfilesReadyForScore() &&
					m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK) && m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK))
			{
				var thisWeekScores = m_leaderboardManager.GetScores(ELeaderboardTimestamp.THIS_WEEK);
				var lastWeekScores = m_leaderboardManager.GetScores(ELeaderboardTimestamp.LAST_WEEK);
				// The pool is sized to the longer list, so switching tabs reuses the same rows
				// without creating new ones.
				var rankPool = GetOrCreatePools(thisWeekScores.Count, lastWeekScores.Count);

				ReadOnlyCollection<FBScoreObj> scoreObjs = null;
				if (timestamp == ELeaderboardTimestamp.THIS_WEEK)
				{
					scoreObjs = thisWeekScores;
				}
				else if (timestamp == ELeaderboardTimestamp.LAST_WEEK)
				{
					scoreObjs = lastWeekScores;
				}

				// count alternates 0 and 1 as the background style for other players' rows, and
				// the player's own row does not advance it. For rows A, me, B: A gets 0, me gets
				// the Me style, B gets 1.
				int count = 0;
				int meIdx = -1;
				for (int i = 0; i < rankPool.Length; ++i)
				{
					if (i < scoreObjs.Count)
					{
						rankPool[i].gameObject.SetActive(true);
						var scoreObj = scoreObjs[i];
						var profile = m_profileManager.GetOrLoadProfile(scoreObj.m_userID, EProfileAWSDataFlag.GAMEPLAY_INFO, 600);
						if (scoreObj.m_userID == m_facebookManager.m_UserID)
						{
							meIdx = i;
							rankPool[i].Setting(scoreObj, profile, ENewMainMenuRankBackground.Me, m_onPressShowProfile, m_onPressAddingHeart);
						}
						else
						{
							rankPool[i].Setting(scoreObj, profile, count, m_onPressShowProfile, m_onPressAddingHeart);
							count = (count + 1) % 2;
						}
					}
					else
					{
						rankPool[i].gameObject.SetActive(false);
					}
				}

				// The grid is laid out and the panel reset before scrolling, so the row position
				// read below reflects its slot in the grid.
				m_uiGrid.Reposition();
				m_dragPanel.ResetPosition();

				if (meIdx != -1 && scoreObjs.Count > 3)
				{
					// When the player is among the last three rows, the panel jumps to the end of
					// its vertical range. Example: 10 rows with meIdx 7 gives 10 - 7 = 3, so it
					// jumps. Otherwise the panel moves by the row's vertical offset from
					// m_resetTransform, with y negated and x and z zeroed, so the scroll is
					// vertical only.
					if (scoreObjs.Count - meIdx <= 3)
					{
						m_dragPanel.SetDragAmount(0.0f, 1.0f, false);
					}
					else
					{
						var reposVector = m_resetTransform.InverseTransformPoint(rankPool[meIdx].transform.position);
						reposVector.y = -reposVector.y;
						reposVector.x = reposVector.z = 0.0f;
						m_dragPanel.MoveRelative(reposVector);
					}
				}
			}
			else if (!m_facebookManager.m_isLogin && timestamp == ELeaderboardTimestamp.THIS_WEEK)
			{
				// A pool that is already larger is kept, and its extra rows are hidden by the loop
				// below.
				var rankPool = GetOrCreatePools(1, 0);

				// Built from the local high score with the name "Player" and the default picture.
				// Null callbacks give this row no button actions.
				var scoreObj = new FBScoreObj(m_localScore.GetLocalHighScore(), 1, null, "Player", m_defaultProfilePicture);
				var profile = m_profileManager.m_ownerProfile;

				rankPool[0].gameObject.SetActive(true);
				rankPool[0].Setting(scoreObj, profile, ENewMainMenuRankBackground.Me, null, null, false);

				for (int i = 1; i < rankPool.Length; ++i)
				{
					rankPool[i].gameObject.SetActive(false);
				}
			}
			else
			{
				// Covers being logged in while data is still loading, and being logged out on the
				// last-week tab. Passing (0, 0) creates an empty pool if none exists yet.
				var rankPool = GetOrCreatePools(0, 0);
				for (int i = 0; i < rankPool.Length; ++i)
				{
					rankPool[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Shows "Loading..." only when logged in and data is not ready; in every other case the
		/// label is hidden.
		/// </summary>
		void UpdateMessage()
		{
			if (m_facebookManager.m_isLogin)
			{
				if (!IsProfilesReadyForScore() ||
					!m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK) || !m_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK))
				{
					if (m_message != null)
					{
						m_message.gameObject.SetActive(true);
						m_message.text = "Loading...";
					}
					return;
				}
			}
			if (m_message != null)
			{
				m_message.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The local transform is reset so the new row sits under the grid without any offset from
		/// the prefab; the grid's Reposition then places it.
		/// </summary>
		NewMainMenuRankHUD CreateRankHUD(NewMainMenuRankHUD prefab, Transform uiGridTransform)
		{
			var rankHUD = Object.Instantiate(prefab) as NewMainMenuRankHUD;
			var rankTrans = rankHUD.transform;
			rankTrans.parent = uiGridTransform;
			rankTrans.localPosition = Vector3.zero;
			rankTrans.localRotation = Quaternion.identity;
			rankTrans.localScale = Vector3.one;
			return rankHUD;
		}

		/// <summary>
		/// The first call allocates exactly the larger count, which may be zero. Growth copies the
		/// existing rows and appends new ones. The add-friend button is detached and reattached
		/// after the new rows are created, so it becomes the grid's last child again, after them.
		/// </summary>
		NewMainMenuRankHUD[] GetOrCreatePools(int thisWeekScoresCount, int lastWeekScoresCount)
		{
			var maxCount = Mathf.Max(thisWeekScoresCount, lastWeekScoresCount);
			if (m_rankPool == null)
			{
				var uiGridTransform = m_uiGrid.transform;
				m_rankPool = new NewMainMenuRankHUD[maxCount];
				for (int i = 0; i < m_rankPool.Length; ++i)
				{
					m_rankPool[i] = CreateRankHUD(m_prefabRank, uiGridTransform);
				}
				m_addFriendButtonTransform.parent = uiGridTransform;
				m_uiGrid.Reposition();
			}
			else if (m_rankPool.Length < maxCount)
			{
				var uiGridTransform = m_uiGrid.transform;
				var rankHUDs = new NewMainMenuRankHUD[maxCount];
				m_addFriendButtonTransform.parent = null;
				for (int i = 0; i < m_rankPool.Length; ++i)
				{
					rankHUDs[i] = m_rankPool[i];
				}
				for (int i = m_rankPool.Length; i < rankHUDs.Length; ++i)
				{
					rankHUDs[i] = CreateRankHUD(m_prefabRank, uiGridTransform);
				}
				m_rankPool = rankHUDs;
				m_addFriendButtonTransform.parent = uiGridTransform;
				m_uiGrid.Reposition();
			}
			return m_rankPool;
		}

		/// <summary>
		/// Does nothing before the pool exists.
		/// </summary>
		void UpdateRankPoolDelegate()
		{
			if (m_rankPool != null)
			{
				for (int i = 0; i < m_rankPool.Length; ++i)
				{
					m_rankPool[i].SetButtonCallback(m_onPressShowProfile, m_onPressAddingHeart);
				}
			}
		}

		/// <summary>
		/// Forwards the per-frame update to the popup manager; nothing happens before Initialize
		/// has set it.
		/// </summary>
		public void Update()
		{
			if (m_facebookHUDPopupManager != null)
			{
				m_facebookHUDPopupManager.Update();
			}
		}

		/// <summary>
		/// Undoes Initialize's subscriptions only if Initialize ran, and also destroys the popup
		/// manager.
		/// </summary>
		public void OnDestroy()
		{
			if (m_initialize)
			{
				m_facebookHUDPopupManager.OnDestroy();
				m_facebookManager.me_onLogout -= OnLogout;
				m_leaderboardManager.me_onBothLeaderboardReady -= OnBothLeaderboardReady;
				m_tabs.me_onTabChange -= OnTabChange;
				m_profileManager.me_onFinishLoadingEachProfile -= OnFinishLoadingEachProfile;
			}
		}
	}
}
