/*
 * Keeps one week's friend leaderboard for the logged-in user, fetched from a score server through
 * the AWSElasticBeanStalk API and paired with profile pictures from a
 * FacebookProfilePictureCollection that may be shared with other boards. RequestNewLeaderboard
 * sends a request, or waits until a score publish in progress has finished. OnFinishRequestScores
 * fills the top list and the current user's score, and the load ends there or when the collection
 * reports that all pictures are done. Each finished load, failed or not, raises
 * me_onFBLeaderboardFinishLoadScores, and m_isScoresReady becomes true only after one without an
 * error. New high scores are published and merged into the local list without waiting for a
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenrivel.AWS;
using JsonFx.Json;
using UnityEngine;

namespace Fenrivel.Facebook {
	public class FacebookLeaderboard
	{
		/// <summary>
		/// Raised with a null error when a load completes, or with the error when the request, the
		/// publish before it or a profile picture fails.
		/// </summary>
		public event OnFBLeaderboardFinishLoadScores me_onFBLeaderboardFinishLoadScores;
		
		private FBScoreObj? _currentUserFBScoreObj;
		/// <summary>
		/// The current-user score that was last replaced by one carrying a profile picture; only
		/// the m_currentUserFBScoreObj setter writes it.
		/// </summary>
		private FBScoreObj? _previousUserFBScoreObj;
		
		private FacebookManager _facebookManager;
		private FacebookProfilePictureCollection _profilePictureCollection;
		
		/// <summary>
		/// Friends' scores in display order, re-ranked by SortScoreList after local changes;
		/// entries are structs, so a change replaces the whole element with a clone.
		/// </summary>
		private List<FBScoreObj> _topScoreList;
		
		/// <summary>
		/// True from RequestNewLeaderboard until OnFinishUpdateScore or OnFinishRequestScores ends
		/// the request; responses that arrive while it is false are ignored.
		/// </summary>
		private bool _isRequestingLeaderboard;
		/// <summary>
		/// True while a score publish is in flight; a leaderboard request started in that time is
		/// deferred to OnFinishUpdateScore.
		/// </summary>
		private bool _isPublishingScore;
		
		private MonoBehaviour _monoBehaviour;
		private AWSElasticBeanStalk _awsElasticBeanstalk;
		
		/// <summary>
		/// Counts saved for a deferred leaderboard request and sent once the publish completes.
		/// </summary>
		private int _cacheLocalFriendScore;
		private int _cacheTopFriendScore;
		private int _cacheNextScoreCount;
		private ENextScoreDirection _cacheNextScoreDirection;
		
		private ELeaderboardTimestamp _leaderboardTimestamp;
		
		public bool m_isScoresReady { get; private set; }
		
		public bool m_isBeingDestroy { get; private set; }
		
		public bool m_isRequesting
		{
			get
			{
				// Also true while the picture collection has outstanding requests, including ones
				// made for another board that shares it.
				return _isRequestingLeaderboard || !_profilePictureCollection.m_isFinishAllRequestProfilePicture;
			}
		}
		
		public FBScoreObj? m_currentUserFBScoreObj
		{
			get
			{
				return _currentUserFBScoreObj;
			}
			private set
			{
				// keep the last complete score (with its picture) as the previous one
				if(value.HasValue && value.Value.m_profilePicture != null)
				{
					// A null value, or one without a picture, leaves the previous score alone; a
					// reloaded score with no picture replaces the current one but does not move it
					// to previous.
					_previousUserFBScoreObj = _currentUserFBScoreObj;
				}
				
				_currentUserFBScoreObj = value;
			}
		}
		
		public FBScoreObj? m_previousUserFBScoreObj
		{
			get
			{
				return _previousUserFBScoreObj;
			}
		}
		
		public ELeaderboardTimestamp m_leaderboardTimestamp
		{
			get
			{
				return _leaderboardTimestamp;
			}
		}
		
		public FacebookLeaderboard(FacebookManager facebookManager, AWSElasticBeanStalk awsElasticBeanstalk, FacebookProfilePictureCollection profilePictureCollection)
			: this(facebookManager, awsElasticBeanstalk, profilePictureCollection, ELeaderboardTimestamp.THIS_WEEK)
		{
		}
		
		public FacebookLeaderboard(FacebookManager facebookManager, AWSElasticBeanStalk awsElasticBeanstalk, FacebookProfilePictureCollection profilePictureCollection, ELeaderboardTimestamp leaderboardTimestamp)
		{
			_facebookManager = facebookManager;
			_awsElasticBeanstalk = awsElasticBeanstalk;
			_leaderboardTimestamp = leaderboardTimestamp;
			
			m_isScoresReady = false;
			m_isBeingDestroy = false;
			_isRequestingLeaderboard = false;
			_isPublishingScore = false;
			
			_topScoreList = new List<FBScoreObj>();
			
			_profilePictureCollection = profilePictureCollection;
			_profilePictureCollection.me_onFinishAllRequest += OnFinishAllRequestProfilePicture;
			_profilePictureCollection.me_onRequestProfilePictureError += OnRequestProfileError;
		}
		
		public ReadOnlyCollection<FBScoreObj> GetTopScore()
		{
			// Null until a load has completed without an error, and again after Destroy; a new
			// RequestNewLeaderboard also makes it null until its load finishes.
			if(!m_isScoresReady || m_isBeingDestroy)
			{
				return null;
			}
			
			return _topScoreList.AsReadOnly();
		}
		
		public int GetFriendCount()
		{
			return _topScoreList.Count;
		}
		
		/// <summary>
		/// Returns the position of the logged-in user's entry, matched on m_UserID, or -1 if the
		/// list has none.
		/// </summary>
		private int GetUserScoreIndex(string userId, List<FBScoreObj> scores)
		{
			for(int i = 0; i < scores.Count; i++)
			{
				if(_facebookManager.m_UserID == scores[i].m_userID)
				{
					return i;
				}
			}
			
			return -1;
		}
		
		private int ScoreComparison(FBScoreObj a, FBScoreObj b)
		{
			// Negated so that higher scores come first: for 90 against 80, CompareTo gives 1, the
			// result is -1, and 90 goes ahead.
			int result = -a.m_score.CompareTo(b.m_score);
			
			if(result == 0)
			{
				// On a tie the logged-in user goes after the other player, so with equal scores
				// the user takes the lower position; other ties fall back to a comparison of
				// names.
				if(a.m_userID == _facebookManager.m_UserID)
				{
					result = 1;
				}
				else if(b.m_userID == _facebookManager.m_UserID)
				{
					result = -1;
				}
				else
				{
					result = string.Compare(a.m_userName, b.m_userName);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Ranks become consecutive from the smallest positive rank present. For example, ranks 4,
		/// -1 and 6 with scores 90, 80 and 70 become 4, 5 and 6. If no rank is positive, ranks
		/// start at 1.
		/// </summary>
		private void SortScoreList(ref List<FBScoreObj> score)
		{
			score.Sort(ScoreComparison);
			
			if(score.Count < 1)
			{
				return;
			}
			
			// ranks are renumbered from the lowest valid rank in the list, or from 1 when none has one
			int minRank = int.MaxValue;
			for(int i = 0; i < score.Count; i++)
			{
				if(minRank > score[i].m_rank && score[i].m_rank > 0)
				{
					minRank = score[i].m_rank;
				}
			}
			if(minRank == int.MaxValue)
			{
				minRank = 1;
			}
			
			for(int i = 0; i < score.Count; i++)
			{
				// FBScoreObj is a struct, so the indexer yields a copy and the element must be
				// replaced with a clone rather than edited in place.
				score[i] = score[i].CloneWithNewRank(minRank + i);
			}
		}
		
		public void UpdateAndPublishIfUserNewTopScoreIsHigher(int newScore)
		{
			// Only the current week's board accepts new scores; last week's returns without
			// publishing or storing.
			if(_leaderboardTimestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				return;
			}
			
			// Before a load completes there is no list to merge into, so the score is neither
			// published nor stored.
			if(!m_isScoresReady)
			{
				return;
			}
			
			if(m_currentUserFBScoreObj.HasValue && m_currentUserFBScoreObj.Value.m_score < newScore)
			{
				// Publishes first (the call sends nothing when logged out), then updates the local
				// list so the board shows the score before any reload.
				InternalRequestUpdateCurrentUserScore(newScore);
				
				int index = GetUserScoreIndex(_facebookManager.m_UserID, _topScoreList);
				// If the user is not in the top list, only the server is told, and
				// m_currentUserFBScoreObj keeps the old score.
				if(index >= 0 && _topScoreList[index].m_score < newScore)
				{
					Debug.Log("Update new score.");
					_topScoreList[index] = _topScoreList[index].CloneWithNewScore(newScore);
					SortScoreList(ref _topScoreList);
					
					index = GetUserScoreIndex(_facebookManager.m_UserID, _topScoreList);
					// Looked up again because sorting can move the user's entry.
					m_currentUserFBScoreObj = _topScoreList[index];
				}
			}
			else if(!m_currentUserFBScoreObj.HasValue)
			{
				Debug.Log("Update new score because current score don't have value.");
				InternalRequestUpdateCurrentUserScore(newScore);
				
				// Rank -1 means no server rank, so SortScoreList numbers the entry. Entries ranked
				// 4 and 5 with scores 90 and 70, plus the user's 80, become 90, 80 and 70 ranked
				// 4, 5 and 6.
				FBScoreObj scoreObj = new FBScoreObj(newScore, -1, _facebookManager.m_UserID, _facebookManager.m_userProfileName, _facebookManager.m_userProfilePicture);
				_topScoreList.Add(scoreObj);
				SortScoreList(ref _topScoreList);
				
				int index = GetUserScoreIndex(_facebookManager.m_UserID, _topScoreList);
				m_currentUserFBScoreObj = _topScoreList[index];
			}
			else
			{
				Debug.Log("This is not new high score. don't update");
			}
		}
		
		private void InternalRequestUpdateCurrentUserScore(int score)
		{
			// When logged out nothing is sent and _isPublishingScore stays false, so later
			// leaderboard requests are not held back.
			if(!_facebookManager.m_isLogin)
			{
				return;
			}
			
			_isPublishingScore = true;
			
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("user_id", _facebookManager.m_UserID);
			parameters.Add("access_token", _facebookManager.m_AccessToken);
			parameters.Add("score", score.ToString());
			parameters.Add("score_type", 0.ToString());
			
			_awsElasticBeanstalk.API("/updateScore", parameters, OnFinishUpdateScore);
		}
		
		public void RequestNewLeaderboard(int topFriendScoreCount)
		{
			if(!_facebookManager.m_isLogin)
			{
				return;
			}
			
			if(m_isBeingDestroy || _isRequestingLeaderboard)
			{
				return;
			}
			
			// Only one entry is asked for around the user; OnFinishRequestScores reads just the
			// first one.
			int localFriendScoreCount = 1;
			Debug.Log("Request localFriendCount=" + localFriendScoreCount + ", topFriendCount=" + topFriendScoreCount);
			
			m_isScoresReady = false;
			_isRequestingLeaderboard = true;
			// Set through the setter; a null value does not shift the previous score, so
			// m_previousUserFBScoreObj survives reloads.
			m_currentUserFBScoreObj = null;
			
			// wait for publishing score to finish before requesting the leaderboard
			if(!_isPublishingScore)
			{
				InternalRequestNewLeaderboard(localFriendScoreCount, topFriendScoreCount);
			}
			else
			{
				_cacheLocalFriendScore = localFriendScoreCount;
				_cacheTopFriendScore = topFriendScoreCount;
			}
		}
		
		private void InternalRequestNewLeaderboard(int localFriendScoreCount, int topFriendScoreCount)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("user_id", _facebookManager.m_UserID);
			parameters.Add("score_type", 0.ToString());
			
			// int.MaxValue means no limit, and the parameter is left out entirely.
			if(topFriendScoreCount != int.MaxValue)
			{
				parameters.Add("topFriendScoreCount", topFriendScoreCount.ToString());
			}
			
			parameters.Add("localFriendScoreCount", localFriendScoreCount.ToString());
			parameters.Add("access_token", _facebookManager.m_AccessToken);
			
			// The board's own week decides whether the server is asked for last week's scores.
			if(_leaderboardTimestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				parameters.Add("last_week", "true");
			}
			
			_awsElasticBeanstalk.API("/getFriendLeaderboard", parameters, OnFinishRequestScores);
		}
		
		/// <summary>
		/// m_isScoresReady is set only here, and RequestNewLeaderboard clears it, so it stays false
		/// after a load that failed.
		/// </summary>
		private void OnFinishLoadScores(FBRequestError? error)
		{
			if(!error.HasValue)
			{
				m_isScoresReady = true;
			}
			
			if(me_onFBLeaderboardFinishLoadScores != null)
			{
				me_onFBLeaderboardFinishLoadScores(error, this);
			}
		}
		
		/// <summary>
		/// Subscribed in the constructor, so it runs on every board that shares the collection
		/// whenever all of the collection's requests finish; each board then copies the pictures it
		/// lacks into its own list and its current user score.
		/// </summary>
		private void OnFinishAllRequestProfilePicture(FacebookProfilePictureCollection profilePictureCollection)
		{
			// scores still pending; OnFinishRequestScores completes the load
			if(_isRequestingLeaderboard)
			{
				return;
			}
			
			AssignProfilePictureToFBScoreObjList(profilePictureCollection, ref _topScoreList);
			
			if(_currentUserFBScoreObj.HasValue)
			{
				Texture2D profilePicture;
				if(profilePictureCollection.TryGetProfilePicture(_currentUserFBScoreObj.Value.m_userID, out profilePicture))
				{
					// Goes through the setter with a picture, so the value held until now moves to
					// m_previousUserFBScoreObj.
					m_currentUserFBScoreObj = _currentUserFBScoreObj.Value.CloneWithNewProfilePicture(profilePicture);
				}
			}
			
			OnFinishLoadScores(null);
		}
		
		private void OnRequestProfileSuccess(FacebookProfilePictureCollection profilePictureCollection, string userID, Texture2D profilePicture)
		{
			if(profilePictureCollection.m_isFinishAllRequestProfilePicture)
			{
				OnFinishLoadScores(null);
			}
		}
		
		/// <summary>
		/// A failed picture reports an error to every board sharing the collection; the load still
		/// completes when the remaining requests finish.
		/// </summary>
		private void OnRequestProfileError(FacebookProfilePictureCollection profilePictureCollection, string userID, FBRequestError err)
		{
			OnFinishLoadScores(err);
		}
		
		private FBScoreObj Obj2FBScoreObj(Dictionary<string, object> obj)
		{
			// The dictionary indexer needs all four keys present; Convert.ToInt32 accepts whatever
			// numeric type the JSON reader produced for Score and Rank.
			string userID = obj["UserID"] as string;
			string userName = obj["UserName"] as string;
			int score = Convert.ToInt32(obj["Score"]);
			int rank = Convert.ToInt32(obj["Rank"]);
			
			return new FBScoreObj(score, rank, userID, userName, null);
		}
		
		private void AppendNextRawSore2FBScoreObjList(object[] rawScores, ENextScoreDirection direction, ref List<FBScoreObj> scoreList)
		{
			FBScoreObj[] scores = new FBScoreObj[rawScores.Length];
			for(int i = 0; i < scores.Length; i++)
			{
				scores[i] = Obj2FBScoreObj(rawScores[i] as Dictionary<string, object>);
			}
			
			// FORWARD entries go before the existing ones in the order they were received,
			// BACKWARD entries after them; any other direction adds nothing.
			if(direction == ENextScoreDirection.FORWARD)
			{
				scoreList.InsertRange(0, scores);
			}
			else if(direction == ENextScoreDirection.BACKWARD)
			{
				scoreList.AddRange(scores);
			}
		}
		
		private void ClearAndAssignRawScore2FBScoreObjList(object[] rawScores, ref List<FBScoreObj> scoreList)
		{
			scoreList.Clear();
			
			for(int i = 0; i < rawScores.Length; i++)
			{
				FBScoreObj scoreObj = Obj2FBScoreObj(rawScores[i] as Dictionary<string, object>);
				scoreList.Add(scoreObj);
			}
		}
		
		private void AssignProfilePictureToFBScoreObjList(FacebookProfilePictureCollection profilePictures, ref List<FBScoreObj> scoreList)
		{
			for(int i = 0; i < scoreList.Count; i++)
			{
				// Entries that already hold a picture are kept, so only missing pictures are
				// looked up.
				if(scoreList[i].m_profilePicture == null)
				{
					Texture2D profilePicture;
					if(profilePictures.TryGetProfilePicture(scoreList[i].m_userID, out profilePicture))
					{
						scoreList[i] = scoreList[i].CloneWithNewProfilePicture(profilePicture);
					}
				}
			}
		}
		
		private void RequestMissingProfilePictureInScoreObjList(List<FBScoreObj> scoreList, FacebookProfilePictureCollection profilePictureCollection)
		{
			for(int i = 0; i < scoreList.Count; i++)
			{
				// Skips users whose pictures are already being requested, so no picture is fetched
				// twice.
				if(scoreList[i].m_profilePicture == null && !profilePictureCollection.IsRequesting(scoreList[i].m_userID))
				{
					profilePictureCollection.RequestProfilePicture(scoreList[i].m_userID);
				}
			}
		}
		
		private void OnFinishUpdateScore(AWSElasticReponse res)
		{
			_isPublishingScore = false;
			
			// a leaderboard request was waiting for the publish to finish
			if(_isRequestingLeaderboard)
			{
				// If the publish fails, the waiting leaderboard request is reported as an error
				// and not sent, and _isRequestingLeaderboard is cleared so later requests can run.
				if(string.IsNullOrEmpty(res.m_error))
				{
					InternalRequestNewLeaderboard(_cacheLocalFriendScore, _cacheTopFriendScore);
				}
				else
				{
					_isRequestingLeaderboard = false;
					FBRequestError error = new FBRequestError(res.m_text, "Publish Score Fail", FBRequestError.GetHttpErrorCode());
					OnFinishLoadScores(error);
				}
			}
		}
		
		private void OnFinishRequestScores(AWSElasticReponse res)
		{
			// Drops responses that arrive after Destroy or when no request is pending.
			if(m_isBeingDestroy || !_isRequestingLeaderboard)
			{
				return;
			}
			
			_isRequestingLeaderboard = false;
			
			if(string.IsNullOrEmpty(res.m_error))
			{
				Dictionary<string, object> result = JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;
				
				// Only the first local entry is used, and only when it belongs to the logged-in
				// user; otherwise m_currentUserFBScoreObj stays null from RequestNewLeaderboard.
				if(result.ContainsKey("localFriendScores"))
				{
					object[] localScores = result["localFriendScores"] as object[];
					if(localScores.Length > 0)
					{
						FBScoreObj userScore = Obj2FBScoreObj(localScores[0] as Dictionary<string, object>);
						if(userScore.m_userID == _facebookManager.m_UserID)
						{
							Texture2D profilePicture;
							if(_profilePictureCollection.TryGetProfilePicture(userScore.m_userID, out profilePicture))
							{
								userScore = userScore.CloneWithNewProfilePicture(profilePicture);
							}
							else
							{
								// The picture arrives later, and OnFinishAllRequestProfilePicture
								// then attaches it to the current user score.
								_profilePictureCollection.RequestProfilePicture(userScore.m_userID);
							}
							
							m_currentUserFBScoreObj = userScore;
						}
					}
				}
				
				if(result.ContainsKey("topFriendScores"))
				{
					object[] topScores = result["topFriendScores"] as object[];
					// The server's order and ranks are kept as received; SortScoreList is not
					// applied here.
					ClearAndAssignRawScore2FBScoreObjList(topScores, ref _topScoreList);
					AssignProfilePictureToFBScoreObjList(_profilePictureCollection, ref _topScoreList);
					RequestMissingProfilePictureInScoreObjList(_topScoreList, _profilePictureCollection);
				}
				else
				{
					// A response without topFriendScores empties the list instead of keeping the
					// old one.
					_topScoreList.Clear();
				}
				
				// otherwise wait for the profile pictures to finish loading
				if(_profilePictureCollection.m_isFinishAllRequestProfilePicture)
				{
					OnFinishLoadScores(null);
				}
			}
			else
			{
				FBRequestError error = new FBRequestError(res.m_error, "AWS:Leaderboard", FBRequestError.GetHttpErrorCode());
				OnFinishLoadScores(error);
			}
		}
		
		public void Destroy()
		{
			// Set first so that callbacks still in flight return early and GetTopScore returns
			// null.
			m_isBeingDestroy = true;
			
			// Skips removing the handlers when the collection has already been destroyed.
			if(!_profilePictureCollection.m_isBeingDestroy)
			{
				_profilePictureCollection.me_onFinishAllRequest -= OnFinishAllRequestProfilePicture;
				_profilePictureCollection.me_onRequestProfilePictureError -= OnRequestProfileError;
			}
			
			_topScoreList.Clear();
			_topScoreList = null;
			
			me_onFBLeaderboardFinishLoadScores = null;
		}
	}
}
