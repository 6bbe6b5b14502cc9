/*
 * Drives the in-game HUD: an animated score counter, coin and distance labels, a pause button,
 * pop-up performance texts, a continue countdown that costs wrenches, and a left-screen thumbstick
 * that yields a move direction. Most panels read a shared IGameInformation handed in through
 * Initialize or a SetGameInfo-style setter, and their Update skips work until it has been
 * supplied. Events pass through EventMonoBehavior: GAME_RESET zeroes the coin and scoreboard
 * labels, SCORE_COLLECTED_ANIM_FIN replays the coin icon pulse, and the pause button sends
 * GAME_PAUSE. The thumbstick works alone, polling Input touches each frame.
 */
using UnityEngine;
using System.Collections;
using Fenrivel.Events;
using Fenrivel.BikePlayer;
using Fenrivel.Facebook;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// Shows a displayed score that counts toward the real score instead of jumping to it, and
    /// highlights the label while the gap between the two is large.
    /// </summary>
    public class LocalPlayerScorePanel : EventMonoBehavior
    {
        /// <summary>
        /// Minimum counting rate before the x3 factor in Update, so a small gap closes at 1500
        /// points per second, e.g. 25 points per frame at 60 fps.
        /// </summary>
        private const float SCORE_SPEED = 500f;
        /// <summary>
        /// Both thresholds are 1000: the highlight turns on once the gap exceeds 1000 and turns off
        /// once it drops below 1000; a gap of exactly 1000 keeps the current state.
        /// </summary>
        private const int SCORE_DIFF_TO_GREEN_COLOR = 1000;
        private const int SCORE_DIFF_TO_NORMAL_COLOR = 1000;

        [SerializeField]
        private UILabel m_scoreNumberLabel = null;
        [SerializeField]
        private UITexture m_uiProfilePicture = null;

        private IGameInformation _gameInfo = null;
        private FacebookManager _facebookManager = null;
        private int _currentShowScore = 0;
        private TweenColor _tweenColor = null;
        private TweenScale _tweenScale = null;
        /// <summary>
        /// Records whether the tweens were last played forward, so each threshold crossing plays
        /// them once rather than every frame.
        /// </summary>
        private bool _showColorGreen = false;

        private void Start()
        {
            // The label must carry both a TweenColor and a TweenScale, because Update plays them
            // whenever the gap crosses a threshold.
            _tweenColor = m_scoreNumberLabel.GetComponent(typeof(TweenColor)) as TweenColor;
            _tweenScale = m_scoreNumberLabel.GetComponent(typeof(TweenScale)) as TweenScale;
        }

        public void Initialize(IGameInformation gameInfo, FacebookManager facebookManager)
        {
            _facebookManager = facebookManager;
            _gameInfo = gameInfo;
            // The picture may not be loaded yet; Update copies it over once it appears.
            if (_facebookManager.m_userProfilePicture != null)
            {
                m_uiProfilePicture.mainTexture = _facebookManager.m_userProfilePicture;
            }

            // Restarting from zero makes the panel count up to whatever score the game already
            // holds.
            _currentShowScore = 0;
        }

        private float GetScoreSpeed()
        {
            // Returns the larger of the gap and 500. Above 500, each frame removes about
            // 3·deltaTime of the remaining gap, so the gap shrinks geometrically; below 500 it
            // closes at a steady rate.
            float diff = Mathf.Abs(_currentShowScore - _gameInfo.m_score);
            return  (diff > LocalPlayerScorePanel.SCORE_SPEED ? diff : LocalPlayerScorePanel.SCORE_SPEED);
        }

        private void Update()
        {
            // Nothing runs until Initialize has supplied the game information.
            if (_gameInfo == null)
                return;

            // Covers a profile picture that arrives after Initialize, and reassigns only when the
            // texture differs.
            if (_facebookManager.m_userProfilePicture != null && m_uiProfilePicture.mainTexture != _facebookManager.m_userProfilePicture)
            {
                m_uiProfilePicture.mainTexture = _facebookManager.m_userProfilePicture;
            }

            bool scoreChanged = false;
            if (_currentShowScore > _gameInfo.m_score)
            {
                // CeilToInt makes every step at least one point while deltaTime is positive, and
                // the clamp below stops the count from passing the target.
                _currentShowScore -= Mathf.CeilToInt(GetScoreSpeed() * Time.deltaTime * 3);
                if (_currentShowScore < _gameInfo.m_score)
                    _currentShowScore = _gameInfo.m_score;
                scoreChanged = true;
            }
            else if (_currentShowScore < _gameInfo.m_score)
            {
                _currentShowScore += Mathf.CeilToInt(GetScoreSpeed() * Time.deltaTime * 3);
                if (_currentShowScore > _gameInfo.m_score)
                    _currentShowScore = _gameInfo.m_score;
                scoreChanged = true;
            }

            // The label text and the tweens are touched only on frames where the displayed value
            // moved.
            if (scoreChanged)
            {
                m_scoreNumberLabel.text = _currentShowScore.ToString();
                // A large jump, such as a 5000-point bonus, plays the tweens forward; as the count
                // catches up and the gap falls under 1000 they play in reverse.
                if (Mathf.Abs(_currentShowScore - _gameInfo.m_score) > LocalPlayerScorePanel.SCORE_DIFF_TO_GREEN_COLOR && _showColorGreen == false)
                {
                    _showColorGreen = true;
                    _tweenColor.Play(forward: true);
                    _tweenScale.Play(forward: true);
                }
                else if (Mathf.Abs(_currentShowScore - _gameInfo.m_score) < LocalPlayerScorePanel.SCORE_DIFF_TO_NORMAL_COLOR && _showColorGreen == true)
                {
                    _showColorGreen = false;
                    _tweenColor.Play(forward: false);
                    _tweenScale.Play(forward: false);
                }
            }
        }
    }

    /// <summary>
    /// Restarts a scale tween on the coin icon each time a SCORE_COLLECTED_ANIM_FIN event arrives.
    /// </summary>
    public class NutUIShake : EventMonoBehavior 
    {
        public TweenScale m_tweenScale = null;
        void Start()
        {
            // Without a tween the event is never registered, so the icon simply stays still.
            if (m_tweenScale != null)
            {
                InitializeEventClient();
                RegisterCallBackForEvent(OnFinishCollectedCoinAnim, EMTBEventType.SCORE_COLLECTED_ANIM_FIN);
            }
            else
            {
                Debug.LogWarning("Missing tweenScale for coin ui animation. Disable animation on coin ui");
            }
        }

        void OnFinishCollectedCoinAnim()
        {
            // Reset rewinds the tween so it replays from its start even if the previous pulse is
            // still running.
            m_tweenScale.Reset();
            m_tweenScale.Play(true);
        }
    }

    /// <summary>
    /// Shows the coin count of the current run and zeroes it on GAME_RESET.
    /// </summary>
    public class NutsPanel : EventMonoBehavior 
    {
        public UILabel m_coinNumberLabel = null;

        private IGameInformation _gameInfo = null;

        private void Start()
        {
            InitializeEventClient();

            RegisterCallBackForEvent(OnReset, EMTBEventType.GAME_RESET);

            InitializeLabel();
        }

        private void InitializeLabel()
        {
            m_coinNumberLabel.text = "0";
        }

        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        private void OnReset()
        {
            m_coinNumberLabel.text = "0";
        }

        private void Update()
        {
            if (_gameInfo == null)
                return;

            // The label refreshes only in the RUN state, so the "0" written on reset stays until
            // the game runs again.
            if (_gameInfo.m_gameManagerState == GameManager.EState.RUN)
            {
                m_coinNumberLabel.text = _gameInfo.m_coinCount.ToString();
            }
        }
    }

    /// <summary>
    /// Turns a release of the pause button into a GAME_PAUSE event.
    /// </summary>
    public class PausePanel : EventMonoBehavior
    {
        public ButtonCallBack m_pauseButton = null;

        private IGameInformation _gameInfo = null;

        private void Start()
        {
            if (m_pauseButton != null)
            {
                // Assignment replaces any handler already set on the button.
                m_pauseButton.m_OnPress = OnPressed;
                InitializeEventClient();
            }
            else
            {
                Debug.LogWarning("Missing pause button");
            }
        }

        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        private void OnPressed(bool isPressed)
        {
            // Acts on release only, so a single tap sends one event.
            if (isPressed == false)
            {
                // The event is also sent while paused, so the same button serves to leave the
                // pause; SetGameInfo must have been called before the first press.
                if (_gameInfo.m_gameManagerState == GameManager.EState.RUN || _gameInfo.m_gameManagerState == GameManager.EState.PAUSE)
                {
                    SendEvent(EMTBEventType.GAME_PAUSE);
                }
            }
        }
    }

    public class PerformanceTextPanel : MonoBehaviour 
    {
        /// <summary>
        /// Each value selects the texture at index 0 to 3 of m_showedTexture, so showing
        /// EPTT_IMPOSSIBLE needs four entries.
        /// </summary>
        public enum EPerformanceTextType
        {
            EPTT_OKAY,
            EPTT_GOOD,
            EPTT_GREAT,
            EPTT_IMPOSSIBLE
        }

        public Texture2D[] m_showedTexture = null;
        public UITexture m_uiTexture = null;
        public TweenAlpha m_tweenAlpha = null;
        public UIShake m_shake = null;

        private void Start()
        {
            // With no textures the component disables itself, and ShowPerformanceText then returns
            // at once.
            if (m_showedTexture == null || m_showedTexture.Length == 0)
            {
                Debug.LogWarning("Missing text sprite name for performance text.");
                this.enabled = false;
            }
            else
            {
                this.enabled = true;
                // Hidden until a text is shown; when the alpha tween ends, OnFinishAnimation hides
                // it again.
                gameObject.SetActive(false);
                m_tweenAlpha.onFinished = OnFinishAnimation;                
            }
        }

        public void ShowPerformanceText(EPerformanceTextType performance)
        {
            if (this.enabled == false)
                return;

            int performTextIndex = 0;
            switch(performance)
            {
                case EPerformanceTextType.EPTT_OKAY:
                    performTextIndex = 0;
                    break;
                case EPerformanceTextType.EPTT_GOOD:
                    performTextIndex = 1;
                    break;
                case EPerformanceTextType.EPTT_GREAT:
                    performTextIndex = 2;
                    break;
                case EPerformanceTextType.EPTT_IMPOSSIBLE:
                    performTextIndex = 3;
                    break;
            }

            gameObject.SetActive(true);

            Texture2D textureToShow = m_showedTexture[performTextIndex];
            m_uiTexture.mainTexture = textureToShow;
            // Resizes the widget to the chosen texture, since the textures can differ in size.
            m_uiTexture.MakePixelPerfect();

            // Reset before Play restarts the fade when a new text appears while an earlier one is
            // still fading.
            m_tweenAlpha.Reset();
            m_tweenAlpha.Play(true);
            m_shake.Shake();
        }

        private void OnFinishAnimation(UITweener tweener)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Offers a timed chance to continue for a number of wrenches; other code starts it with
    /// StartCountDown and reads the outcome from m_state.
    /// </summary>
    [RequireComponent(typeof(UIPanel))]
    public class RetryPanel : EventMonoBehavior 
    {
        public enum EState
        {
            ES_IDLE,
            ES_COUNT_DOWN,
            ES_RETRY_SUCCESS,
            ES_RETRY_FAILED
        }
        public CountDownPanel m_countDownPanel = null;
        public ButtonCallBack _continueButtonCallback = null;
        /// <summary>
        /// Readable from outside but changed only by the countdown, the timeout and the continue
        /// button.
        /// </summary>
        public EState m_state
        {
            get;
            private set;
        }

        private UIPanel _uiPanel = null;
        private UILabel _wrenchCount = null;
        private IGameInformation _gameInformation = null;

        private void Awake()
        {
            // The nested loops, each ending in break, act as nested ifs along
            // ContinueButton/WrenchPanel/WrenchNumber; if any child is missing, _wrenchCount stays
            // null.
            for (Transform childTrans = this.transform.FindChild("ContinueButton"); childTrans; )
            {
                for(childTrans = childTrans.FindChild("WrenchPanel"); childTrans; )
                {
                    for(childTrans = childTrans.FindChild("WrenchNumber"); childTrans; )
                    {
                        _wrenchCount = childTrans.GetComponent(typeof(UILabel)) as UILabel;
                        break;
                    }
                    break;
                }
                break;
            }
            if (_continueButtonCallback != null)
            {
                // The handler is added with +=, so other handlers on this button are kept.
                _continueButtonCallback.m_OnPress += OnGameContinuelick;
            }
            m_state = EState.ES_IDLE;
        }

        private void Start()
        {
            InitializeEventClient();
        }

        public void SetGameInformation(IGameInformation gameInformation)
        {
            _gameInformation = gameInformation;
        }

        /// <summary>
        /// On press, enough wrenches means success, e.g. 3 owned against 2 needed, and 1 owned
        /// means failure. The panel hides on every callback, release included.
        /// </summary>
        private void OnGameContinuelick(bool isPressed)
        {
            if (isPressed)
            {
                if (_gameInformation.m_totalWrenchCounts >= _gameInformation.m_wrenchNumberToContinue)
                {
                    m_state = EState.ES_RETRY_SUCCESS;
                }
                else
                {
                    m_state = EState.ES_RETRY_FAILED;
                }
            }

            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }

        /// <summary>
        /// A time of zero or less fails at once and never shows the panel.
        /// </summary>
        public void StartCountDown(float countDownTime)
        {
            if (countDownTime <= 0f)
            {
                m_state = EState.ES_RETRY_FAILED;
                return;
            }

            if (gameObject.activeSelf == false)
                gameObject.SetActive(true);

            m_countDownPanel.StartCountDown(countDownTime);
            m_countDownPanel.m_showFinishCountDownSprite = false;
            m_state = EState.ES_COUNT_DOWN;
            // Shows the cost with an X prefix, e.g. "X2" when two wrenches are needed.
            _wrenchCount.text = "X" + _gameInformation.m_wrenchNumberToContinue;
        }

        /// <summary>
        /// Hides the panel without touching m_state.
        /// </summary>
        public void EndCountDown()
        {
            gameObject.SetActive(false);
        }

        private void OnTimeOut()
        {
            m_state = EState.ES_RETRY_FAILED;

            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }

        /// <summary>
        /// Polls the countdown only while still counting, so a button press that already set
        /// success or failure is not overwritten by the timeout.
        /// </summary>
        private void Update()
        {
            if (m_state == EState.ES_COUNT_DOWN)
            {
                if (m_countDownPanel.IsCountDownFinished())
                {
                    OnTimeOut();
                }
            }
        }
    }

    /// <summary>
    /// Shows coins and travelled distance, splitting the distance into a whole part and a two-digit
    /// fraction.
    /// </summary>
    public class ScoreboardPanel : EventMonoBehavior 
    {
        public UILabel m_coinNumberLabel = null;
        public UILabel m_distantNumberLabel = null;
        public UILabel m_distantFracNumberLabel = null;

        private IGameInformation _gameInfo = null;

        private void Start()
        {
            InitializeEventClient();

            RegisterCallBackForEvent(OnReset, EMTBEventType.GAME_RESET);

            InitializeLabel();
        }

        private void InitializeLabel()
        {
            m_coinNumberLabel.text = "0";
            m_distantNumberLabel.text = "0";
            // The fraction label is zero-padded to two digits like the values written in Update.
            m_distantFracNumberLabel.text = "00";
        }

        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        private void OnReset()
        {
            m_coinNumberLabel.text = "0";
            m_distantNumberLabel.text = "0";
            m_distantFracNumberLabel.text = "00";
        }

        private void Update()
        {
            if (_gameInfo == null)
                return;

            if (_gameInfo.m_gameManagerState == GameManager.EState.RUN)
            {
                m_coinNumberLabel.text = _gameInfo.m_coinCount.ToString();
                // Rounds to hundredths and then splits, e.g. 7.253 becomes about 7.25, shown as
                // "7" and "25"; the "00" format pads one digit, so 0.05 shows "05".
                float roundDistance = Mathf.Round(_gameInfo.m_totalDistance * 100) * 0.01f;
                int intDistance = (int)roundDistance;
                int fracDistance = (int)((roundDistance - intDistance) * 100);
                m_distantNumberLabel.text = intDistance.ToString();
                m_distantFracNumberLabel.text = fracDistance.ToString("00");
            }
        }
    }
    
    /// <summary>
    /// A virtual thumbstick on the left half of the screen: it follows one finger, compares its x
    /// offset from the knob centre with screen-space bounds, and moves the knob toward the left or
    /// right arrow to match.
    /// </summary>
    public class ThumbstickHUD : MonoBehaviour
    {
        /// <summary>
        /// Snapshot of one finger's screen position and fingerId, kept between frames so the same
        /// finger is followed.
        /// </summary>
        private struct MouseOrTouch
        {
            public Vector2 m_pos;
            public int m_id;

            public MouseOrTouch(Vector3 position, int id)
            {
                m_pos = position;
                m_id = id;
            }
        }
        
        [SerializeField]
        private Color _pressedColor;
        [SerializeField]
        private Color _normalColor;
        [SerializeField]
        private UIWidget _innerCenterWidget = null;
        [SerializeField]
        private Transform _rightArrowTrans = null;
        [SerializeField]
        private Transform _leftArrowTrans = null;
        [SerializeField]
        private TweenColor _innerTweenColor = null;
        [SerializeField]
        private TweenPosition _innerTweenPosition = null;
        /// <summary>
        /// Scales the inner widget's bounds about their centre to set the dead zone, e.g. width 100
        /// at 0.8 leaves edges 40 pixels from the centre.
        /// </summary>
        [SerializeField]
        private float _activeInnerBoundPercent = 1f;

        private bool _enableInput;
        /// <summary>
        /// Null while no finger on the left half is being followed.
        /// </summary>
        private MouseOrTouch? _thumbTouch = null;

        /// <summary>
        /// Knob centre in screen pixels; the two bounds below are x offsets from it, taken at the
        /// scaled bounds' min and max.
        /// </summary>
        private Vector2 _innerPoint;
        private float _innerLeftBound;
        private float _innerRightBound;

        private bool _findTouchAfterReset = false;

        private EOffSetX _moveDirection;
        /// <summary>
        /// Every assignment calls TweenInnerPosition first, which does not restart a tween already
        /// heading to the same target.
        /// </summary>
        public EOffSetX m_moveDirection
        {
            get
            {
                return _moveDirection;
            }

            private set
            {
                TweenInnerPosition(value);
                _moveDirection = value;
            }
        }

        public Transform m_rightArrowTrans { get { return _rightArrowTrans; } }
        public Transform m_leftArrowTrans { get { return _leftArrowTrans; } }

        /// <summary>
        /// With input disabled, UpdateDirection returns early, so m_moveDirection keeps its last
        /// value while touch tracking and the hover colour still run.
        /// </summary>
        public void EnableInput(bool enable)
        {
            _enableInput = enable;
            Component[] components = gameObject.GetComponentsInChildren(typeof(UISprite));
            for(int i = 0; i < components.Length; ++i)
            {
                UISprite spr = components[i] as UISprite;
                spr.enabled = enable;
            }
        }

        /// <summary>
        /// Follows a known finger, but drops it once it moves onto the right half of the screen.
        /// </summary>
        private MouseOrTouch? FindTouchId(int id)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.fingerId == id)
                {
                    if (t.position.x < Screen.width * 0.5f)
                    {
                        return new MouseOrTouch(t.position, t.fingerId);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Picks the first touch on the left half, in Input's touch order.
        /// </summary>
        private MouseOrTouch? FindNewTouch()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.position.x < Screen.width * 0.5f)
                {
                    return new MouseOrTouch(t.position, t.fingerId);
                }
            }
            return null;
        }

        /// <summary>
        /// Called every frame, so the colour tween restarts from the current colour each frame and
        /// eases toward the target.
        /// </summary>
        private void OnHover(bool isOver)
        {
            if (isOver)
            {
                TweenInnerColor(0.5f, _pressedColor);
            }
            else
            {
                TweenInnerColor(0.5f, _normalColor);
            }
        }

        // Use this for initialization
        void Awake()
        {
            _thumbTouch = null;
            _enableInput = true;
        }

        IEnumerator Start()
        {
            // Wait for 1 frame because NGUI calculate the bound on start
            yield return null;
            // Bounds are computed only after a frame and its end, once NGUI has laid out the
            // widgets; m_moveDirection then starts at NONE, which also centres the knob.
            yield return new WaitForEndOfFrame();
            CalculateScreenInnerBound(out _innerPoint, out _innerLeftBound, out _innerRightBound);
            m_moveDirection = EOffSetX.NONE;
        }

        private void CalculateScreenInnerBound(out Vector2 innerPoint, out float innerLeftBound, out float innerRightBound)
        {
            Vector3 innerWorldPoint;
            Vector3 leftBoundWordPoint;
            Vector3 rightBoundWordPoint;
            CalculateWorldInnerBound(out innerWorldPoint, out leftBoundWordPoint, out rightBoundWordPoint);

            // The UI camera for this layer maps widget positions into the same pixel space as
            // Touch.position.
            UnityEngine.Camera uiCam = NGUITools.FindCameraForLayer(gameObject.layer);

            innerPoint = uiCam.WorldToScreenPoint(innerWorldPoint);
            innerLeftBound = uiCam.WorldToScreenPoint(leftBoundWordPoint).x - innerPoint.x;
            innerRightBound = uiCam.WorldToScreenPoint(rightBoundWordPoint).x - innerPoint.x;
        }

        private void CalculateWorldInnerBound(out Vector3 innerPoint, out Vector3 innerLeftPoint, out Vector3 innerRightPoint)
        {
            Transform innerTrans = _innerCenterWidget.cachedTransform;
            innerPoint = innerTrans.position;

            Bounds innerBound = NGUIMath.CalculateAbsoluteWidgetBounds(innerTrans);
            innerBound.size = _activeInnerBoundPercent * innerBound.size;

            innerLeftPoint = innerBound.min;
            // Both edge points take the centre's y, so only their x matters.
            innerLeftPoint.y = innerPoint.y;

            innerRightPoint = innerBound.max;
            innerRightPoint.y = innerPoint.y;
        }

        void OnDrawGizmosSelected()
        {
            if (_innerCenterWidget != null)
            {
                Vector3 innerPoint, innerLeftBound, innerRightBound;
                CalculateWorldInnerBound(out innerPoint, out innerLeftBound, out innerRightBound);

                Gizmos.color = Color.green;
                // Editor-only markers at the two dead-zone edges, six units tall.
                Gizmos.DrawLine(innerLeftBound + new Vector3(0, -3, 0), innerLeftBound + new Vector3(0, 3, 0));
                Gizmos.DrawLine(innerRightBound + new Vector3(0, -3, 0), innerRightBound + new Vector3(0, 3, 0));

                Gizmos.color = Color.white;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The touch is refreshed first so the direction uses this frame's position.
            UpdateTouch(ref _thumbTouch);
			UpdateDirection(_thumbTouch);
        }

        #region UpdateTouch

        private void UpdateTouch(ref MouseOrTouch? touch)
        {
            // With no finger tracked a new one is searched for; otherwise the same fingerId is
            // followed, and if it is lost a new search starts the next frame.
            if (touch == null)
            {
                touch = FindNewTouch();
            }
            else
            {
                //find by id
                touch = FindTouchId(touch.Value.m_id);
            }

			OnHover(touch != null);
        }

        #endregion

        #region UpdateDirection
        private void UpdateDirection(MouseOrTouch? touch)
        {
            if (_enableInput == false)
                return;

            if (touch != null)
            {
                // E.g. centre x 200 with bounds -40 and +40: a touch at 250 gives 50, RIGHT; a
                // touch at 180 gives -20, NONE.
                Vector2 offSet = touch.Value.m_pos - _innerPoint;

                if (offSet.x > _innerRightBound)
                {
                    m_moveDirection = EOffSetX.RIGHT;
                }
                else if (offSet.x < _innerLeftBound)
                {
                    m_moveDirection = EOffSetX.LEFT;
                }
                else
                {
                    m_moveDirection = EOffSetX.NONE;
                }
            }
            else
            {
                m_moveDirection = EOffSetX.NONE;
            }
        }
        #endregion

        #region Thumb inner Tween

        private void TweenInnerColor(float duration, Color color)
        {
            // Starting from the current colour avoids a jump when the tween restarts.
            _innerTweenColor.from = _innerTweenColor.color;
            _innerTweenColor.to = color;
            _innerTweenColor.duration = duration;
            _innerTweenColor.Reset();
            _innerTweenColor.Play(true);
        }

        private void TweenInnerPosition(float duration, Vector3 target)
        {
            // The setter runs every frame, so skipping an unchanged target keeps the knob's
            // movement from restarting.
            if (_innerTweenPosition.to != target)
            {
                _innerTweenPosition.from = _innerTweenPosition.position;
                _innerTweenPosition.to = target;
                _innerTweenPosition.duration = duration;
                _innerTweenPosition.Reset();
                _innerTweenPosition.Play(true);
            }
        }

        private void TweenInnerPosition(EOffSetX direction)
        {
            if (direction == EOffSetX.NONE)
            {
                // NONE returns the knob to its local origin; LEFT and RIGHT move it to the arrow
                // positions over 0.25 seconds.
                TweenInnerPosition(0.25f, Vector3.zero);
            }
            else if(direction == EOffSetX.LEFT)
            {
                TweenInnerPosition(0.25f, _leftArrowTrans.localPosition);
            }
            else if(direction == EOffSetX.RIGHT)
            {
                TweenInnerPosition(0.25f, _rightArrowTrans.localPosition);
            }
        }

        #endregion

        #region Reset

        /// <summary>
        /// Snaps the visuals back at once, stops both tweens, and writes _moveDirection directly so
        /// the setter starts no tween; dropping the touch makes the next Update search for a new
        /// finger.
        /// </summary>
        public void Reset()
        {
            _innerTweenColor.color = _normalColor;
            _innerTweenPosition.position = Vector3.zero;
            _innerTweenColor.enabled = false;
            _innerTweenPosition.enabled = false;
            _moveDirection = EOffSetX.NONE;
            _thumbTouch = null;
        }

        #endregion
    }
}
