/*
 * Fills one leaderboard row from a score entry and a player profile, and forwards its two buttons
 * to caller-supplied handlers. Awake clears the labels and subscribes the buttons. A Setting
 * overload then picks the background sprites, copies the data into the labels through the private
 * property setters, and stores the handlers and the login flag. The overloads without isLogin pass
 * true, and the int overloads cast the index to ENewMainMenuRankBackground. A click reaches a
 * handler only when the handler is non-null and the row was set up as logged in.
 */
using System.Text;
using UnityEngine;
using System;
using Fenrivel.Facebook;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuRankHUD : MonoBehaviour 
	{
		[SerializeField]
		private UITexture _profilePicture;
		[SerializeField]
		private UILabel _nameLabel;
		[SerializeField]
		private UILabel _scoreLabel;
		[SerializeField]
		private UILabel _rankLabel;

		[SerializeField]
		private UISprite _backgroundSprite;
		[SerializeField]
		private UISprite _frontSprite;

		[SerializeField]
		private UILabel _levelLabel;
		
		/// <summary>
		/// These sprite names are serialized but hidden from the inspector. SetBackground picks
		/// among them.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private string _friendBackground1;
		[HideInInspector]
		[SerializeField]
		private string _friendBackground2;
		[HideInInspector]
		[SerializeField]
		private string _friendFrontBackground;
		[HideInInspector]
		[SerializeField]
		private string _meFrontBackground;
		[SerializeField]
		[HideInInspector]
		private string _meBackground;

		[SerializeField]
		private ButtonCallBack _buttonShowProfile;
		[SerializeField]
		private ButtonCallBack _buttonAddingHeart;

		private int _rankNumber;
		private string _userName;
		/// <summary>
		/// Set by Setting. The m_score getter reads from it, so calling that getter before Setting
		/// would dereference an unset field.
		/// </summary>
		private FBScoreObj _fbScore;
		private PlayerProfile _playerProfile;

		/// <summary>
		/// The number of characters kept before "..." is appended to the displayed name.
		/// </summary>
		[SerializeField]
		private int _nameMaxLength = 10;

		private System.Action<FBScoreObj> _onPressShowProfile;
		private System.Action<FBScoreObj> _onPressAddingHeart;
		private bool _isLogin;

		public int m_level
		{
			// The getter reads the profile live, but the setter only writes the label and keeps no
			// value of its own.
			get { return _playerProfile.m_currentLevel; }
			private set { _levelLabel.text = value.ToString(); }
		}

		public int m_rank
		{
			get { return _rankNumber; }
			private set 
			{
				_rankNumber = value;
				_rankLabel.text = value.ToString();
			}
		}

		public string m_userName
		{
			get { return _userName; }
			private set 
			{ 
				_userName = value;
				// Round-tripping through ASCII turns any non-ASCII character into '?', so the
				// length check counts ASCII characters. The full original name is still kept in
				// _userName.
				string aString = Encoding.ASCII.GetString( Encoding.ASCII.GetBytes(_userName) );
				if(aString.Length > _nameMaxLength)
				{
					// With the default of 10, the 12-character name "abcdefghijkl" is shown as
					// "abcdefghij...".
					aString = aString.Substring(0, _nameMaxLength) + "...";	
				}

				_nameLabel.text = aString;
			}
		}

		public int m_score
		{
			get { return _fbScore.m_score; }
			// "#,0" groups thousands using the current culture, so 1234567 shows as "1,234,567"
			// under en-US.
			private set { _scoreLabel.text = value.ToString("#,0"); }
		}

		public Texture2D m_profilePicture
		{
			get { return _profilePicture.mainTexture as Texture2D; }
			private set { _profilePicture.mainTexture = value; }
		}

		private void Awake()
		{
			_userName = string.Empty;
			_nameLabel.text = string.Empty;
			_scoreLabel.text = "0";
			_rankLabel.text = string.Empty;
			_rankNumber = 0;
			if(_buttonShowProfile != null)
				_buttonShowProfile.m_OnClick += OnClickShowProfile;
			
			if(_buttonAddingHeart != null)
				_buttonAddingHeart.m_OnClick += OnClickAddingHeart;
		}

		private void OnClickShowProfile()
		{
			// Logged-out rows ignore clicks even when handlers are set.
			if(_onPressShowProfile != null && _isLogin)
			{
				_onPressShowProfile(_fbScore);
			}
		}

		private void OnClickAddingHeart()
		{
			if(_onPressAddingHeart != null && _isLogin)
			{
				_onPressAddingHeart(_fbScore);
			}
		}

		/// <summary>
		/// Replaces both handlers without touching the row data. A later Setting call overwrites
		/// them again.
		/// </summary>
		public void SetButtonCallback(System.Action<FBScoreObj> onPressShowProfile
									, System.Action<FBScoreObj> onPressAddingHeart)
		{
			_onPressShowProfile = onPressShowProfile;
			_onPressAddingHeart = onPressAddingHeart;
		}

		public void Setting(FBScoreObj scoreObj, PlayerProfile playerProfile 
					, int backgroundIndex 
					, System.Action<FBScoreObj> onPressShowProfile
					, System.Action<FBScoreObj> onPressAddingHeart)
		{
			// The int index must match an ENewMainMenuRankBackground value. Any other value leaves
			// the sprites unchanged.
			Setting(scoreObj, playerProfile, (ENewMainMenuRankBackground)backgroundIndex, onPressShowProfile, onPressAddingHeart, true);
		}

		public void Setting(FBScoreObj scoreObj, PlayerProfile playerProfile 
					, int backgroundIndex 
					, System.Action<FBScoreObj> onPressShowProfile
					, System.Action<FBScoreObj> onPressAddingHeart
					, bool isLogin)
		{
			Setting(scoreObj, playerProfile, (ENewMainMenuRankBackground)backgroundIndex, onPressShowProfile, onPressAddingHeart, isLogin);
		}

		public void Setting(FBScoreObj scoreObj, PlayerProfile playerProfile, ENewMainMenuRankBackground background
						, System.Action<FBScoreObj> onPressShowProfile
						, System.Action<FBScoreObj> onPressAddingHeart )
		{
			Setting(scoreObj, playerProfile, background, onPressShowProfile, onPressAddingHeart, true);
		}

		public void Setting(FBScoreObj scoreObj, PlayerProfile playerProfile, ENewMainMenuRankBackground background
						, System.Action<FBScoreObj> onPressShowProfile
						, System.Action<FBScoreObj> onPressAddingHeart
						, bool isLogin)
		{
			// Sprites are set first. The property setters below then write the labels, and the
			// level comes from the profile while everything else comes from the score object.
			SetBackground(background);
			
			_fbScore = scoreObj;
			_playerProfile = playerProfile;
			m_level = _playerProfile.m_currentLevel;

			m_score = _fbScore.m_score;
			m_rank = _fbScore.m_rank;
			m_userName = _fbScore.m_userName;
			m_profilePicture = _fbScore.m_profilePicture;

			_isLogin = isLogin;
			_onPressShowProfile = onPressShowProfile;
			_onPressAddingHeart = onPressAddingHeart;
		}

		/// <summary>
		/// Friend rows share one front sprite and differ only in background, while the "me" row
		/// uses its own pair. Unmatched values keep the current sprites.
		/// </summary>
		private void SetBackground(ENewMainMenuRankBackground background)
		{
			if(background == ENewMainMenuRankBackground.FriendBackground1)
			{
				_backgroundSprite.spriteName = _friendBackground1;
				_frontSprite.spriteName = _friendFrontBackground;
			}
			else if(background == ENewMainMenuRankBackground.FriendBackground2)
			{
				_backgroundSprite.spriteName = _friendBackground2;
				_frontSprite.spriteName = _friendFrontBackground;
			}
			else if(background == ENewMainMenuRankBackground.Me)
			{
				_backgroundSprite.spriteName = _meBackground;
				_frontSprite.spriteName = _meFrontBackground;
			}
			else
			{

			}
		}
	}

}
