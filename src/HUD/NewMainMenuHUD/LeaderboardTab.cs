/*
 * Keeps two leaderboard tab buttons, this week and last week, and tracks which one is active only
 * through their local z positions. A click on the inactive tab, acted on only while Facebook
 * reports a login, swaps the two z values and raises me_onTabChange with the new tab. Enabling the
 * component reports the current tab to listeners.
 */
using System;
using Fenrivel.Facebook;
using Fenrivel.Factory;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class LeaderboardTab : MonoBehaviour
	{
		[SerializeField] private ButtonCallBack _thisWeekButtonCallBack;
		[SerializeField] private ButtonCallBack _lastWeekButtonCallBack;

		Transform _thisWeekTransform;
		Transform _lastWeekTransform;

		FacebookManager _facebookManager;

		public Action<ELeaderboardTimestamp> me_onTabChange;

		/// <summary>
		/// The tab with the smaller local z is active, and equal z counts as LAST_WEEK. E.g. this
		/// week at z -1 and last week at z 0 gives THIS_WEEK.
		/// </summary>
		public ELeaderboardTimestamp m_activeLeaderboardTimestamp
		{
			get
			{
				if (_thisWeekTransform.localPosition.z < _lastWeekTransform.localPosition.z)
				{
					return ELeaderboardTimestamp.THIS_WEEK;
				}

				return ELeaderboardTimestamp.LAST_WEEK;
			}
		}

		void Awake()
		{
			_facebookManager = ApplicationFactory.GetFacebookManager();
			
			_thisWeekTransform = _thisWeekButtonCallBack.transform;
			_lastWeekTransform = _lastWeekButtonCallBack.transform;

			_thisWeekButtonCallBack.m_OnClick += OnClickThisWeek;
			_lastWeekButtonCallBack.m_OnClick += OnClickLastWeek;
		}

		void OnClickThisWeek()
		{
			if (_facebookManager.m_isLogin == false)
			{
				return;
			}
			
			if (m_activeLeaderboardTimestamp == ELeaderboardTimestamp.THIS_WEEK)
			{
				return;
			}
			
			SwitchLeaderboardDepth();

			if (me_onTabChange != null)
			{
				me_onTabChange(ELeaderboardTimestamp.THIS_WEEK);
			}
		}

		/// <summary>
		/// Swaps only the z values and leaves x and y in place, which flips
		/// m_activeLeaderboardTimestamp.
		/// </summary>
		void SwitchLeaderboardDepth()
		{
			Vector3 thisWeekTransformPosition = _thisWeekTransform.localPosition;
			Vector3 lastWeekTransformPosition = _lastWeekTransform.localPosition;
			
			float thisWeekDepth = thisWeekTransformPosition.z;
			thisWeekTransformPosition.z = lastWeekTransformPosition.z;
			lastWeekTransformPosition.z = thisWeekDepth;

			_lastWeekTransform.localPosition = lastWeekTransformPosition;
			_thisWeekTransform.localPosition = thisWeekTransformPosition;
		}
		
		void OnClickLastWeek()
		{
			if (_facebookManager.m_isLogin == false)
			{
				return;
			}

			if (m_activeLeaderboardTimestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				return;
			}
			
			SwitchLeaderboardDepth();

			if (me_onTabChange != null)
			{
				me_onTabChange(ELeaderboardTimestamp.LAST_WEEK);
			}
		}

		/// <summary>
		/// Reaches only listeners subscribed before the component is enabled, such as ones added in
		/// their own Awake.
		/// </summary>
		void OnEnable()
		{
			if (me_onTabChange != null)
			{
				me_onTabChange(m_activeLeaderboardTimestamp);
			}
		}

		void OnDestroy()
		{
			me_onTabChange = null;
		}
	}
}
