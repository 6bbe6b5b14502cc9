/*
 * Shows a while-playing HUD panel that races the player against the next leaderboard score. Update
 * drives a per-frame state machine: INITIALIZE waits for login and scores, RACING shows the points
 * still needed, SURPASS and GET_NEXT_SCORE pick the next opponent, and REACHING_TOP fades the
 * panel out. _scoreHelper supplies every score, and _cachNextScore carries the opponent between
 * states.
 */
using Fenrivel.Facebook;

using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD {
	public class WhilePlayRacingSingleRank : MonoBehaviour {

		/// <summary>
		/// While racing, m_score holds the points still needed to pass the opponent, not their raw
		/// score. On the frame OnInitialize sets it, it briefly holds the raw score until OnRacing
		/// replaces it.
		/// </summary>
		public WhilePlayRacingRankRow m_nextRank;

		public Texture2D m_defaultProfilePicture;

		public UIPanel m_whilePlayPanel;

		//	CONSTANT MEMBER
		#region CONSTANT_MEMBER


		/// <summary>
		/// The e state.
		/// </summary>
		enum EState {
			NONE,
			INITIALIZE,
			RACING,
			SURPASS,
			GET_NEXT_SCORE,
			REACHING_TOP
		}

		#endregion

		//	MEMBER
		#region MEMBER

		bool											_isInitialize;

		IGameInformation								_gameInfo;
		FacebookLeaderboardManager						_leaderboardManager;
		FacebookManager									_facebookManager;
		/// <summary>
		/// Starts as NONE, the enum's first value, which Update ignores, so nothing runs until
		/// Initialize or Reset sets INITIALIZE.
		/// </summary>
		EState											_state;
		WhilePlayRacingRankScoreHelper					_scoreHelper;
		/// <summary>
		/// The score being chased; only OnInitialize and OnGetNextScore replace it, and OnRacing
		/// reads it every frame.
		/// </summary>
		FBScoreObj										_cachNextScore;

		#endregion

		/// <summary>
		/// Stores the managers and builds the score helper from them, then hides the panel and arms
		/// the INITIALIZE state; the body runs only while _isInitialize is false.
		/// </summary>
		public void Initialize( IGameInformation gameInfo, FacebookManager facebookManager, FacebookLeaderboardManager leaderboardManager) {
			if ( !_isInitialize) {
				_gameInfo				= gameInfo;
				_leaderboardManager		= leaderboardManager;
				_facebookManager		= facebookManager;
				_isInitialize			= false;
				_state					= EState.INITIALIZE;
				_scoreHelper			= new WhilePlayRacingRankScoreHelper( _gameInfo, _leaderboardManager, facebookManager);
				m_whilePlayPanel.alpha	= 0f;
			}
		}

		/// <summary>
		/// Keeps the helper and the cached score, hides the panel and lets the next Update run
		/// OnInitialize again.
		/// </summary>
		public void Reset() {
			_state					= EState.INITIALIZE;
			m_whilePlayPanel.alpha	= 0f;
		}

		bool CanInitialize() {
			return _scoreHelper.IsScoreReadyToProcess() && _facebookManager.m_isLogin;
		}

		void OnInitialize() {
			// Runs each frame in INITIALIZE; the panel stays hidden until the helper has scores
			// and the user is logged in.
			if( CanInitialize()) {
				// With no scores there is no one to chase, so the state moves straight to
				// REACHING_TOP.
				if ( _scoreHelper.DoesServerReturnEmptyScores()) {
					TweenAlpha.Begin( m_whilePlayPanel.gameObject, 0.5f, 1f);
					_state					= EState.REACHING_TOP;
				}
				else {
					FBScoreObj? score	= _scoreHelper.GetNextFBScoreObj();
					if( score.HasValue) {
						_cachNextScore				= score.Value;
						m_nextRank.m_score			= score.Value.m_score;
						m_nextRank.m_profilePicture	= score.Value.m_profilePicture;
						TweenAlpha.Begin( m_whilePlayPanel.gameObject, 0.5f, 1f);
						_state						= EState.RACING;
					}
					else {
						// No next score yet: the state stays INITIALIZE, so the lookup is retried
						// next frame.
						m_whilePlayPanel.alpha		= 0f;
					}
				}
			}
			else {
				m_whilePlayPanel.alpha	= 0f;
			}
		}

		void OnRacing() {
			// For example, a next score of 500 and a user score of 320 show 180; once the user is
			// past 500 the clamp shows 0.
			m_nextRank.m_score	= Mathf.Max( 0, _cachNextScore.m_score - _scoreHelper.GetCurrentUserScore());
			// The comparison is strict, so a tie keeps the race going.
			if( _scoreHelper.GetCurrentUserScore() > _cachNextScore.m_score) {
				_state	= EState.SURPASS;
			}
		}

		void OnSurpass() {
			OnFinishSurpass();
		}

		void OnFinishSurpass() {
			if( _scoreHelper.IsUserScoreReachNumberOneRank()) {
				_state	= EState.REACHING_TOP;
			}
			else {
				_state	= EState.GET_NEXT_SCORE;
			}
		}

		void OnGetNextScore() {
			// With no value the state stays GET_NEXT_SCORE and the lookup is retried next frame.
			FBScoreObj ? score	= _scoreHelper.GetNextFBScoreObj();
			if( score.HasValue) {
				_cachNextScore	= score.Value;
				// If the next score is rank 1 and the user already matches or beats it, no one is
				// left to chase.
				if( _cachNextScore.m_rank != 1 || _cachNextScore.m_score > _scoreHelper.GetCurrentUserScore()) {
					m_nextRank.m_score			= score.Value.m_score - _scoreHelper.GetCurrentUserScore();
					m_nextRank.m_profilePicture	= score.Value.m_profilePicture;
					OnFinishGetNextScore();
				}
				else {
					_state	= EState.REACHING_TOP;
				}
			}
		}

		void OnFinishGetNextScore() {
			_state	= EState.RACING;
		}

		void OnReachingTop() {
		}

		void Update() {
			switch( _state) {
			case EState.INITIALIZE:
				this.OnInitialize();
				break;
			case EState.RACING:
				this.OnRacing();
				break;
			case EState.SURPASS:
				this.OnSurpass();
				break;
			case EState.GET_NEXT_SCORE:
				this.OnGetNextScore();
				break;
			case EState.REACHING_TOP:
				if( m_whilePlayPanel.alpha > 0f) {
					// Eases toward 0 each frame; at 60 fps the factor is about 0.067, so alpha 1
					// drops to about 0.93 on the first frame.
					float alpha	= Mathf.Lerp( m_whilePlayPanel.alpha, 0f, Time.deltaTime * 4);
					m_whilePlayPanel.alpha	= alpha;
				}
				this.OnReachingTop();
				break;
			}
		}
	}
}
