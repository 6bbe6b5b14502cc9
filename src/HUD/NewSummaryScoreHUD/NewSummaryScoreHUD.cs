/*
 * Runs the end-of-run score summary. It reads a ScoreSummary message left in the SceneManager and
 * counts score, nuts and XP up from zero. It then adds the level bonus and the upgrade or
 * double-XP bonuses and counts up again, and finally grants XP, shows the buttons and charges
 * boosters. Update drives this as a state machine over EState. The new-high-score animation, or
 * Update itself, calls OnFinishedScoreAnimation, and its flag plus a closed level-up popup lets
 * the buttons appear. Start must run before Update, because it fills the target values, labels and
 * managers that every later step reads.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.BikePlayer;
using Fenrivel.Facebook;
using JsonFx.Json;
using Fenrivel.HUD.Facebook;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Scene;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
	/// <summary>
	/// Immutable snapshot of one run's results, read by the HUD from a SceneManager message; only
	/// the constructor sets its fields.
	/// </summary>
	public struct ScoreSummary
	{
		public ScoreSummary(int oldHighScore, int baseScore, int finalScore, int nutCoin, float distance,
			EUpgradeType upgradeType, float upgradeValue)
		{
			_oldHighScore = oldHighScore;
			_baseScore = baseScore;
			_finalScore = finalScore;
			_nutCoin = nutCoin;
			_distance = distance;
			_upgradeType = upgradeType;
			_upgradeValue = upgradeValue;
		}

		public int m_baseScore { get { return _baseScore; } }
		public int m_finalScore { get { return _finalScore; } }
		public int m_nutCoin { get { return _nutCoin; } }
		public float m_distance { get { return _distance; } }
		public int m_oldHighScore { get { return _oldHighScore; } }
		/// <summary>
		/// True only when the final score is strictly above the old high score, so a tie such as
		/// 500 against 500 is not a new high score.
		/// </summary>
		public bool m_DoWeGetNewHighScore { get { return _oldHighScore < _finalScore; } }
		public float m_upgradeValue { get { return _upgradeValue; } }
		public EUpgradeType m_upgradeType { get { return _upgradeType; } }

		private int _baseScore;
		private int _finalScore;
		private int _nutCoin;
		private float _distance;
		private int _oldHighScore;
		private float _upgradeValue;
		private EUpgradeType _upgradeType;
	}

	public class NewSummaryScoreHUD : MonoBehaviour 
	{
		[SerializeField]
		private UILabel _scoreNumberLabel;
		[SerializeField]
		private UILabel _coinNutNumberLabel;
		[SerializeField]
		private UILabel _xpNumberLabel;

		[SerializeField]
		private UISprite[] _xpBonusSprites;
		[SerializeField]
		private UISprite[] _coinBonusSprites;

		[SerializeField]
		private UILabel _name;
		[SerializeField]
		private UITexture _profilePicture;

		[SerializeField]
		private UILabel _levelBonusNumber;

		[SerializeField]
		private Texture2D _defaultProfilePicture;

		[SerializeField]
		private ButtonCallBack _onNextButtonCallBack;
		[SerializeField]
		private ButtonCallBack _onBragButtonCallBack;
		[SerializeField]
		private ButtonCallBack _onEveryplayButtonCallBack;

		/// <summary>
		/// Maps elapsed seconds to a lerp factor for both count-up phases; its value has to reach
		/// 1, or the counts never hit their targets and the state never advances.
		/// </summary>
		[SerializeField]
		private AnimationCurve _scoreRunANimationCurve;

		[SerializeField]
		private UIPanel _levelBonusPanel;
		[SerializeField]
		private UIPanel _buttonsPanel;

		/// <summary>
		/// Boosters checked for payment in DoBroosterTransaction, each giving a type and a price
		/// tier.
		/// </summary>
		[SerializeField]
		private Fenrivel.Brooster.BroosterInfo[] _broosterInfoList;

		private FacebookHUDPopupManager _facebookHUDPopupManager;
		public PopupManager m_popupManager;

		[SerializeField]
		private NewSummaryScoreAnimation _animation;

		private Fenrivel.Facebook.FacebookManager _facebookManager;
		private Fenrivel.Facebook.FacebookLeaderboardManager _facebookLeaderboardManager;

		// Score also take care brooster XP, Coin, and upgrade bonus
		private ScoreSummary _scoreSummary;

		/// <summary>
		/// Count-up targets: they start as the base values, and CalculateScoreWithBonus later
		/// raises XP, coins and the score with level bonus.
		/// </summary>
		private int _finalXPValue;
		private int _finalBasicScoreValue;
		private int _finalScoreWithLevelBonus;
		private int _finalCoinsValue;
		private float _levelBonusRatio;

		/// <summary>
		/// Values currently shown, written to the labels at the end of every Update.
		/// </summary>
		private int _currentShowXP;
		private int _currentShowScore;
		private int _currentShowNut;
		/// <summary>
		/// Seconds fed to the animation curve; reset to zero when each count-up phase begins.
		/// </summary>
		private float _currentDuration;

		private PlayerProfile _playerProfile;

		/// <summary>
		/// When set, the base and upgrade getters and GetLevelBonusRatio return these inspector
		/// values instead of the run's summary.
		/// </summary>
		public bool m_debugMode;
		public int m_debugScore;
		public int m_debugLevelBonus;
		public int m_debugXP;
		public int m_debugCoin;
		// Temp solution
		public Fenrivel.BikePlayer.EUpgradeType m_debugUpgradeType;
		public float m_debugUpgradeValue;

		private float _delayTime;
		private BragManager _bragManager;
		private Fenrivel.Audios.UIAudioManager _uiAudioManager;
		/// <summary>
		/// ES_DELAY counts _delayTime down and then switches to this state.
		/// </summary>
		private EState _nextStateAfterDelay;
		private EState _state;
		/// <summary>
		/// Set by OnFinishedScoreAnimation; ES_SHOW_BUTTONS waits for it.
		/// </summary>
		private bool _scoreAnimationFinished;

		/// <summary>
		/// Phases in order: basic count-up, a one-second pause, bonus count-up, waiting for XP and
		/// the level-up popup, then idle.
		/// </summary>
		private enum EState
		{
			ES_BASIC_SCORE,
			ES_DELAY,
			ES_LEVEL_BONUS_SCORE,
			ES_SHOW_BUTTONS,
			ES_DONE,
		}
		
		void Awake()
		{
			// PopupManager guards Initialize with its own flag, so calling it here registers the
			// popups whichever Awake runs first.
			m_popupManager.Initialize();

			// Bonus markers start hidden, and CalculateScoreWithBonus turns on only those whose
			// bonus applies.
			for (int i = 0; i < this._xpBonusSprites.Length; i++) 
			{
				this._xpBonusSprites[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < this._coinBonusSprites.Length; i++) 
			{
				this._coinBonusSprites[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Fraction of the basic score added as level bonus; the debug value is a percentage, so 25
		/// gives 0.25.
		/// </summary>
		public float GetLevelBonusRatio()
		{
			if (m_debugMode)
			{
				return (float)m_debugLevelBonus / 100.0f;
			}

			return PlayerProgressionInfo.GetLevelBonusRatio(this._playerProfile.m_currentLevel);
		}

		public int GetBaseScore()
		{
			if (this.m_debugMode)
			{
				return this.m_debugScore;
			}

			return this._scoreSummary.m_baseScore;
		}

		public int GetBaseCoin()
		{
			if (this.m_debugMode)
			{
				return this.m_debugCoin;
			}

			return this._scoreSummary.m_nutCoin;
		}

		/// <summary>
		/// XP is the run's distance rounded down, e.g. 123.9 gives 123.
		/// </summary>
		public int GetBaseXP()
		{
			if (this.m_debugMode)
			{
				return Mathf.FloorToInt(m_debugXP);
			}

			return Mathf.FloorToInt(this._scoreSummary.m_distance);
		}

		public Fenrivel.BikePlayer.EUpgradeType GetUpgradeType()
		{
			if (this.m_debugMode)
			{
				return this.m_debugUpgradeType;
			}

			return this._scoreSummary.m_upgradeType;
		}

		public float GetUpgradeValue()
		{
			if (this.m_debugMode)
			{
				return this.m_debugUpgradeValue;
			}

			return this._scoreSummary.m_upgradeValue;
		}

		
		public int GetFinalXPValue()
		{
			return this._finalXPValue;
		}

		/// <summary>
		/// Returns the summary's own final score, not the level-bonus total computed on this
		/// screen.
		/// </summary>
		public int GetFinalScore()
		{
			return this._scoreSummary.m_finalScore;
		}

		public int GetFinalCoinValue()
		{
			return this._finalCoinsValue;
		}
		
		/// <summary>
		/// Falls back to the literal "Name" when the player isn't logged in to Facebook.
		/// </summary>
		public string GetUserAsciiName()
		{
			if (this._facebookManager.m_isLogin)
			{
				return this._facebookManager.m_userProfileNameAscii;
			}
			
			return "Name";
		}
		
		/// <summary>
		/// Weekly rank from the leaderboard when logged in, otherwise 1.
		/// </summary>
		public int GetRank()
		{
			if (this._facebookManager.m_isLogin)
			{
				return this._facebookLeaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK).Value.m_rank;
			}

			return 1;
		}

		/// <summary>
		/// The banner is shown in Start and hidden in OnDestroy, so it stays up for the whole
		/// screen.
		/// </summary>
		void ShowAdmobBanner()
		{
			GoogleMobileAds.Api.BannerView banner = Fenrivel.Factory.ApplicationFactory.GetAdMobBanner();
			banner.Show();
		}
		
		void HideAdmobBanner()
		{
			GoogleMobileAds.Api.BannerView banner = Fenrivel.Factory.ApplicationFactory.GetAdMobBanner();
			banner.Hide();
		}

		
		void Start()
		{
			this._playerProfile = Fenrivel.Factory.ApplicationFactory.GetLocalPlayerProfile();

			// The first Update begins with the basic count-up.
			this._state = EState.ES_BASIC_SCORE;
			this._onNextButtonCallBack.m_OnClick += this.OnNextButton;
			this._onBragButtonCallBack.m_OnClick += this.OnBragButton;
			this._onEveryplayButtonCallBack.m_OnClick += this.OnEveryplayButton;

			// if failed / not support
			if (!Everyplay.IsSupported() || !Everyplay.IsRecording())
			{
				// With no recording to replay, the Everyplay button is hidden and the other two
				// buttons move to x = 136 (brag) and x = -136 (next).
				this._onEveryplayButtonCallBack.gameObject.SetActive(false);

				Vector3 pos = new Vector3(136, 0, 0);
				this._onBragButtonCallBack.gameObject.transform.localPosition = pos;

				pos.x = -pos.x;
				this._onNextButtonCallBack.gameObject.transform.localPosition = pos;
			}

			SceneManager sceneManager = ApplicationFactory.GetSceneManager();

			// The run's results are read from the scene manager under the "ScoreSummary" key.
			object scoreSummary = sceneManager.GetMessage("ScoreSummary");

			GameObject uiAudioManager = GameObject.Find("UIAudioManager");
			if (uiAudioManager != null)
			{
				this._uiAudioManager = uiAudioManager.GetComponent(typeof(Fenrivel.Audios.UIAudioManager)) as Fenrivel.Audios.UIAudioManager;
			}

			// A missing message, or one of another type, is replaced by an all-zero summary with
			// EUK_INVALID, so no upgrade applies.
			if (scoreSummary == null || 
			    !( scoreSummary is ScoreSummary ))
			{
				this._scoreSummary = new ScoreSummary(0, 0, 0, 0, 0.0f, EUpgradeType.EUK_INVALID, 0.0f);
			}
			else
			{
				this._scoreSummary = (ScoreSummary)scoreSummary;
			}

			// Targets start as the base values; the bonuses are added only after the first
			// count-up finishes.
			this._finalBasicScoreValue = this.GetBaseScore();
			this._finalXPValue = this.GetBaseXP();
			this._finalCoinsValue = this.GetBaseCoin();
			this._levelBonusRatio = this.GetLevelBonusRatio();

			this._currentShowXP = 0;
			this._currentShowScore = 0;
			this._currentShowNut = 0;
			this._scoreNumberLabel.text = "0";
			this._coinNutNumberLabel.text = "0";
			this._xpNumberLabel.text = "0";

			this._facebookManager = Fenrivel.Factory.ApplicationFactory.GetFacebookManager();
			this._facebookLeaderboardManager = Fenrivel.Factory.ApplicationFactory.GetFacebookLeaderboardManager();

			if (this._facebookManager.m_isLogin)
			{
				this._name.text = this._facebookManager.m_userProfileNameAscii;
				this._profilePicture.mainTexture = this._facebookManager.m_userProfilePicture;
			}
			else
			{
				this._name.text = string.Empty;
				this._profilePicture.mainTexture = this._defaultProfilePicture;
			}

			this._currentDuration = 0.0f;

			// The ratio is shown as a percentage, e.g. 0.25 becomes "25%".
			this._levelBonusNumber.text = string.Format("{0}%", this._levelBonusRatio * 100.0f);

			// The high-score animation calls back here when it ends, and that callback grants the
			// XP.
			this._animation.me_onFinishAnimaiton += this.OnFinishedScoreAnimation;
			// The buttons stay hidden until ES_SHOW_BUTTONS.
			this._buttonsPanel.gameObject.SetActive(false);

			Fenrivel.Setting.OtherSetting otherSetting = Fenrivel.Factory.ApplicationFactory.GetOtherSetting();
			this._facebookHUDPopupManager = new FacebookHUDPopupManager(otherSetting, this.m_popupManager, this._facebookManager, Fenrivel.Factory.ApplicationFactory.GetAWSElasticBeanStalk());
			// BragManager takes the Facebook popup manager built on the line above, so these two
			// lines must stay in this order.
			this._bragManager = new BragManager(this, _facebookHUDPopupManager, this._facebookManager, this.m_popupManager);

			this.ShowAdmobBanner();
		}

		/// <summary>
		/// Charges nuts for each configured booster that is activated and not an ad reward, and
		/// logs each purchase. It then tells the profile the summary is finished. Update calls it
		/// once, on the frame it moves to ES_DONE.
		/// </summary>
		void DoBroosterTransaction()
		{
			foreach(Fenrivel.Brooster.BroosterInfo broosterInfo in _broosterInfoList)
			{
				if (this._playerProfile.IsBroosterActivated(broosterInfo.m_broosterType) &&
				    !this._playerProfile.IsBroosterAdReward(broosterInfo.m_broosterType) )
				{
					uint price = VirtualEconomicManager.GetNutsPrice(broosterInfo.m_priceTier);
					this._playerProfile.ConsumeCoins(price);
					
					GA.API.Business.NewEvent("Purchase:PowerUp:" + broosterInfo.m_broosterType, "Coin", (int)price);
				}
			}
			
			this._playerProfile.OnFinishScoreSummary();
		}

		private bool DoWeGetNewHighScore()
		{
			return this._scoreSummary.m_DoWeGetNewHighScore;
		}

		/// <summary>
		/// True when weekly scores are loaded and either there is no previous score or the rank
		/// number fell, e.g. from 5 to 3.
		/// </summary>
		private bool DoWeOutrankPeople()
		{
			if (this._facebookLeaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK))
			{
				FBScoreObj? prevScore = this._facebookLeaderboardManager.GetPreviousUserScore(ELeaderboardTimestamp.THIS_WEEK);
				FBScoreObj? currentScore = this._facebookLeaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK);

				if ( !prevScore.HasValue ||
				     ( currentScore.HasValue &&
				  	   prevScore.Value.m_rank > currentScore.Value.m_rank) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Also reached through Escape once the state is ES_DONE.
		/// </summary>
		void OnNextButton()
		{
			Application.LoadLevel(SceneCollection.NewMainMenuScene);
		}

		/// <summary>
		/// Tags the last recording with the bonus-included score and the current level before
		/// replaying it.
		/// </summary>
		void OnEveryplayButton()
		{
			GA.API.Design.NewEvent("SummaryEveryPlay");
			
			Everyplay.SetMetadata("score", _finalScoreWithLevelBonus);
			Everyplay.SetMetadata("level", this._playerProfile.m_currentLevel);
			
			Everyplay.PlayLastRecording();
		}

		void OnBragButton()
		{
			GA.API.Design.NewEvent("SummaryBrag:FB");
			this._bragManager.StartBrag();
		}
		
		/// <summary>
		/// Saves the profile, so the XP, coins and booster charges applied on this screen are kept
		/// when the scene unloads, then releases the popup manager and the banner.
		/// </summary>
		private void OnDestroy()
		{
			this._playerProfile.SaveProfile();
			this._facebookHUDPopupManager.OnDestroy();
			this.HideAdmobBanner();
		}
		
		/// <summary>
		/// Grants the run's final XP. On level-up it adds the reward coins and free XP for the
		/// levels crossed, shows the reward popup and logs one analytics event per level gained.
		/// The flag set first lets ES_SHOW_BUTTONS go ahead once that popup closes.
		/// </summary>
		private void OnFinishedScoreAnimation()
		{
			this._scoreAnimationFinished = true;
			bool levelUp = false;
			// Level before AddXP, needed for the reward range and the per-level events.
			int oldLevel = this._playerProfile.m_currentLevel;

			// HACK, send event when level = 1
			if (this._playerProfile.m_currentXP == 0 && this._playerProfile.m_currentLevel == 1)
			{
				GA.API.Design.NewEvent(AnalyticTranslator.TranslateLevel(this._playerProfile.m_currentLevel));
			}

			this._playerProfile.AddXP(this._finalXPValue, out levelUp);
			
			if (levelUp)
			{
				if (!this.DoWeGetNewHighScore() && this._uiAudioManager != null)
				{
					this._uiAudioManager.PlayHighScoreMusic();
				}

				// Got level up!
				int freeXP = 0;
				int reward = 0;
				float rewardUpgradeRatio = 0.0f;
				PlayerProgressionInfo.GetLevelUpReward(oldLevel, this._playerProfile.m_currentLevel, 
				                                       out freeXP, out reward, out rewardUpgradeRatio);
				
				// Negative rewards are clamped to zero before the uint cast, which would otherwise
				// wrap them to huge values.
				this._playerProfile.AddCoins((uint)Mathf.Max(reward, 0), (uint)Mathf.Max(freeXP, 0));
				
				// The ratio is passed as a percentage, e.g. 0.1 becomes 10.
				m_popupManager.ShowPopup(typeof(LevelUpRewardPopUp), freeXP, reward, 
				                         rewardUpgradeRatio * 100.0f);
				this._playerProfile.m_newLeveledUp = true;

				// Queue all of the GA event in case of the player level up by more than 1 level
				for (int i = oldLevel + 1; i <= this._playerProfile.m_currentLevel; i++)
				{
					// Going from level 3 to 5 logs events for levels 4 and 5.
					GA.API.Design.NewEvent(AnalyticTranslator.TranslateLevel(i));
				}
			}
		}

		/// <summary>
		/// Adds the level bonus to the score and applies the double-XP booster and any XP or coin
		/// upgrade, rounding each term down. Example: a basic score of 1000 with ratio 0.25 gives
		/// 1000 + 250 = 1250, and an XP upgrade of 10 on 123 base XP adds floor(12.3) = 12.
		/// </summary>
		void CalculateScoreWithBonus()
		{
			this._finalScoreWithLevelBonus = this._finalBasicScoreValue + 
				Mathf.FloorToInt(this._finalBasicScoreValue * this._levelBonusRatio);

			EUpgradeType upgradeType = this.GetUpgradeType();
			float upgradeVal = this.GetUpgradeValue();

			if (this._playerProfile.IsBroosterAvailable(Fenrivel.Brooster.BroosterInfo.EBroosterType.EBT_DOUBLE_XP))
			{
				this._playerProfile.OnActivatedBrooster(Fenrivel.Brooster.BroosterInfo.EBroosterType.EBT_DOUBLE_XP);

				// Index 0 is the double-XP marker and index 1 the XP-upgrade marker, so
				// _xpBonusSprites needs two entries when both can apply.
				this._xpBonusSprites[0].gameObject.SetActive(true);
				this._finalXPValue += this.GetBaseXP() * 2;
			}

			// The upgrade value is a percentage; any other upgrade type, including EUK_INVALID,
			// adds nothing.
			switch(upgradeType)
			{
				case EUpgradeType.EUK_XP:
					this._xpBonusSprites[1].gameObject.SetActive(true);
					this._finalXPValue += Mathf.FloorToInt(this.GetBaseXP() * (upgradeVal / 100.0f));
				break;
				case EUpgradeType.EUK_COIN:
					this._coinBonusSprites[0].gameObject.SetActive(true);
					this._finalCoinsValue += Mathf.FloorToInt(this.GetBaseCoin() * (upgradeVal / 100.0f));
				break;
			}
		}

		/// <summary>
		/// Advances the state machine by one frame, then writes the shown values with group
		/// separators, e.g. 12345 as "12,345" in an English culture.
		/// </summary>
		void Update()
		{
			// Score from the previous frame, used by the bonus phase so it finishes only while the
			// count isn't falling.
			int oldShowScore = this._currentShowScore;

			switch(this._state)
			{
			case EState.ES_BASIC_SCORE:
			{
				// The count sound starts only on the first frame, and only when there is a score
				// to count.
				if ( this._currentDuration == 0.0f && this._finalBasicScoreValue > 0 && this._uiAudioManager != null )
				{
					this._uiAudioManager.PlayScoreCountSound();
				}

				this._currentDuration += Time.deltaTime;
				float val = this._scoreRunANimationCurve.Evaluate(this._currentDuration);
				this._currentShowNut = (int)Mathf.Lerp(0, this._finalCoinsValue, val);
				this._currentShowScore = (int)Mathf.Lerp(0, this._finalBasicScoreValue, val);
				this._currentShowXP = (int)Mathf.Lerp(0, this._finalXPValue, val);
				
				// All three counts must reach their targets; targets of zero are met on the first
				// frame.
				if ( this._currentShowNut >= this._finalCoinsValue &&
				     this._currentShowScore >= this._finalBasicScoreValue &&
				     this._currentShowXP >= this._finalXPValue )
				{
					// The bonuses are applied now, so the bonus phase animates from the base
					// values to the raised ones.
					this.CalculateScoreWithBonus();

					this._currentDuration = 0.0f;
					this._state = EState.ES_DELAY;
					this._nextStateAfterDelay = EState.ES_LEVEL_BONUS_SCORE;
					// One-second pause before the bonus count-up, with the bonus panel showing.
					this._delayTime = 1.0f;
					this._levelBonusPanel.gameObject.SetActive(true);
				}
			} break;
			case EState.ES_DELAY:
			{
				this._delayTime -= Time.deltaTime;
				if (this._delayTime <= 0.0f)
				{
					this._state = this._nextStateAfterDelay;
					
					// The short count sound plays only when the level bonus will change the score.
					if (this._state == EState.ES_LEVEL_BONUS_SCORE && 
					    this._levelBonusRatio > 0.0f && 
					    this._finalBasicScoreValue > 0 &&
					    this._uiAudioManager != null)
					{
						this._uiAudioManager.PlayShortScoreCountSound();
					}
				}
			} break;
			case EState.ES_LEVEL_BONUS_SCORE:
			{
				// Runs at double speed, so this phase covers the curve in half the time.
				this._currentDuration += Time.deltaTime * 2.0f;
				float val = this._scoreRunANimationCurve.Evaluate(this._currentDuration);
				this._currentShowXP = (int)Mathf.Lerp(
					this.GetBaseXP(),
					this._finalXPValue, val);
				this._currentShowNut = (int)Mathf.Lerp(
					this.GetBaseCoin(),
					this._finalCoinsValue, val);
				this._currentShowScore = (int)Mathf.Lerp(
					this._finalBasicScoreValue,
					this._finalScoreWithLevelBonus, val);

				if ( oldShowScore <= this._currentShowScore &&
				     this._currentShowScore >= this._finalScoreWithLevelBonus &&
				     this._currentShowXP >= this._finalXPValue &&
				     this._currentShowNut >= this._finalCoinsValue )
				{
					// With a new high score the animation plays and its finish event grants XP;
					// otherwise XP is granted at once. Either way the state moves on to wait for
					// the buttons.
					if (this.DoWeGetNewHighScore())
					{
						// HACK, for new high score
						this._animation.PlayAnimation(0.0f);
						this._state = EState.ES_SHOW_BUTTONS;

						if (this._uiAudioManager != null)
						{
							this._uiAudioManager.PlayUISound(Fenrivel.Audios.UIAudioManager.ESoundType.EST_NEW_HIGH_SCORE);
						}
					}
					else
					{
						this.OnFinishedScoreAnimation();
						this._state = EState.ES_SHOW_BUTTONS;
					}
				}
			} break;
			case EState.ES_SHOW_BUTTONS:
			{
				// Buttons and power-up charges wait until the XP is added and the level-up reward popup is closed.
				if (this._scoreAnimationFinished && !this.m_popupManager.IsShow(typeof(LevelUpRewardPopUp)))
				{
					if (Everyplay.IsRecordingSupported() && Everyplay.IsRecording())
					{
						Everyplay.StopRecording();
					}

					this._buttonsPanel.gameObject.SetActive(true);
					this._buttonsPanel.gameObject.SetActive(true);
					
					// Runs once, because the state becomes ES_DONE right after.
					DoBroosterTransaction();
					
					this._state = EState.ES_DONE;
				}
			} break;
			case EState.ES_DONE:
			{
				// do nothing
			} break;
			}

			this._scoreNumberLabel.text = this._currentShowScore.ToString("#,0");
			this._coinNutNumberLabel.text = this._currentShowNut.ToString("#,0");
			this._xpNumberLabel.text = this._currentShowXP.ToString("#,0");

			// Escape, which Unity also reports for the Android back key, leaves the screen only
			// after everything is done.
			if (Input.GetKeyDown(KeyCode.Escape) && this._state == EState.ES_DONE)
			{
				OnNextButton();
			}
		}
	}
}
