/*
 * Shows the player's live score during a race next to the weekly Facebook leaderboard entry just
 * above it, and animates overtaking. Update writes the current score into m_currentRank every
 * frame, then runs a state machine. INITIALIZE waits for login and loaded scores, RACING waits
 * until the score beats the cached entry, SURPASS animates the swap, GET_NEXT_SCORE slides in the
 * following entry, and REACHING_TOP shows the number-one symbol. _isTweening stops a state from
 * restarting its tween while one runs, and tween finish callbacks move to the next state.
 * Initialize must be called first.
 */
using Fenrivel.Facebook;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class WhilePlayRacingRank : MonoBehaviour
    {
        public WhilePlayRacingRankRow m_nextRank;
        public WhilePlayRacingRankRow m_currentRank;
        public GameObject m_numberOneSymbol;
        private UIWidget[] _numberOneWidgets;
        /// <summary>
        /// Local positions the two rows are tweened between: a slot above the next row, the
        /// next-row slot, the current-row slot, and the drop slot where an overtaken row slides
        /// away.
        /// </summary>
        public Vector3 m_nextNextRankPos;
        public Vector3 m_nextRankPos;
        public Vector3 m_currentRankPos;
        public Vector3 m_dropRankPos;
        public Texture2D m_defaultProfilePicture;
        public UIPanel m_whilePlayPanel;
        private bool _isInitialize;
        private IGameInformation _gameInfo;
        private FacebookLeaderboardManager _leaderboardManager;
        private FacebookManager _facebookManager;
        private Transform _nextRankTransform;

        private EState _state;
        private WhilePlayRacingRankScoreHelper _scoreHelper;
        private bool _isTweening;

        /// <summary>
        /// The leaderboard entry the player is currently chasing; OnRacing compares the live score
        /// against it.
        /// </summary>
        private FBScoreObj _cachNextScore;

        private enum EState
        {
            NONE, INITIALIZE, RACING, SURPASS, GET_NEXT_SCORE, REACHING_TOP
        }

        /// <summary>
        /// Guarded by _isInitialize; it stores the services, builds the score helper, caches the
        /// symbol's widgets, hides the symbol at once, and enters INITIALIZE.
        /// </summary>
        public void Initialize(IGameInformation gameInfo,
                               FacebookManager facebookManager,
                               FacebookLeaderboardManager leaderboardManager)

        {
            if (!_isInitialize)
            {
                _gameInfo = gameInfo;
                _leaderboardManager = leaderboardManager;
                _facebookManager = facebookManager;

                _isInitialize = false;
                _nextRankTransform = m_nextRank.transform;
                _state = EState.INITIALIZE;
                _scoreHelper = new WhilePlayRacingRankScoreHelper(_gameInfo, _leaderboardManager, facebookManager);

                _isTweening = false;

                // The widgets are cached so ShowNumberOneRank can set or tween their alpha, and
                // IsShowingNumberOneRank reads the first one.
                var numberOneSymbolWidget = m_numberOneSymbol.GetComponentsInChildren(typeof (UIWidget));
                _numberOneWidgets = new UIWidget[numberOneSymbolWidget.Length];
                for (int i = 0; i < numberOneSymbolWidget.Length; i++)
                {
                    _numberOneWidgets[i] = numberOneSymbolWidget[i] as UIWidget;
                }

                ShowNumberOneRank(false, 0f, null);
            }
        }

        /// <summary>
        /// Returning to INITIALIZE with the panel transparent makes the next Update redo the setup
        /// from fresh leaderboard answers.
        /// </summary>
        public void Reset()
        {
            _state = EState.INITIALIZE;
            m_whilePlayPanel.alpha = 0f;
        }

        private bool CanInitialize()
        {
            return _scoreHelper.IsScoreReadyToProcess() && _facebookManager.m_isLogin;
        }

        /// <summary>
        /// Runs every frame while in INITIALIZE and keeps the panel transparent until login and
        /// weekly scores are ready.
        /// </summary>
        private void OnInitialize()
        {

            _isTweening = false;
            if (CanInitialize())
            {
                // With an empty leaderboard the player is on top: the current row moves up to the
                // next-row slot and the next row moves out of the way above.
                if (_scoreHelper.DoesServerReturnEmptyScores())
                {
                    TweenPosition.Begin(m_nextRank.gameObject, 3f * Time.deltaTime, m_nextNextRankPos);
                    TweenPosition.Begin(m_currentRank.gameObject, 3f * Time.deltaTime, m_nextRankPos);

                    m_currentRank.m_score = _scoreHelper.GetCurrentUserScore();
                    m_currentRank.m_profilePicture = _scoreHelper.GetCurrentLeaderboardUserProfilePicture();

                    TweenAlpha.Begin(m_whilePlayPanel.gameObject, 0.5f, 1f);

                    ShowNumberOneRank(true, 0f, null);
                    _state = EState.REACHING_TOP;

                }
                else
                {
                    var nextScoreObj = _scoreHelper.GetNextFBScoreObj();
                    if (nextScoreObj.HasValue)
                    {
                        _cachNextScore = nextScoreObj.Value;
                        TweenPosition.Begin(m_currentRank.gameObject, 3f * Time.deltaTime, m_currentRankPos);
                        TweenPosition.Begin(m_nextRank.gameObject, 3f * Time.deltaTime, m_nextRankPos);

                        m_nextRank.m_score = nextScoreObj.Value.m_score;
                        m_nextRank.m_profilePicture = nextScoreObj.Value.m_profilePicture;

                        m_currentRank.m_score = _scoreHelper.GetCurrentUserScore();
                        m_currentRank.m_profilePicture = _scoreHelper.GetCurrentLeaderboardUserProfilePicture();

                        if (_cachNextScore.m_rank == 1)
                        {
                            ShowNumberOneRank(true, 0f, null);
                        }
                        else
                        {
                            ShowNumberOneRank(false, 0f, null);
                        }
                        TweenAlpha.Begin(m_whilePlayPanel.gameObject, 0.5f, 1f);
                        _state = EState.RACING;

                    }
                    else
                    {
                        // No entry above the player was found, so the state stays INITIALIZE and
                        // the check repeats next frame.
                        m_whilePlayPanel.alpha = 0f;
                    }
                }
            }
            else
            {
                m_whilePlayPanel.alpha = 0f;
            }
        }

        private bool IsShowingNumberOneRank()
        {
            // Needs at least one widget under the symbol; the first widget's alpha above 0.5
            // counts as shown.
            return _numberOneWidgets[0].alpha > 0.5f;
        }

        /// <summary>
        /// With duration 0, the symbol's active state and all alphas are set at once. Otherwise the
        /// symbol is activated and every widget's alpha is tweened, with the callback attached only
        /// to the first widget's tween, so a tweened hide leaves it active at alpha 0.
        /// </summary>
        private void ShowNumberOneRank(bool show, float duration, UITweener.OnFinished callback)
        {
            if (duration == 0)
            {
                if (show)
                {
                    m_numberOneSymbol.SetActive(true);
                    for (int i = 0; i < _numberOneWidgets.Length; i++)
                    {
                        _numberOneWidgets[i].alpha = 1f;
                    }
                }
                else
                {
                    m_numberOneSymbol.SetActive(false);
                    for (int i = 0; i < _numberOneWidgets.Length; i++)
                    {
                        _numberOneWidgets[i].alpha = 0f;
                    }
                }
            }
            else
            {
                
                m_numberOneSymbol.SetActive(true);
                var targetAlpha = show ? 1f : 0f;
                var tweenAlpha = TweenAlpha.Begin(_numberOneWidgets[0].gameObject, duration, targetAlpha);
                tweenAlpha.onFinished = callback;
                for (int i = 1; i < _numberOneWidgets.Length; i++)
                {
                    TweenAlpha.Begin(_numberOneWidgets[i].gameObject, duration, targetAlpha);
                }
            }
        }

        private void OnRacing()
        {
            // The comparison is strict, so a tie keeps racing.
            if (_scoreHelper.GetCurrentUserScore() > _cachNextScore.m_score)
            {                
                _state = EState.SURPASS;
            }
        }

        /// <summary>
        /// Called every frame while in SURPASS; _isTweening lets the one-second swap start only
        /// once, and OnFinishSurpass clears it.
        /// </summary>
        private void OnSurpass()
        {
            if (!_isTweening)
            {
                _isTweening = true;
                var tween = TweenPosition.Begin(m_currentRank.gameObject, 1f, m_nextRankPos);
                tween.onFinished = OnFinishSurpass;
                TweenPosition.Begin(m_nextRank.gameObject, 1f, m_dropRankPos);
            }
        }

        /// <summary>
        /// After the swap, the state goes to REACHING_TOP if the player now holds first place,
        /// otherwise to fetching the next entry.
        /// </summary>
        private void OnFinishSurpass(UITweener tweener)
        {
            _isTweening = false;
            if (_scoreHelper.IsUserScoreReachNumberOneRank())
            {
                _state = EState.REACHING_TOP;
            }
            else
            {
                _state = EState.GET_NEXT_SCORE;
            }
        }

        /// <summary>
        /// If no entry is found, the state stays GET_NEXT_SCORE and the lookup repeats next frame.
        /// </summary>
        private void OnGetNextScore()
        {
            if (!_isTweening)
            {
                var nextScoreObj = _scoreHelper.GetNextFBScoreObj();
                if (nextScoreObj.HasValue)
                {
                    _cachNextScore = nextScoreObj.Value;
                    // Example: if the next entry is rank 1 with 500 while the player has 600, it
                    // is already beaten, so the state goes straight to REACHING_TOP without
                    // sliding it in.
                    if (_cachNextScore.m_rank != 1
                        ||
                        _cachNextScore.m_score > _scoreHelper.GetCurrentUserScore())
                    {
                        m_nextRank.m_score = nextScoreObj.Value.m_score;
                        m_nextRank.m_profilePicture = nextScoreObj.Value.m_profilePicture;
                        // The next row snaps to the slot above so that it slides down into place
                        // while the current row returns to its slot.
                        _nextRankTransform.localPosition = m_nextNextRankPos;
                        _isTweening = true;
                        var tween = TweenPosition.Begin(m_currentRank.gameObject, 1f, m_currentRankPos);
                        tween.onFinished = OnFinishGetNextScore;
                        TweenPosition.Begin(m_nextRank.gameObject, 1f, m_nextRankPos);

                    }
                    else
                    {
                        _state = EState.REACHING_TOP;
                    }

                }
            }
        }

        private void OnFinishGetNextScore(UITweener tweener)
        {
            _isTweening = false;
            _state = EState.RACING;
            // Chasing the rank-1 entry fades the number-one symbol in over half a second.
            if (_cachNextScore.m_rank == 1)
            {
                ShowNumberOneRank(true, 0.5f, null);
            }
        }

        private void OnReachingTop()
        {
            // Checked every frame; the fade is started while the first widget's alpha is at most
            // 0.5.
            if (!IsShowingNumberOneRank())
            {
                ShowNumberOneRank(true, 0.5f, null);
            }
        }

        /// <summary>
        /// Before Initialize the helper is null and the state is NONE, so Update does nothing.
        /// </summary>
        private void Update()
        {
            if (_scoreHelper != null)
            {
                m_currentRank.m_score = _scoreHelper.GetCurrentUserScore();
            }

            switch (_state)
            {
                case EState.INITIALIZE:
                    OnInitialize();
                    break;

                case EState.RACING:
                    OnRacing();
                    break;

                case EState.SURPASS:
                    OnSurpass();
                    break;

                case EState.GET_NEXT_SCORE:
                    OnGetNextScore();
                    break;

                case EState.REACHING_TOP:
                    OnReachingTop();
                    break;
            }
        }
    }
}
