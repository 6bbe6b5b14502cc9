/*
 * Runs one play session of the bike game as a state machine driven from Unity's Update. It also
 * exposes the session's counters and player readings to the HUD, level and difficulty objects
 * through IGameInformation. Start registers event-bus callbacks, binds the HUD, creates and loads
 * the environment and difficulty managers, restores tutorial and item-placement state from a JSON
 * file, then starts at once or waits for the loading screen's fade. Events from the player, HUD
 * and level move _state between countdown, run, pause, delayed retry or revive, and end. On end
 * the score is reported, the profile updated, the JSON file rewritten and the summary scene loaded
 * after a delay, while every frame eases Time.timeScale toward a target chosen from trick and
 * boost state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using JsonFx.Json;
using Fenrivel;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Camera;
using Fenrivel.Enviroment;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Level;
using Fenrivel.Scene;
using Fenrivel.Utility;
using Fenrivel.Background;
using Fenrivel.HUD;
using Fenrivel.HUD.Loading;
using Fenrivel.HUD.NewSummaryScoreHUD;
using Fenrivel.Items;
using Fenrivel.GameService;
using Fenrivel.Brooster;
using Fenrivel.Facebook;
using Fenrivel.Factory;
using Fenrivel.Trick;
using Facebook;

namespace Fenrivel
{
	public class GameManager : EventMonoBehavior,IGameInformation
	{
		/// <summary>
		/// Session states read by Update. DELAY_FOR_NEXT_STATE counts _generalUsedDelayTime down
		/// and then switches to _nextStateAfterDelay. COUNT_DOWN_REVIVE and CHECK_POINT_RETRY are
		/// entered only through that switch and are turned into another state in the same frame.
		/// </summary>
		public enum EState
		{
			LOADING,
			COUNT_DOWN,
			PAUSE,
			RUN,
			COUNT_DOWN_REVIVE,
			FINISH_COUNT_DOWN_REVIVE,
			CHECK_POINT_RETRY,
			DELAY_FOR_NEXT_STATE,
			END,
		};
		/// <summary>
		/// Selects the rule GetCurrentTargetTimeScale applies: normal play, frozen while waiting
		/// for trick input, or slowed while the trick animation plays.
		/// </summary>
		private enum ETimeScaleStates
		{
			ETSS_NORMAL,
			ETSS_WAIT_FOR_TRICK_INPUT,
			ETSS_PLAYING_TRICK,
			ETSS_FAST_FORWARD
		};
		/// <summary>
		/// Recorded when a countdown starts, so Update knows what to do once the HUD reports it
		/// finished. Start-game also handles boosters, resume restores the cached pause state, and
		/// tutorial and revive just run.
		/// </summary>
		public enum ECountDownType
		{
			ECDT_START_GAME,
			ECDT_RESUME,
			ECDT_START_TUTORIAL,
			ECDT_START_REVIVE_GAME
		};
		/// <summary>
		/// Pauses can overlap. Each active reason is kept in _pauseReasonSet, and play resumes only
		/// when the set is empty again.
		/// </summary>
		public enum EPauseReason
		{
			EPR_IN_GAME_MENU,
			EPR_TUTORIAL,
		};
		
		/// <summary>
		/// Boost time scales; when both effects are active, fast start wins over fast forward.
		/// </summary>
		private const float FAST_FORWARD_EFFECT_TIME_SCALE = 1.5f;
		private const float FAST_START_EFFECT_TIME_SCALE = 2.0f;
		/// <summary>
		/// Duration handed to each of the three effects the fast-start booster applies.
		/// </summary>
		private const float FAST_START_DURATION = 60.0f;
		/// <summary>
		/// Countdown length passed to the HUD for start, resume, tutorial and revive countdowns.
		/// </summary>
		private const float COUNT_DOWN_TIME = 3.0f;
		/// <summary>
		/// Length of the revive window, counted down in DELAY_FOR_NEXT_STATE, while the
		/// second-chance button is offered before the game ends.
		/// </summary>
		private const float COUNT_DOWN_REVIVE_TIME = 3.0f;
		
		private ECountDownType _countDownType;
		/// <summary>
		/// Set to 1 by Reset and doubled on each revive, giving 1, 2, 4, 8 for successive
		/// continues.
		/// </summary>
		private int _wrenchNumberToContinue;
		/// <summary>
		/// Accumulated only in RUN, with any level speed-up divided out (see the RUN case in
		/// Update).
		/// </summary>
		private float _playedTime;
		public bool m_changeLevelByScoreValue;
		private ETimeScaleStates _timeScaleState;
		public string m_difficultyFileName;
		public string m_environmentFileName;
		public string m_itemDataFileName;
		public Trick.ETrick[] m_tricksForTutorial;
		public LevelConstructor m_levelConstructor;
		public Player m_player;
		/// <summary>
		/// -1 means no override; any other value is copied to the difficulty manager's debug level
		/// in Start.
		/// </summary>
		public int m_debugDifficutly = -1;
		public float m_delayGoToSummaryScene = 2.0f;
		public ElephentBehaviour m_elephentPrefab;
		public uint m_life;
		public DynamicCamera m_dynamicCamera;
		public DonutFollowscript m_donutFollowscript;
		public LoadingSceneHUD m_loadingSceneHUD;
		public bool m_tutorialDisabled;
		public int m_startGameLevel;
		[SerializeField]
		private PerformanceTextPanel _performanceTextPanel;
		private EState _state;
		/// <summary>
		/// Target state of DELAY_FOR_NEXT_STATE; always set together with _generalUsedDelayTime.
		/// </summary>
		private EState _nextStateAfterDelay;
		private HUDManager _hudManager;
		private GameDifficultyManager _gameDifficultyManager;
		private Enviroment.EnvironmentManager _environmentManager;
		/// <summary>
		/// State to return to when a pause ends. A pause taken during a resume countdown leaves it
		/// unchanged, so it still holds the state from before the first pause.
		/// </summary>
		private EState _cachStateWhenPause;
		private float _cachTimeScaleWhenPause;
		private PhoneRotation _phoneRotation;
		private ElephentSpawner _elephenSpawner;
		private TutorialManager _tutorialManager;
		/// <summary>
		/// True from BEGIN_TRICK_EVENT until END_TRICK_EVENT. A menu pause that ends during a trick
		/// resumes at once instead of counting down.
		/// </summary>
		private bool _isPlayingTrick;
		private SkillManager _skillManager;
		private FacebookLeaderboardManager _leaderboardManager;
		private FacebookManager _facebookManager;
		private PlayerProfile _playerProfile;
		/// <summary>
		/// Per-item score values set by InitializeValueFromPlayerProgression and combined in
		/// m_score.
		/// </summary>
		private int _coinItemScoreValue;
		private int _scoreItemScoreValue;
		/// <summary>
		/// Seconds left in DELAY_FOR_NEXT_STATE, reduced by scaled delta time each frame.
		/// </summary>
		private float _generalUsedDelayTime;
		private HashSet<EPauseReason> _pauseReasonSet = new HashSet<EPauseReason>();
		
		public Vector3 m_currentPlayerPosition
		{
			get{ return m_player.transform.position;}
		}
		public float m_totalDistance
		{
			get
			{
				if(m_player)
				{
					return  m_player.m_totalDistanceExcludeTutorialDistance;
				}
				return 0.0f;
			}
		}
		public int m_coinCount{get; set;}
		public int m_scoreItemScore{get;set;}
		public int m_wrenchCount{get;set;}
		public string m_eventRequestMessage{get; private set;}
		public float m_speed
		{
			get{ if(m_player){ return m_player.m_Speed;} return 0.0f;}
		}
		public int m_speedUpAccelator
		{
			get{ if(m_player){ return (int)Mathf.Floor(m_player.m_speedUpAccelator);} return 0;}
		}
		public float m_energyValue
		{
			get { return m_player.m_playerEnergy.m_currentRealEnergy;}
		}
		public float m_energyPercentage
		{
			get{if(m_player){return m_player.m_playerEnergy.m_currentShownEnergyPercentage;} return 0.0f;}
		}
		/// <summary>
		/// Filled through the player's out parameter; null when no player is assigned.
		/// </summary>
		public List<Trick.ETrick> m_availableTricks
		{
			get
			{
				if(m_player)
				{
					List<Trick.ETrick> availableTricksList;
					m_player.GetNextAvailableTrick(out availableTricksList);
					return availableTricksList;
				}
				return null;
			}
		}
		public float m_extraEnergy
		{
			get { return PlayerProgressionInfo.GetExtraHealthFromUpgrade(_playerProfile.m_currentEnergyLevel);}
		}
		public float m_trickDurationMax
		{
			get { return m_player.m_trickDurationMax;}
		}
		/// <summary>
		/// Wrenches banked in the profile plus those picked up this run, the pool ConsumeWrenches
		/// draws from.
		/// </summary>
		public uint m_totalWrenchCounts
		{
			get { return _playerProfile.m_wrenchCoin + (uint)m_wrenchCount;}
		}
		public int m_wrenchNumberToContinue
		{
			get {return _wrenchNumberToContinue;}
		}
		public float m_playedTime
		{
			get { return _playedTime;}
		}
		/// <summary>
		/// Value UpdateTimeScale eases toward. It is recomputed there every frame, so writes from
		/// the trick and environment handlers only hold until the next Update.
		/// </summary>
		private float _targetTimeScale{get;set;}
		public uint m_playerLifeCount{get;private set;}
		public IGameDifficultyInfo m_difficultyInfo{get{return _gameDifficultyManager;}}					
		public Enviroment.EnvironmentManager m_environmentManager{get{ return _environmentManager;}}
		public EState m_gameManagerState{get{return _state;}}
		
		public int m_gameLevelIndex
		{
			get{ return _environmentManager.m_currentLevelIndex;}
		}
		public bool m_changeLevelByScore
		{
			get { return m_changeLevelByScoreValue;}
		}
		public Vector3 m_currentTangentDirection
		{
			get{ return m_player.m_CurrentRoadTangent;}
		}
		/// <summary>
		/// Example: 10 score items worth 5 and 20 coins worth 2 give 10*5 + 20*2 = 90. Both terms
		/// are ints, so the floor leaves the sum unchanged.
		/// </summary>
		public int m_score
		{
			get { return Mathf.FloorToInt(m_scoreItemScore*_scoreItemScoreValue + m_coinCount*_coinItemScoreValue);}
		}
		/// <summary>
		/// Counts the countdown state as pausing as well as PAUSE itself.
		/// </summary>
		public bool m_isPausing
		{
			get {return _state == EState.PAUSE || _state == EState.COUNT_DOWN;}
		}
		public bool m_isPausedByInGameMenu
		{
			get { return _pauseReasonSet.Contains(EPauseReason.EPR_IN_GAME_MENU);}
		}
		public bool m_isCountingDown
		{
			get { return _state == EState.COUNT_DOWN;}
		}
		public bool m_haveInvincibleEffect
		{
			get { return m_player.m_IsInvincible;}
		}
		public bool m_haveFastStartEffect
		{
			get { return m_player.m_IsFastStart;}
		}
		public ISkillManager m_skillManager
		{
			get {return _skillManager;}
		}
		public TutorialManager m_tutorialManager
		{
			get
			{
				return _tutorialManager;
			}
		}
		
		/// <summary>
		/// Spends this run's wrenches first and takes any shortfall from the profile. Example: with
		/// 3 picked up and 5 requested, m_wrenchCount becomes -2, so 2 are consumed from the
		/// profile and the run count is set to 0. Nothing is spent when the combined total is below
		/// num.
		/// </summary>
		public void ConsumeWrenches(int num)
		{
			if(m_totalWrenchCounts >= num)
			{
				m_wrenchCount = m_wrenchCount - num;
				if(m_wrenchCount < 0)
				{
					_playerProfile.ConsumeWrenches((uint)(-m_wrenchCount));
					m_wrenchCount = 0;
				}
			}
		}
		
		/// <summary>
		/// Returns counters, time scale and state to a fresh LOADING session, then resets each
		/// subsystem that exists. When called from Awake, the difficulty, environment and HUD
		/// managers are not yet created, so their resets are skipped.
		/// </summary>
		private void Reset()
		{
			_timeScaleState = ETimeScaleStates.ETSS_NORMAL;
			_wrenchNumberToContinue = 1;
			m_coinCount = 0;
			m_scoreItemScore = 0;
			m_wrenchCount = 0;
			_targetTimeScale = 1;			
			// Applied at once rather than eased, so a restarted session does not inherit a slowed
			// or frozen clock.
			Time.timeScale = _targetTimeScale;
			_playedTime = 0.0f;
			_state = EState.LOADING;
			if(_gameDifficultyManager != null)
				_gameDifficultyManager.Reset();
			if(_environmentManager != null)
				_environmentManager.Reset();
			if(m_levelConstructor != null)
				m_levelConstructor.Reset();
			if(_hudManager != null)
				_hudManager.Reset();
			m_player.Reset();
		}
		
		private void OnScoreCollected()
		{
			m_scoreItemScore ++;
		}
		
		/// <summary>
		/// Maps the count to a rating: 1 is good, 2 is great, and 3 or more is impossible. Zero or
		/// a negative count shows nothing.
		/// </summary>
		private void ShowTrickPerformanceText(int trickCount)
		{
			if(trickCount >= 3)
			{
				_performanceTextPanel.ShowPerformanceText(PerformanceTextPanel.EPerformanceTextType.EPTT_IMPOSSIBLE);
			}
			else if(trickCount >= 2)
			{
				_performanceTextPanel.ShowPerformanceText(PerformanceTextPanel.EPerformanceTextType.EPTT_GREAT);
			}
			else if(trickCount >= 1)
			{
				_performanceTextPanel.ShowPerformanceText(PerformanceTextPanel.EPerformanceTextType.EPTT_GOOD);
			}
		}
		
		/// <summary>
		/// Rewards leftover trick time according to the bonus kind of the trick's gesture pattern.
		/// Example: 0.8 left with a score bonus of 10 adds RoundToInt(8) = 8 score items. An id
		/// with no pattern gives nothing, and an unmatched bonus key gives nothing either.
		/// </summary>
		private void DoTrickBonus(int trickID, float timeLeft)
		{
			TrickDataManager tdm = ApplicationFactory.GetTrickDataManager();
			GesturePattern gp = tdm.GetGesturePattern((Trick.ETrick)trickID);
			
			if(gp != null)
			{
				// Clamped so a negative time left cannot subtract score, coins, distance or
				// energy.
				timeLeft = Mathf.Max(timeLeft, 0.0f);
				
				ObjectUpgradeElement skillBonus = gp.m_skillBonus;
				if(skillBonus.m_key == EUpgradeType.EUK_SCORE)
				{
					int finalScoreBonus = Mathf.RoundToInt(timeLeft * skillBonus.m_value);
					m_scoreItemScore = m_scoreItemScore + finalScoreBonus;
				}
				else if(skillBonus.m_key == EUpgradeType.EUK_XP)
				{
					m_player.AddBonusDistance(skillBonus.m_value*timeLeft);				
				}
				else if(skillBonus.m_key == EUpgradeType.EUK_ENERGY)
				{
					// The energy bonus is also multiplied by the consume rate, so it scales with
					// how fast energy drains.
					float finalBonus = m_player.m_playerEnergy.m_energyConsumeRate * skillBonus.m_value * timeLeft;
					m_player.AddEnergy(finalBonus);
				}
				else if(skillBonus.m_key == EUpgradeType.EUK_COIN)
				{
					m_coinCount = m_coinCount + Mathf.RoundToInt(timeLeft * skillBonus.m_value);
				}
			}
		}
		
		private void OnCoinCollected(int count)
		{			
			// The player's multiplier scales each pickup; a count of 3 with multiplier 2 adds 6
			// coins.
			int finalGetCount = count * m_player.m_coinCollectedMultiply;
			m_coinCount = m_coinCount + finalGetCount;
		}
		
		private void OnWrenchCollected()
		{
			m_wrenchCount ++;
		}
		
		/// <summary>
		/// The request handlers set the prompt text readable through m_eventRequestMessage, and
		/// END_REQUEST_INPUT clears it to null.
		/// </summary>
		private void OnRequestTurnLeft()
		{
			m_eventRequestMessage = "Turn Left Now!!";			
		}
		
		private void OnRequestTurnRight()
		{
			m_eventRequestMessage = "Turn Right Now!!";	
		}
		
		private void OnRequestTrickStart()
		{
			m_eventRequestMessage = "Jump Now!!";
		}
		
		private void OnEndRequest()
		{
			m_eventRequestMessage = null;
		}
		
		/// <summary>
		/// Builds the objects that need only inspector references and application services. Reset
		/// runs first, so Time.timeScale is 1 from the first frame. The HUD, environment and
		/// difficulty wiring waits for Start.
		/// </summary>
		void Awake()
		{
			Reset();
			_phoneRotation = new PhoneRotation(8.0f);
			m_dynamicCamera.SetIPhoneRotation(_phoneRotation);
			_elephenSpawner = new ElephentSpawner(m_levelConstructor, m_player, m_elephentPrefab);
			m_levelConstructor.SetGameInformation(this);
			_skillManager = GetComponent(typeof(SkillManager)) as SkillManager;
			_facebookManager = ApplicationFactory.GetFacebookManager();
			_leaderboardManager = ApplicationFactory.GetFacebookLeaderboardManager();
			_leaderboardManager.RefreshIfLastRefreshTimeAgo(300);
			
			_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
		}
		
		/// <summary>
		/// Order matters here. Callbacks are registered first, then the HUD is bound, then the
		/// environment and difficulty managers are created and loaded before the level constructor
		/// and player receive them. Deserialize must precede any use of _tutorialManager, because
		/// it assigns that field through its out parameter.
		/// </summary>
		void Start()
		{
			InitializeEventClient();
		 	RegisterCallBackForEvent(OnWrenchCollected, Events.EMTBEventType.WRENCH_COLLECTED);
			RegisterCallBackForEvent(OnRequestTurnLeft, Events.EMTBEventType.REQUEST_INPUT_TURN_LEFT);
			RegisterCallBackForEvent(OnRequestTurnRight, Events.EMTBEventType.REQUEST_INPUT_TURN_RIGHT);
			RegisterCallBackForEvent(OnRequestTrickStart, Events.EMTBEventType.REQUEST_INPUT_TRICK_START);
			RegisterCallBackForEvent(OnEndRequest, Events.EMTBEventType.END_REQUEST_INPUT);
			RegisterCallBackForEvent(OnBikeFailed, Events.EMTBEventType.BIKE_DEAD);			
			RegisterCallBackForEvent(RestartGame, Events.EMTBEventType.GAME_RESET);
			RegisterCallBackForEvent(PauseGameByInGameMenu, Events.EMTBEventType.GAME_PAUSE);
			RegisterCallBackForEvent(PauseGameByTutorial, Events.EMTBEventType.TUTORIAL_PAUSE);
			RegisterCallBackForEvent(OnResumeGameFromInGameMenu, Events.EMTBEventType.GAME_RESUME_FROM_PAUSE);
			RegisterCallBackForEvent(OnResumeGameFromTutorial, Events.EMTBEventType.TUTORIAL_RESUME);
			RegisterCallBackForEvent(OnStartSpawnElephant, Events.EMTBEventType.ELEPHANT_START_SPAWN);
			RegisterCallBackForEvent(OnStopSpawnElephant, Events.EMTBEventType.ELEPHANT_STOP_SPAWN);
			RegisterCallBackForEvent(OnNewEnvironment, Events.EMTBEventType.NEW_ENVIRONMENT);
			RegisterCallBackForEvent(OnCameraLightShakeRequest, Events.EMTBEventType.CAMERA_LIGHT_SHAKE_REQUEST);
			RegisterCallBackForEvent(OnCameraHeavyShakeRequest, Events.EMTBEventType.CAMERA_HEAVY_SHAKE_REQUEST);
			RegisterCallBackForEvent(OnBeginTrickEvent, Events.EMTBEventType.BEGIN_TRICK_EVENT);
			RegisterCallBackForEvent(OnTrickAnimFinished, Events.EMTBEventType.TICK_ANIM_FINISHED);
			RegisterCallBackForEvent(OnEnterTrickArea, Events.EMTBEventType.ENTER_TRICK_AREA);
			RegisterCallBackForEvent(OnEndTrickEvent, Events.EMTBEventType.END_TRICK_EVENT);			
			RegisterCallBackForIntEvent(OnCoinCollected, Events.EMTBEventType.COIN_COLLECTED);
			RegisterCallBackForEvent(OnTrickFailed, Events.EMTBEventType.TRICK_EVENT_FAILED);
			RegisterCallBackForEvent(OnScoreCollected, Events.EMTBEventType.SCORE_COLLECTED);
			RegisterCallBackForEvent(OnHurt, Events.EMTBEventType.PLAYER_HURT);
			RegisterCallBackForEvent(OnGameQuitRequest, Events.EMTBEventType.GAME_QUIT_REQUEST);
			RegisterCallBackForEvent(OnTutorialSuccess, Events.EMTBEventType.TURTORIAL_SUCCESSFUL);
			RegisterCallBackForEvent(OnActivateFastStart, Events.EMTBEventType.BROOSTER_FAST_START_ACTIVATE);
			RegisterCallBackForEvent(OnActivateSecondChance, Events.EMTBEventType.BROOSTER_SECOND_CHANCE_ACTIVATE);			
			RegisterCallBackForIntFloatEvent(DoTrickBonus, Events.EMTBEventType.TRICK_BONUS_REQUEST);
			RegisterCallBackForIntEvent(ShowTrickPerformanceText, Events.EMTBEventType.TRICK_BONUS_SHOW_TEXT);
			
			
			
			// The scene must contain a GameObject with this exact name carrying a HUDManager.
			GameObject hudManagerObject = GameObject.Find("HUDManager");
			_hudManager = hudManagerObject.GetComponent(typeof(HUDManager)) as HUDManager;
			_hudManager.SetHudInformation(this);
			_hudManager.SetFacebook(_facebookManager, _leaderboardManager);
			_hudManager.Initialize();
			
			_environmentManager = new Enviroment.EnvironmentManager(this, m_levelConstructor,m_player.transform, this);
			_environmentManager.m_startGameLevel = m_startGameLevel;
			_gameDifficultyManager = new GameDifficultyManager(this, this);
			if(m_difficultyFileName == string.Empty)
			{
				m_difficultyFileName = "test_difficulty_data";
			}
			// Difficulty data must be loaded before the level constructor and player are given the
			// manager.
			_gameDifficultyManager.LoadXML(m_difficultyFileName);			
			m_levelConstructor.SetGameDifficultyInfo(_gameDifficultyManager);
			m_player.SetLevelInfo(m_levelConstructor);
			m_player.SetGameDifficultyInfo(_gameDifficultyManager);
			if(m_debugDifficutly != -1)
			{
				_gameDifficultyManager.m_debugDifficultyLevel = m_debugDifficutly;
			}
			_gameDifficultyManager.Reset();			
			if(m_environmentFileName == string.Empty)
			{
				m_environmentFileName = "test_environment_data";				
			}
			_environmentManager.LoadXML(m_environmentFileName);
			_environmentManager.Reset();
			
			m_levelConstructor.SetEnvironmentManager(_environmentManager);
			
			Deserialize();
			_tutorialManager.Initialize(m_difficultyInfo, m_levelConstructor, this, ApplicationFactory.GetInputSetting(), m_tutorialDisabled);
			_tutorialManager.SetTutorialTricks(m_tricksForTutorial);
			m_player.SetTutorialManager(_tutorialManager);
			
			// The loading screen drives restarts: fade-in resets the session and rebuilds the
			// road, and fade-out starts the countdown.
			m_loadingSceneHUD.me_onFinishFadeOut += OnFinishLoadFadeOut;
			m_loadingSceneHUD.me_onFinishFadeIn += OnFinishLoadFadeIn;
			SetUpSceneForStarting();
			InitializeValueFromPlayerProgression();
			// When the loading screen is not shown at start, the countdown begins here instead of
			// waiting for its fade-out.
			if(!m_loadingSceneHUD.m_showOnStart)
			{
				StartGame();
			}
		}
		
		void InitializeBroosters()
		{
			
		}
		
		/// <summary>
		/// The score item value depends on the profile's score upgrade level; the coin value is a
		/// fixed constant.
		/// </summary>
		void InitializeValueFromPlayerProgression()
		{
			_scoreItemScoreValue = PlayerProgressionInfo.GetScoreItemScoreValueFromUpgrade(_playerProfile.m_currentScoreLevel);
			_coinItemScoreValue = PlayerProgressionInfo.COIN_ITEM_SCORE;
		}
		
		/// <summary>
		/// In normal play, fast start beats fast forward, which beats the current level's own time
		/// scale. Waiting for trick input targets 0, freezing the game, and a playing trick targets
		/// 0.25. Any other state keeps the default of 1.
		/// </summary>
		float GetCurrentTargetTimeScale()
		{
			float targetTimeScale = 1.0f;
			switch(_timeScaleState)
			{
			case ETimeScaleStates.ETSS_NORMAL:
				if(m_player.m_IsFastStart)
				{
					targetTimeScale = FAST_START_EFFECT_TIME_SCALE;
				}
				else if(m_player.m_IsFastForward)
				{
					targetTimeScale = FAST_FORWARD_EFFECT_TIME_SCALE;	
				}
				else
				{
					targetTimeScale = _environmentManager.m_currentLevelTimeScale;
				}
				break;
			case ETimeScaleStates.ETSS_PLAYING_TRICK:
				targetTimeScale = 0.25f;
				break;
			case ETimeScaleStates.ETSS_WAIT_FOR_TRICK_INPUT:		
				targetTimeScale = 0.0f;
				break;
			}
			return targetTimeScale;
		}
		
		void OnEnterTrickArea()
		{
			m_player.OnEnterTrickArea();
		}
				
		/// <summary>
		/// Starts the trick sequence. Time eases toward 0 while the player gives input,
		/// OnPlayTrickAnimation switches the target to 0.25, and END_TRICK_EVENT returns to normal
		/// play.
		/// </summary>
		void OnBeginTrickEvent ()
		{
			_isPlayingTrick = true;
			_timeScaleState = ETimeScaleStates.ETSS_WAIT_FOR_TRICK_INPUT;
			_targetTimeScale = GetCurrentTargetTimeScale();
			_hudManager.OnTrickStart();
		}
		
		/// <summary>
		/// Public entry point that moves a trick from waiting for input to playing its slowed
		/// animation.
		/// </summary>
		public void OnPlayTrickAnimation()
		{
			_timeScaleState = ETimeScaleStates.ETSS_PLAYING_TRICK;
			_targetTimeScale = GetCurrentTargetTimeScale();
		}
		private void OnTrickAnimFinished()
		{
		}
		
		/// <summary>
		/// Clears _isPlayingTrick, so later menu pauses resume through a countdown again.
		/// </summary>
		void OnEndTrickEvent()
		{
			_timeScaleState = ETimeScaleStates.ETSS_NORMAL;
			_targetTimeScale = GetCurrentTargetTimeScale();
			_isPlayingTrick = false;
			m_player.OnEndTrickEvent();
		}
		
		/// <summary>
		/// Pushes the new environment, and the difficulty level named by its pattern entry, to the
		/// level constructor and difficulty manager. An elephant spawner that is already running is
		/// re-tuned only when the new environment is an elephant field. The time-scale target is
		/// refreshed only outside a trick, so a trick's slow-down is not replaced.
		/// </summary>
		void OnNewEnvironment()
		{
			EnvironmentInfo newEnvironmentInfo = m_environmentManager.GetCurrentEnvironmentInfo();
			m_levelConstructor.SetNewEnvironment(newEnvironmentInfo);
			EnvironmentPatternInfo.PatternInfoEntry environmentPatternInfoEntry;
			m_environmentManager.GetCurrentEnvironmentPatternInfoEntry(out environmentPatternInfoEntry);
			_gameDifficultyManager.m_currentDifficultyLevel = environmentPatternInfoEntry.m_difficultyLevel;
			DifficultyInfo difficultyInfo = _gameDifficultyManager.GetDifficultyInfo(environmentPatternInfoEntry.m_difficultyLevel);
			m_levelConstructor.SetNewDifficultyLevel(difficultyInfo);
			
			if(_elephenSpawner.m_isSpawning && m_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT)
			{
				_elephenSpawner.SetSpawnInfo(difficultyInfo.m_elephantSpeed, difficultyInfo.m_elephantInterval);
			}

			if(_timeScaleState == ETimeScaleStates.ETSS_NORMAL)
			{
				_targetTimeScale = GetCurrentTargetTimeScale();				
			}
		}		
		
		/// <summary>
		/// Elephant sections use the behind-the-bike camera; stopping them returns to the default
		/// camera.
		/// </summary>
		void OnStopSpawnElephant()
		{
			m_dynamicCamera.ChangeCameraMode(ECameraMode.DEFAULT);
			_elephenSpawner.StopSpawn();	
		}
		
		/// <summary>
		/// Spawning uses the difficulty manager's current elephant speed and interval.
		/// </summary>
		void OnStartSpawnElephant()
		{
			m_dynamicCamera.ChangeCameraMode(ECameraMode.BEHIND);
			_elephenSpawner.SetSpawnInfo(_gameDifficultyManager.m_currentElephantSpeed, _gameDifficultyManager.m_currentElephantInterval);
			_elephenSpawner.StartSpawn();
		}
		
		/// <summary>
		/// Moves Time.timeScale toward the target by 2 per real second, clamped so it never
		/// overshoots. It uses unscaled delta, so it still progresses when the scale is 0. Example:
		/// going from 1 down to 0.25 takes 0.75 / 2 = 0.375 real seconds. PAUSE and COUNT_DOWN are
		/// skipped, so the scale they set is left alone.
		/// </summary>
		void UpdateTimeScale()
		{
			_targetTimeScale = GetCurrentTargetTimeScale();
			if((_targetTimeScale != Time.timeScale) && _state != EState.PAUSE && _state != EState.COUNT_DOWN)
			{
				if(Time.timeScale > _targetTimeScale)
				{
					float newTimeScale = Time.timeScale - Time.unscaledDeltaTime*2.0f;
					if(newTimeScale < _targetTimeScale)
					{
						newTimeScale = _targetTimeScale;
					}
					Time.timeScale = newTimeScale;					
				}
				else
				{
					float newTimeScale = Time.timeScale + Time.unscaledDeltaTime*2.0f;
					if(newTimeScale > _targetTimeScale)
					{
						newTimeScale = _targetTimeScale;
					}
					Time.timeScale = newTimeScale;
				}
			}
		}
		
		/// <summary>
		/// A failed trick matters here only in checkpoint mode, where the player is rebuilt at the
		/// checkpoint after half a second.
		/// </summary>
		void OnTrickFailed()
		{
			if(m_levelConstructor.IsCheckPointModeEnabled())
			{
				_state = EState.DELAY_FOR_NEXT_STATE;
				_nextStateAfterDelay = EState.CHECK_POINT_RETRY;
				_generalUsedDelayTime = 0.5f;				
			}
		}
		
		/// <summary>
		/// In checkpoint mode a hit refills energy and schedules a checkpoint retry after 1 second;
		/// otherwise this class ignores it.
		/// </summary>
		void OnHurt()
		{
			
			if(m_levelConstructor.IsCheckPointModeEnabled())
			{
				m_player.m_playerEnergy.RefillFullEnergy();
				_nextStateAfterDelay = EState.CHECK_POINT_RETRY;
				_state = EState.DELAY_FOR_NEXT_STATE;
				_generalUsedDelayTime = 1.0f;
			}
		}
		
		/// <summary>
		/// Checkpoint mode retries after 1 second with full energy. Otherwise, after 2 seconds, the
		/// revive window opens (see the COUNT_DOWN_REVIVE handling in Update).
		/// </summary>
		void OnBikeFailed()
		{
			_state = EState.END;
			if(m_levelConstructor.IsCheckPointModeEnabled())
			{
				m_player.m_playerEnergy.RefillFullEnergy();
				_nextStateAfterDelay = EState.CHECK_POINT_RETRY;
				_state = EState.DELAY_FOR_NEXT_STATE;
				_generalUsedDelayTime = 1.0f;
			}
			else
			{
				_nextStateAfterDelay = EState.COUNT_DOWN_REVIVE;
				_state = EState.DELAY_FOR_NEXT_STATE;
				_generalUsedDelayTime = 2.0f;
			}
		}
		
		/// <summary>
		/// Quitting uses a shorter delay before the summary scene.
		/// </summary>
		void OnGameQuitRequest()
		{
			OnGameEnd(0.25f);
		}
		
		/// <summary>
		/// Runs once per session: the END check stops a second call from reporting, paying out or
		/// saving again. It sends analytics events and adds this run's coins and wrenches to the
		/// profile. It reports the bonus score to the game service and achievement tracker when
		/// they exist, and saves the JSON state. Finally it stores a ScoreSummary for the summary
		/// scene, which loads after delayTime.
		/// </summary>
		void OnGameEnd(float delayTime = 2.0f)
		{
			if(_state != EState.END)
			{
				int finalScore = PlayerProgressionInfo.CalculateFinalScoreWithBonus(m_score);
				GA.API.Design.NewEvent("PlayerNutCoins", m_coinCount);
				GA.API.Design.NewEvent("PlayerDistance", m_totalDistance);
				GA.API.Design.NewEvent("PlayerScore", finalScore);
				GA.API.Design.NewEvent("PlayTime", _playedTime);
				GA.API.Design.NewEvent(AnalyticTranslator.TranslateScoreItem(finalScore/_scoreItemScoreValue));
				GA.API.Design.NewEvent(AnalyticTranslator.TranslateStage(m_environmentManager.m_currentLevelIndex));
				
				_playerProfile.AddCoins((uint)m_coinCount, (uint)m_wrenchCount);
				_playerProfile.m_playSessionCount = _playerProfile.m_playSessionCount + 1;
				GameServiceManager gsm = ApplicationFactory.GetGameServiceManager();
				if(gsm != null)
					gsm.ReportScore(finalScore);
				
				AchievementTracker aT = ApplicationFactory.GetAchievementTracker();
				if(aT != null)
				{
					aT.TestScore(finalScore);
					aT.TestCoin(m_coinCount);					
					aT.TestDistance(m_totalDistance);
				}
				
				StartCoroutine(GoToNewSummaryScene(delayTime));
				this.Serialize();				
				_state = EState.END;
				SceneManager sm = ApplicationFactory.GetSceneManager();
				Debug.Log("BaseScore : " + m_score);
				Debug.Log("Score : " + finalScore);
				Debug.Log("Coin : " + m_coinCount);
				Debug.Log("TotalDistance : " + m_totalDistance);
				EUpgradeType skillType;
				float skillValue;
				m_player.GetBikeSpecialSkill(out skillType, out skillValue);
				ScoreSummary summary;
				summary = new ScoreSummary();
				// The previous best shown in the summary comes from this week's leaderboard entry
				// when logged in, or 0 if there is none. Otherwise it comes from the local high
				// score. Both are read before the new score is submitted, so the summary shows the
				// old value.
				if(_facebookManager.m_isLogin)
				{
					FBScoreObj? weeklyHighscore = _leaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK);					
					int lastWeekHighScore = weeklyHighscore.HasValue? weeklyHighscore.Value.m_score : 0;
					_leaderboardManager.UpdateScore(finalScore);
					summary = new ScoreSummary(
					lastWeekHighScore,
					m_score,
					finalScore,
					m_coinCount,
					m_totalDistance,
					skillType,
					skillValue);
				}
				else
				{
					LocalScore localScore = ApplicationFactory.GetLocalScore();
					int localWeeklyHighScore = localScore.GetLocalHighScore();
					localScore.SetLocalHighScore(finalScore);
					
					summary = new ScoreSummary(
						localWeeklyHighScore,
						m_score,
						finalScore,
						m_coinCount,
						m_totalDistance,
						skillType,
						skillValue);
				}
				// Stored before the delayed scene load runs, so the summary is waiting when that
				// scene opens.
				sm.StoreMessage("ScoreSummary", SceneCollection.NewScoreSummary, summary);
			}
		}
		
		/// <summary>
		/// WaitForSeconds uses scaled time, so the delay stretches or shrinks with Time.timeScale.
		/// </summary>
		IEnumerator GoToNewSummaryScene(float delay)
		{
			yield return new WaitForSeconds(delay);
			Application.LoadLevel(SceneCollection.NewScoreSummary);			
		}
		
		
		void OnFinishLoadFadeOut()
		{
			StartGame();
		}
		
		/// <summary>
		/// Runs while the loading screen covers the scene: the session is reset and the road
		/// rebuilt before the screen is hidden.
		/// </summary>
		void OnFinishLoadFadeIn()
		{
			Reset();
			SetUpSceneForStarting();
			m_loadingSceneHUD.Hide();
		}
				
		/// <summary>
		/// Coins and score items earned in the tutorial are discarded before the real game's
		/// countdown, which the HUD is asked to run with length 0.
		/// </summary>
		void OnTutorialSuccess()
		{
			m_coinCount = 0;
			m_scoreItemScore = 0;
			_hudManager.StartGameStartCountDown(0, true);
		}
		
		/// <summary>
		/// Closes the retry countdown, records the booster use and revives the run. ReviveGame
		/// leaves DELAY_FOR_NEXT_STATE, so the pending game end is cancelled.
		/// </summary>
		void OnActivateSecondChance()
		{
			_hudManager.EndRetryCountDown();
			_playerProfile.OnActivatedBrooster(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);			
			ReviveGame();
		}
		
		/// <summary>
		/// Fast start applies three effects for the same duration: speed-up, magnet and
		/// invincibility, with the last given an empty coin-type dictionary. While the player
		/// reports fast start, GetCurrentTargetTimeScale raises the clock to 2.
		/// </summary>
		void OnActivateFastStart()
		{
			Dictionary<ItemCoin.ENutCoinType, int> empty = new Dictionary<ItemCoin.ENutCoinType, int>();
			FastStartEffect fE = new FastStartEffect(FAST_START_DURATION, null);
			m_player.ApplyGameEffect(fE);			
			MagnetEffect mE = new MagnetEffect(m_player.transform, m_player.m_magnetRenderer, FAST_START_DURATION, 1, null);
			m_player.ApplyGameEffect(mE);
			InvincibleEffect iE = new InvincibleEffect(m_player.m_PlayerCollider, 				
				m_player.m_FrontWheelCollider, 
				m_player.m_RearWheelCollider,
				m_player.m_invincibleRenderer,
				m_player.m_fastForwardRenderer,
				FAST_START_DURATION,
				false,
				empty,
				null);
			m_player.ApplyGameEffect(iE);
			
		 	_playerProfile.OnActivatedBrooster(BroosterInfo.EBroosterType.EBT_FAST_START);
		}
		
		/// <summary>
		/// A restart goes through the loading screen; the reset itself happens in
		/// OnFinishLoadFadeIn.
		/// </summary>
		void RestartGame()
		{
			m_loadingSceneHUD.Show();
		}
		
		/// <summary>
		/// Tutorial runs hide the phone input HUD, and normal runs show it.
		/// </summary>
		private void StartGame()
		{
			if(_tutorialManager.m_isPlayingTutorial)
			{
				SetTutorialStartCountDown();
				SendEvent(Events.EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_HIDE_ALL);
			}
			else
			{
				SetGameStartCountDown();
				SendEvent(Events.EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_ALL);
			}
		}
		
		/// <summary>
		/// Rebuilds the level, places the player on the main road spline, and snaps the camera and
		/// follower so they do not ease in from their old positions.
		/// </summary>
		private void SetUpSceneForStarting()
		{
			m_levelConstructor.Initialize();
			m_player.StartOnRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline, 0.5f);
			if(m_dynamicCamera != null)
			{
				m_dynamicCamera.SnapCamera();
			}
			if(m_donutFollowscript != null)
			{
				m_donutFollowscript.Snap();
			}
		}
		
		void OnCameraLightShakeRequest()
		{
			m_dynamicCamera.LightShake();
		}
		
		void OnCameraHeavyShakeRequest()
		{
			m_dynamicCamera.HeavyShake();
		}
		
		/// <summary>
		/// Puts the player back on the rebuilt road, syncs the constructor's point index with the
		/// player's spline index, and doubles the wrench price of the next continue.
		/// SetGameStartReivedGameCountDown runs last, so the revive countdown type is the one
		/// Update acts on, and that type runs without booster offers.
		/// </summary>
		void ReviveGame()
		{
			SetGameStartCountDown();
			m_levelConstructor.OnRevived();
			m_player.Reset();
			m_player.Revive();
			m_player.StartOnRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline, 0.5f);
			m_levelConstructor.m_currentPointIndex = m_player.m_currentIndexOnSpline;
			_wrenchNumberToContinue = _wrenchNumberToContinue*2;
			if(m_dynamicCamera != null)
			{
				m_dynamicCamera.SnapCamera();
			}
			if(m_donutFollowscript != null)
			{
				m_donutFollowscript.Snap();
			}
			SetGameStartReivedGameCountDown();
			// Restarts elephants when the player revives inside an elephant field where spawning
			// had stopped.
			if(!_elephenSpawner.m_isSpawning && m_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT)
			{
				_elephenSpawner.StartSpawn();
			}
		}
		
		/// <summary>
		/// Called only when a countdown or a checkpoint retry finishes.
		/// </summary>
		void RunGame()
		{	
			m_player.StartRunning();			
			_state = EState.RUN;
		}
		
		void PauseGameByInGameMenu()
		{
			PauseGame(EPauseReason.EPR_IN_GAME_MENU);
		}
		
		void PauseGameByTutorial()
		{
			PauseGame(EPauseReason.EPR_TUTORIAL);
		}
		
		/// <summary>
		/// Every reason is recorded, even when the state is not RUN or COUNT_DOWN. Only the pause
		/// taken while running or counting down saves the state and time scale. A pause during a
		/// resume countdown keeps the earlier cached state, which the countdown will return to.
		/// </summary>
		void PauseGame(EPauseReason reason)
		{
			_pauseReasonSet.Add(reason);
			if(_state == EState.RUN || _state == EState.COUNT_DOWN)
			{
				if(_state != EState.COUNT_DOWN || _countDownType != ECountDownType.ECDT_RESUME)
				{
					_cachStateWhenPause = _state;
				}
				_cachTimeScaleWhenPause = Time.timeScale;
				_state = EState.PAUSE;
				Time.timeScale = 0.0f;
			}
		}
		
		/// <summary>
		/// Each countdown setter records the type Update acts on when the HUD finishes. Only the
		/// start-game countdown passes true to the HUD.
		/// </summary>
		void SetGameStartCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_START_GAME;
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, true);
		}
		
		void SetGameResumeCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_RESUME;
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, false);
		}
		
		void SetTutorialStartCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_START_TUTORIAL;
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, false);		
		}
		
		void SetGameStartReivedGameCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_START_REVIVE_GAME;
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, false);
		}
		
		/// <summary>
		/// Removes one reason and resumes only when no reasons remain. Tutorial resumes, pauses not
		/// taken from RUN, and pauses during a trick restore the cached state and scale at once. A
		/// menu pause taken from RUN gets a resume countdown first.
		/// </summary>
		void ResumeGameFromPause(EPauseReason reason)
		{
			if(_state == EState.PAUSE)
			{
				_pauseReasonSet.Remove(reason);
				if(_pauseReasonSet.Count == 0)
				{
					if(reason == EPauseReason.EPR_TUTORIAL || _cachStateWhenPause != EState.RUN || _isPlayingTrick)
					{
						PrivateResume();
					}
					else
					{
						SetGameResumeCountDown();
					}				
				}
			}
		}
		
		void OnResumeGameFromInGameMenu()
		{
			ResumeGameFromPause(EPauseReason.EPR_IN_GAME_MENU);
		}
		
		void OnResumeGameFromTutorial()
		{
			ResumeGameFromPause(EPauseReason.EPR_TUTORIAL);
		}
		
		/// <summary>
		/// Restores what PauseGame cached. After a resume countdown this is the state from before
		/// the first pause.
		/// </summary>
		void PrivateResume()
		{	
			Time.timeScale = _cachTimeScaleWhenPause;
			_state = _cachStateWhenPause;
		}
		
		/// <summary>
		/// One shared save file in the platform's persistent data folder.
		/// </summary>
		private string GetSavePath()
		{
			return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "global.json";
		}
		
		/// <summary>
		/// Collects tutorial and item-placement data into one dictionary and writes it as a single
		/// JSON line. FileMode.Create replaces any old file content.
		/// </summary>
		void Serialize()
		{
			string savePath = GetSavePath();
			
			Dictionary<string, object> serializedField = new Dictionary<string, object>();
			TutorialManager.Serialize(_tutorialManager, serializedField);
			m_levelConstructor.m_itemPlacementManager.Serialize(serializedField);
			
			using(FileStream levelFileStream = new FileStream(savePath, FileMode.Create))
			{
				using(StreamWriter levelFileWriter = new StreamWriter(levelFileStream))
				{
					levelFileWriter.WriteLine(JsonWriter.Serialize(serializedField));
				}
			}
			Debug.Log("Serialize File to " + savePath);
		}
		
		/// <summary>
		/// Leaves _tutorialManager assigned through the out parameter on both paths; with no file,
		/// TutorialManager.Deserialize receives null. Item placement is restored only when the file
		/// parsed into a dictionary.
		/// </summary>
		void Deserialize()
		{
			string savePath = GetSavePath();
			if(!File.Exists(savePath))
			{
				TutorialManager.Deserialize(null, out _tutorialManager);
				return;
			}			
			
			Dictionary<string, object> deserializedField = null;
			using(FileStream levelfile = new FileStream(savePath, FileMode.OpenOrCreate))
			{
				using(StreamReader sr = new StreamReader(levelfile))
				{
					// A file whose JSON root is not an object gives null through the as cast.
					deserializedField = JsonReader.Deserialize(sr.ReadToEnd()) as Dictionary<string, object>;
				}
			}
			TutorialManager.Deserialize(deserializedField, out _tutorialManager);
			if(deserializedField != null)
			{
				m_levelConstructor.m_itemPlacementManager.Deserialize(deserializedField);
			}
		}
		
		void OnDrawGizmos()
		{
			if(_environmentManager != null)
			{
				_environmentManager.OnDrawGizmos();
			}
		}
				
		/// <summary>
		/// Releases the PhoneRotation created in Awake.
		/// </summary>
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			_phoneRotation.OnDestroy();
		}
				
		/// <summary>
		/// True while a boost effect is active. The RUN case then counts scaled delta time as play
		/// time.
		/// </summary>
		public bool ShouldSpeedUpPlayTime()
		{
			return m_player.m_IsFastForward || m_player.m_IsFastStart;
		}
		
		/// <summary>
		/// Runs the state machine, then updates phone rotation, environment, time scale and
		/// elephants in every state, including LOADING and PAUSE.
		/// </summary>
		void Update ()
		{
			switch(_state)
			{
			case EState.LOADING:
				break;
			case EState.COUNT_DOWN:
				// The countdown is timed by the HUD; this only polls for it to finish.
				if(_hudManager.IsCountDownStartGameFinished())
				{
					switch(_countDownType)
					{						
					case ECountDownType.ECDT_START_GAME:
						// Fast start is only offered as a button, while power-up-time is used
						// automatically when available.
						if(_playerProfile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_FAST_START))
						{
							_hudManager.ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType.EBT_FAST_START);
						}
						if(_playerProfile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME))
						{
							_playerProfile.OnActivatedBrooster(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME);
						}
						RunGame();
						break;
					case ECountDownType.ECDT_RESUME:
						PrivateResume();
					break;				
					case ECountDownType.ECDT_START_TUTORIAL:
					case ECountDownType.ECDT_START_REVIVE_GAME:
						RunGame();
						break;
					}
				}
				break;
			// Reached when the revive window runs out. OnGameEnd sets END, so
			// GAME_CONTINUE_TIMEOUT is sent only once.
			case EState.FINISH_COUNT_DOWN_REVIVE:
				OnGameEnd(2.0f);
				SendEvent(Events.EMTBEventType.GAME_CONTINUE_TIMEOUT);
				break;
			case EState.DELAY_FOR_NEXT_STATE:
				// Scaled delta time, so slow motion lengthens the delay and a zero scale halts it.
				_generalUsedDelayTime -= Time.deltaTime;
				if(_generalUsedDelayTime < 0.0f)
				{
					_state = _nextStateAfterDelay;
					// Revive window: with a second-chance booster, its button is shown and another
					// COUNT_DOWN_REVIVE_TIME delay runs before the game ends. Without one, the
					// game ends on the next frame through FINISH_COUNT_DOWN_REVIVE.
					if(_state == EState.COUNT_DOWN_REVIVE)
					{
						if(_playerProfile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE))
						{
							_hudManager.ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
							_nextStateAfterDelay = EState.FINISH_COUNT_DOWN_REVIVE;
							_generalUsedDelayTime = COUNT_DOWN_REVIVE_TIME;
							_state = EState.DELAY_FOR_NEXT_STATE;
						}
						else
						{
							_state = EState.FINISH_COUNT_DOWN_REVIVE;
						}
					}
					else if(_state == EState.CHECK_POINT_RETRY)
					{
						// A checkpoint retry restores the tutorial tricks, rebuilds the path from
						// the checkpoint, resets the player onto the main road and runs again
						// without a countdown.
						SendEvent(Events.EMTBEventType.RETRY_AT_CHECK_POINT);
						_tutorialManager.SetTutorialTricks(m_tricksForTutorial);
						m_levelConstructor.ReconstructPathWithCheckPoint();
						m_player.Reset();
						m_player.StartOnRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline, 0.5f);
						RunGame();						
					}
				}
				break;
			case EState.PAUSE:
				break;
			case EState.RUN:
				// Once the player's block index passes 1, the constructor adds a block and removes
				// its last one.
				int levelBlockIndex = m_levelConstructor.GetCurrentBlockIndex();
				if(levelBlockIndex > 1)
				{
					m_levelConstructor.AddNewBlockThenRemoveLastBlock();
				}
				// Relies on the safety enum's ordering: any safety, EST_TURN_OBSTACLES or above,
				// means the safe spline is used.
				if(m_player.m_safetyType >= Player.ESafetyType.EST_TURN_OBSTACLES)
				{
					if(m_player.m_playerRoadSpline != m_levelConstructor.GetMainBlockPath().m_safeRoadSpline)
					{
						m_player.SwapRoad(m_levelConstructor.GetMainBlockPath().m_safeRoadSpline);
					}
				}
				else
				{
					if(m_player.m_playerRoadSpline != m_levelConstructor.GetMainBlockPath().m_roadSpline)
					{
						m_player.SwapRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline);
					}
				}
				// Keeps the constructor's point index in step with the player every frame.
				m_levelConstructor.m_currentPointIndex = m_player.m_currentIndexOnSpline;
				// At scale 1 or below, scaled delta is added, so slow motion counts less play
				// time. Above 1 during a boost, scaled delta is still added. Otherwise the level's
				// speed-up is divided out; for example, at scale 1.5 a delta of 0.03 adds 0.02,
				// one real frame.
				if(Time.timeScale <= 1.0f)
				{
					_playedTime += Time.deltaTime;
				}
				else if(ShouldSpeedUpPlayTime())
				{
					_playedTime = _playedTime + Time.deltaTime;
				}
				else
				{
					_playedTime = _playedTime + Time.deltaTime/Time.timeScale;
				}
				break;
			case EState.END:
				break;
			}
			_phoneRotation.Update();
			_environmentManager.Update();
			UpdateTimeScale();
			_elephenSpawner.Update();
		}
	}
}
