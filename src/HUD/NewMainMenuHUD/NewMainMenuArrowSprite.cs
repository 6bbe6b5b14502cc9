/*
 * Changes the leaderboard arrow button's sprite to match the active tab, by listening to
 * LeaderboardTab.me_onTabChange from Awake.
 */
using Fenrivel.Facebook;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuArrowSprite : MonoBehaviour
	{
		[HideInInspector, SerializeField] string _thisWeekSpriteArrow;
		[HideInInspector, SerializeField] string _lastWeekSpriteArrow;

		[SerializeField] UIImageButton _arrowImageButton;
		[SerializeField] LeaderboardTab _tabs;

		void Awake()
		{
			_tabs.me_onTabChange += OnLeaderboardChange;
		}

		/// <summary>
		/// Returns null for any value other than the two tabs.
		/// </summary>
		string GetSprite(ELeaderboardTimestamp timestamp)
		{
			if (timestamp == ELeaderboardTimestamp.THIS_WEEK)
			{
				return _thisWeekSpriteArrow;
			}

			if (timestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				return _lastWeekSpriteArrow;
			}

			return null;
		}

		/// <summary>
		/// The same name goes to the normal, hover and disabled states and to the target sprite, so
		/// the arrow looks the same in every button state.
		/// </summary>
		void OnLeaderboardChange(ELeaderboardTimestamp timestamp)
		{
			string sprite = GetSprite(timestamp);
			
			_arrowImageButton.normalSprite = sprite;
			_arrowImageButton.hoverSprite = sprite;
			_arrowImageButton.disabledSprite = sprite;
			
			_arrowImageButton.target.spriteName = sprite;
		}
	}
}
