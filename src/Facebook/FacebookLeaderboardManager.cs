/*
 * Owns the shared profile picture collection and the last-week and this-week leaderboards for the
 * scene, and decides when they reload. Initialize builds them once and refreshes at once, or after
 * the next Facebook login. After that, scene loads, resuming the app and calls to
 * RefreshIfLastRefreshTimeAgo trigger refreshes based on elapsed time. Each board's load
 * completion goes to OnLeaderboardReady, which fires me_onBothLeaderboardReady when both boards
 * hold scores. The public getters forward to one board, so Initialize must run before them.
 */
using System;
using System.Collections.ObjectModel;
using Fenrivel.AWS;
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.Facebook {
	public class FacebookLeaderboardManager : MonoBehaviour
	{
		/// <summary>
		/// Can fire more than once, since it runs after any load that finishes while both boards
		/// are ready.
		/// </summary>
		public Action me_onBothLeaderboardReady;
		
		private bool _isInitialize;
		
		private FacebookLeaderboard _lastWeekLeaderboard;
		private FacebookLeaderboard _currentWeekLeaderboard;
		
		private FacebookProfilePictureCollection _profilePictureCollection;
		private FacebookManager _facebookManager;
		
		private DateTime _timeStampRefresh;
		private DateTime _timeStampPause;
		
		/// <summary>
		/// User ID seen at the last refresh; it is null until then, so the first refresh also loads
		/// last week's board.
		/// </summary>
		private string _cachUserID;
		
		private void Awake()
		{
			_isInitialize = false;
			_cachUserID = null;
		}
		
		private void OnDestroy()
		{
			// The boards are destroyed before the collection, so their Destroy still finds it live
			// and removes their handlers from it.
			if(_lastWeekLeaderboard != null)
			{
				_lastWeekLeaderboard.Destroy();
				_lastWeekLeaderboard.me_onFBLeaderboardFinishLoadScores -= OnLeaderboardReady;
			}
			
			if(_currentWeekLeaderboard != null)
			{
				_currentWeekLeaderboard.Destroy();
				_currentWeekLeaderboard.me_onFBLeaderboardFinishLoadScores -= OnLeaderboardReady;
			}
			
			if(_profilePictureCollection != null)
			{
				_profilePictureCollection.Destroy();
			}
			
			if(_facebookManager != null)
			{
				_facebookManager.me_onFacebookLogin -= OnFacebookLogin;
			}
			
			me_onBothLeaderboardReady = null;
		}
		
		void OnApplicationPause(bool pause)
		{
			// On resume outside the main menu, reloads if the app was paused for more than sixty
			// seconds; the pause time is recorded only when pausing.
			if(!pause && Application.loadedLevelName != SceneCollection.NewMainMenuScene)
			{
				if((DateTime.UtcNow - _timeStampPause).TotalSeconds > 60.0)
				{
					Refresh();
				}
			}
			
			if(pause)
			{
				_timeStampPause = DateTime.UtcNow;
			}
		}
		
		void OnLevelWasLoaded(int levelIndex)
		{
			if(Application.loadedLevelName == SceneCollection.NewMainMenuScene)
			{
				// Don't refresh automatic everytime enter new main menu becuase it might happen to often.
				// we'll control refreshing in leaderboard button instead.
				if((DateTime.UtcNow - _timeStampRefresh).TotalSeconds > 300d)
				{
					Refresh();
				}
			}
		}
		
		public int GetFriendCount()
		{
			return _currentWeekLeaderboard.GetFriendCount();
		}
		
		/// <summary>
		/// Only THIS_WEEK and LAST_WEEK map to a board; the getters below use the result directly,
		/// so callers must pass one of those two.
		/// </summary>
		private FacebookLeaderboard GetLeaderboard(ELeaderboardTimestamp timestamp)
		{
			if(timestamp == ELeaderboardTimestamp.THIS_WEEK)
			{
				return _currentWeekLeaderboard;
			}
			else if(timestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				return _lastWeekLeaderboard;
			}
			else
			{
				return null;
			}
		}
		
		public FBScoreObj? GetCurrentUserScore(ELeaderboardTimestamp timestamp)
		{
			FacebookLeaderboard leaderboard = GetLeaderboard(timestamp);
			
			return leaderboard.m_currentUserFBScoreObj;
		}
		
		public FBScoreObj? GetPreviousUserScore(ELeaderboardTimestamp timestamp)
		{
			FacebookLeaderboard leaderboard = GetLeaderboard(timestamp);
			
			return leaderboard.m_previousUserFBScoreObj;
		}
		
		public bool IsRequesting(ELeaderboardTimestamp timestamp)
		{
			FacebookLeaderboard leaderboard = GetLeaderboard(timestamp);
			
			return leaderboard.m_isRequesting;
		}
		
		public bool IsScoreReady(ELeaderboardTimestamp timestamp)
		{
			FacebookLeaderboard leaderboard = GetLeaderboard(timestamp);
			
			return leaderboard.m_isScoresReady;
		}
		
		public ReadOnlyCollection<FBScoreObj> GetScores(ELeaderboardTimestamp timestamp)
		{
			FacebookLeaderboard leaderboard = GetLeaderboard(timestamp);
			
			if(leaderboard.m_isScoresReady)
			{
				return leaderboard.GetTopScore();
			}
			
			return null;
		}

		public void UpdateScore(int newScore)
		{
			// Only this week's board takes new scores.
			_currentWeekLeaderboard.UpdateAndPublishIfUserNewTopScoreIsHigher(newScore);
		}
		
		public void RefreshIfLastRefreshTimeAgo(int second)
		{
			if((DateTime.UtcNow - _timeStampRefresh).TotalSeconds > second)
			{
				Refresh();
			}
		}
		
		public void Refresh()
		{
			// Does nothing before Initialize or while logged out, and leaves the refresh time
			// unchanged in that case.
			if(_currentWeekLeaderboard != null && _lastWeekLeaderboard != null && _facebookManager.m_isLogin)
			{
				Debug.Log("Refresh Leaderboard");
				_timeStampRefresh = DateTime.UtcNow;
				
				// make Current week leaderboard request again
				if(!_currentWeekLeaderboard.m_isRequesting)
				{
					// int.MaxValue asks for the full friend list, with no count limit sent.
					_currentWeekLeaderboard.RequestNewLeaderboard(int.MaxValue);
				}
				
				// Last week's top five reload only when the user ID differs from the one at the
				// last refresh, which includes the first refresh.
				if(_cachUserID != _facebookManager.m_UserID && !_lastWeekLeaderboard.m_isRequesting)
				{
					_lastWeekLeaderboard.RequestNewLeaderboard(5);
				}

				_cachUserID = _facebookManager.m_UserID;
			}
		}
		
		public void Initialize(FacebookManager facebookManager, AWS.AWSElasticBeanStalk awsElasticBeanstalk)
		{
			if(!_isInitialize)
			{
				_isInitialize = true;
				
				_facebookManager = facebookManager;
				// One collection serves both boards, so a picture fetched for one is available to
				// the other.
				_profilePictureCollection = new FacebookProfilePictureCollection(facebookManager);
				_lastWeekLeaderboard = new FacebookLeaderboard(facebookManager, awsElasticBeanstalk, _profilePictureCollection, ELeaderboardTimestamp.LAST_WEEK);
				_currentWeekLeaderboard = new FacebookLeaderboard(facebookManager, awsElasticBeanstalk, _profilePictureCollection, ELeaderboardTimestamp.THIS_WEEK);
				
				// if it's already login, refresh leaderboard.
				// if not, wait for login first.
				if(_facebookManager.m_isLogin)
				{
					Refresh();
				}
				else
				{
					_facebookManager.me_onFacebookLogin += OnFacebookLogin;
				}
				
				// Both timestamps end up at DateTime.MinValue, so the first time-based checks
				// always pass.
				_timeStampPause = DateTime.MinValue;
				_timeStampRefresh = DateTime.MinValue;
				
				_lastWeekLeaderboard.me_onFBLeaderboardFinishLoadScores += OnLeaderboardReady;
				_currentWeekLeaderboard.me_onFBLeaderboardFinishLoadScores += OnLeaderboardReady;
			}
		}
		
		private void OnLeaderboardReady(FBRequestError? error, FacebookLeaderboard leaderboard)
		{	
			if(error.HasValue)
			{
				Debug.Log(string.Format("There is error in leaderboard:{0}, error:{1}.", leaderboard.m_leaderboardTimestamp, error.Value));
			}
			
			// Both boards are checked on every completion, with or without an error, so the notice
			// waits for whichever board finishes loading last.
			if(_lastWeekLeaderboard.m_isScoresReady && _currentWeekLeaderboard.m_isScoresReady)
			{
				if(me_onBothLeaderboardReady != null)
				{
					me_onBothLeaderboardReady();
				}
			}
		}
		
		/// <summary>
		/// Any login result calls Refresh, which does nothing unless m_isLogin is true.
		/// </summary>
		private void OnFacebookLogin(ELoginResult loginResult, FBResult fbResult)
		{
			Refresh();
		}
	}
}
