/*
 * Wraps the Google Play connection and manager singletons. Authenticate adds the connection event
 * handlers on its first call and starts a connection. Those handlers keep a connected flag up to
 * date. Every report call and UI call does nothing while that flag is false, so calls made before
 * the player-connected event are dropped rather than queued.
 */
using System;
using System.Diagnostics;
using UnionAssets.FLE;
using UnityEngine;

namespace Fenrivel.GameService {
	public class GameServiceManager 
	{
		/// <summary>
		/// Set after the first Authenticate call, so later calls connect again without adding the
		/// event handlers a second time.
		/// </summary>
		private bool _initialized = false;
		private bool _connected = false;
		private GameServiceConfig _config;

		public GameServiceManager(GameServiceConfig config)
		{
			_config = config;
		}

		private void OnPlayerConnected() 
		{
			_connected = true;
		}

		private void OnPlayerDisconnected() 
		{
			_connected = false;
		}

		/// <summary>
		/// Only logs the connection result; the connected flag is set by the player_connected and
		/// player_disconnected events.
		/// </summary>
		private void OnConnectionResult(CEvent e) 
		{	
			GooglePlayConnectionResult result = e.data as GooglePlayConnectionResult;
			UnityEngine.Debug.Log("Result String = " + result.ToString());
			UnityEngine.Debug.Log("Result Code = " + result.code.ToString ());
		}

		public void Authenticate()
		{
			if (!_initialized)
			{
				SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnPlayerConnected);
				SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", OnPlayerDisconnected);
				SA_Singleton<GooglePlayConnection>.instance.addEventListener("connection_result_received", OnConnectionResult);		
			}

			SA_Singleton<GooglePlayConnection>.instance.connect ();
			_initialized = true;
		}

		public void ReportAchievement(string achievemnetID, float percentCompleted)
		{
			// Progress below 100 percent is not sent. For example, 99.9 sends nothing and 140
			// unlocks the achievement. This lets callers pass partial progress freely.
			if (_connected && percentCompleted >= 100f)
			{
				SA_Singleton<GooglePlayManager>.instance.reportAchievementById (achievemnetID);
			}
		}

		public void ReportScore(long score)
		{
			if (_connected)
			{
				// The long score is narrowed to int for the submit call, and it always goes to the
				// Google leaderboard id from the config.
				SA_Singleton<GooglePlayManager>.instance.submitScoreById(_config.m_googleLeaderBoardID, (int)score);
			}
		}

		public void OpenAchievement()
		{
			if (_connected)
			{
				SA_Singleton<GooglePlayManager>.instance.showAchievementsUI ();
			}
		}

		public void OpenLeaderboard()
		{
			if (_connected)
			{
				SA_Singleton<GooglePlayManager>.instance.showLeaderBoardsUI ();
			}
		}

		private void ProcessAuthentication(Boolean success)
		{
		}

		private void ScoreReportResult(Boolean result)
		{
		}

		private void AchievementReportResult(Boolean result) {
		}
	}
}
