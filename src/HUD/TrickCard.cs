/*
 * Shows one trick as a card. SetGesturePattern fills in the name, description, icon and rank
 * artwork, and draws the gesture as line sprites between point sprites with an arrow at the end.
 * ShowBack, RevealCard and the move tweens animate the card. A pattern handed over before Start is
 * only stored, and Start applies it; a debug trick set in the inspector overrides it. Clicking the
 * card's back reports the trick through m_onSelectCardCallback, and the end of the move-to-center
 * scale tween reports the card through m_finishedTween, so both delegates must be assigned before
 * those events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.GameLocalization;
using Fenrivel.Factory;
using Fenrivel.Trick;
namespace Fenrivel.HUD
{
	public class TrickCard : MonoBehaviour 
	{
		#region Variable
	    [SerializeField]
	    private GameObject   _frontCard;
	    [SerializeField]
	    private UISprite _frontCardSprite;
	    [SerializeField]
	    private UISprite _backCardSprite;
		[SerializeField]
		private UITexture _trickIcon;
	    [SerializeField]
	    private UILabel _trickName;
	    [SerializeField]
	    private UILabel _trickDesc;
		[SerializeField]
		private ButtonCallBack _backCardButtonCallback;
	    [SerializeField]
	    private string  _basicCardFrontSpriteName;
	    [SerializeField]
	    private string  _basicCardBackSpriteName;
	    [SerializeField]
	    private string  _advanceCardFrontSpriteName;
	    [SerializeField]
	    private string  _advanceCardBackSpriteName;
        [SerializeField]
        UISprite[]  _trickPoints;
	    [SerializeField]
	    private GameObject  _patternParent;
	    [SerializeField]
	    private ETrick  _debugTrick = ETrick.NONE;


	    private UISprite _trickArrow;
	    private int _originalDept;
	    private Vector3 _originalPosition;
	    private Vector3 _originalScale;
	    private GesturePattern _pattern;
	    /// <summary>
	    /// Line sprites reused across calls, grown or trimmed to one fewer than the number of
	    /// points in the pattern.
	    /// </summary>
	    private List<UISprite> _trickLinePool = new List<UISprite>();

		#endregion
		#region public variable member
		public ETrick  m_trick{ get; private set; }
		public ETrickRank  m_rank{ get; private set; }

	    public System.Action<ETrick> m_onSelectCardCallback;
		#endregion

		private bool _start = false;
	    public void SetGesturePattern(GesturePattern pattern)
	    {
	        _pattern = pattern;
	        // Before Start has run, the pattern is only stored; Start applies it later.
	        if (!_start)
	        {
	            return;
	        }
	        _trickIcon.mainTexture = pattern.m_icon;
	        if (pattern.name != string.Empty)
	        {
	            _trickName.text = GameLocalizationManager.GetTranslateText(pattern.name);
	        }
	        if (pattern.name != string.Empty)
	        {
	            // The description key's text is used as a format string whose only placeholder
	            // receives the pattern's skill bonus value.
	            _trickDesc.text =
                    GameLocalizationManager.GetTranslateText(pattern._descriptionKey);

	            _trickDesc.text = string.Format(_trickDesc.text, pattern.m_skillBonus.m_value);

	        }
	        m_trick = pattern.m_trick;
	        m_rank = pattern.m_trickRank;

	        // Ranks other than BASIC and ADVANCE keep the card sprites already set.
	        if (pattern.m_trickRank == ETrickRank.BASIC)
	        {
	            _backCardSprite.spriteName = _basicCardBackSpriteName;
	            _frontCardSprite.spriteName = _basicCardFrontSpriteName;
	        }
	        else if (pattern.m_trickRank == ETrickRank.ADVANCE)
	        {
	            _backCardSprite.spriteName = _advanceCardBackSpriteName;
	            _frontCardSprite.spriteName = _advanceCardFrontSpriteName;
	        }

	        // generate pattern
            if (pattern != null && pattern.m_patterns != null)
            {
                // n points need n-1 lines; a pattern of three indices needs 2 lines, so missing
                // sprites are created at depth 6 and surplus ones are destroyed from the end.
                int patternSize = pattern.m_patterns.Length - 1;
                for (int i = _trickLinePool.Count; i < patternSize; ++i)
                {
					var trickLine = NGUITools.AddSprite(_patternParent, _frontCardSprite.atlas, "card_pattern_line");
					trickLine.depth = 6;
					trickLine.MakePixelPerfect();
					_trickLinePool.Add(trickLine);
                }
                for (int i = _trickLinePool.Count; i > patternSize; --i)
                {
                    UISprite trickLine = _trickLinePool[_trickLinePool.Count - 1];
                    NGUITools.Destroy(trickLine.gameObject);
                    _trickLinePool.Remove(trickLine);
                }
                int k = 0;
                Quaternion trickArrowQuaternion = new Quaternion();
                Vector3 trickArrowPos = Vector3.zero;
                for (int i = 1; i < pattern.m_patterns.Length; ++i)
                {
                    // k trails i by one, so each line joins point m_patterns[i-1] to point
                    // m_patterns[i].
                    int secondPatternIndex = pattern.m_patterns[k];
                    int firstPatternIndex = pattern.m_patterns[i];
                    UISprite trickLine = _trickLinePool[k];
                    UISprite secondTrickPoint = _trickPoints[secondPatternIndex];
                    UISprite firstTrickPoint = _trickPoints[firstPatternIndex];
                    trickArrowPos = firstTrickPoint.transform.position;
                    Vector3 dirV3 = (firstTrickPoint.transform.position - secondTrickPoint.transform.position).normalized;
                    // Vector3.Angle gives an unsigned 0 to 180 degrees measured from up; the sign
                    // comes from the dot product below.
                    float angle = Vector3.Angle(Vector3.up, dirV3);
                    float dotResult = Vector3.Dot(dirV3, Vector3.right);
                    if (dotResult <= 0.0f)
                    {
                        // flip angle when the direction does not point right
                        angle = -angle;
                    }
                    // Rotating about Vector3.back by the signed angle turns local up onto the
                    // direction: a rightward step gives 90 degrees, mapping up to (1,0,0), and a
                    // leftward step gives -90.
                    trickArrowQuaternion = Quaternion.AngleAxis(angle, Vector3.back);
                    trickLine.transform.localRotation = trickArrowQuaternion;
                    Vector3 secondTrickPointLocalPos = secondTrickPoint.transform.localPosition;
                    Vector3 firstTrickPointLocalPos = firstTrickPoint.transform.localPosition;
                    // The line sits at the midpoint of its two points in local space; points at
                    // (0,0) and (100,0) put it at (50,0).
                    Vector3 linePosDir = (firstTrickPointLocalPos - secondTrickPointLocalPos) / 2.0f;
                    Vector3 trickLinePos = secondTrickPointLocalPos + linePosDir;
                    trickLine.transform.localPosition = trickLinePos;
                    ++k;
                }
                // The arrow is created once and reused; it takes the last segment's rotation and
                // sits on the final point in world space.
                if (_trickArrow == null)
                {
                    _trickArrow = NGUITools.AddSprite(_patternParent, _frontCardSprite.atlas, "card_pattern_arrow");
                    _trickArrow.depth = 6;
	                _trickArrow.MakePixelPerfect();                
                }
                _trickArrow.transform.localRotation = trickArrowQuaternion;
                _trickArrow.transform.position = trickArrowPos;
            }
	    }


		public void ShowBack()
		{
            _frontCard.SetActive(false);
		    _backCardSprite.gameObject.SetActive(true);
		}

		public void RevealCard()
		{
            _frontCard.gameObject.SetActive(true);
		    // The front card starts with zero x and z scale, and its TweenScale plays forward
		    // together with the back card's tween.
		    _frontCard.transform.localScale = new Vector3(0, 1, 0);
		    TweenScale ts = _frontCard.gameObject.GetComponent(typeof(TweenScale)) as TweenScale;
            ts.Play(true);

            TweenScale backCardTweenScale = _backCardSprite.gameObject.GetComponent(typeof (TweenScale)) as TweenScale;
            backCardTweenScale.Play(true);
		}

		public System.Action<TrickCard> m_finishedTween;
	    public void BeginMoveToCenter()
	    {
	        // Post-increment: the old back depth is stored and the depth is raised by one, and
	        // EndMoveBackToOriginal restores the stored value.
	        _originalDept = _backCardSprite.depth++;
	        _originalPosition = gameObject.transform.localPosition;
	        _originalScale = gameObject.transform.localScale;
	        // Both tweens take 0.25 seconds, moving to unit scale and local position (300,-140,0);
	        // only the scale tween's finish triggers m_finishedTween.
	        TweenScale tweenScale = TweenScale.Begin(gameObject, .25f, new Vector3(1, 1, 1));
	        TweenPosition.Begin(gameObject, .25f, new Vector3(300, -140, 0));
	        tweenScale.onFinished += OnTweenFinished;
	    }

	    public void EndMoveBackToOriginal()
	    {
	        _backCardSprite.depth = _originalDept;
	        // Returns to the position and scale saved by BeginMoveToCenter, so it only makes sense
	        // after that call.
	        TweenScale.Begin(gameObject, .25f, _originalScale);
	        TweenPosition.Begin(gameObject, .25f, _originalPosition);
	    }

	    public void FlipCard()
	    {
	        
	    }
		#region Unity Function
		void Start () 
		{
			_start = true;
			_backCardButtonCallback.m_OnClick += OnBackCardClick;
			// A debug trick set in the inspector takes precedence over a stored pattern; the
			// lookup is skipped if the manager or the pattern is missing.
			if (_debugTrick != ETrick.NONE)
			{
	            TrickDataManager trickDataManager = ApplicationFactory.GetTrickDataManager();
	            if (trickDataManager != null)
	            {
	                GesturePattern pattern = trickDataManager.GetGesturePattern(_debugTrick);
	                if (pattern)
	                {
	                    SetGesturePattern(pattern);
	                }
	            }
			}
	        else if (_pattern != null)
	        {
	            SetGesturePattern(_pattern);
	        }
		}
		#endregion

		#region Button Callback
		private void OnBackCardClick()
		{
	        m_onSelectCardCallback(m_trick);
		}
		#endregion

		#region UIAnimation Callback
	    void OnTweenFinished(UITweener tweener)
	    {
	        m_finishedTween(this);
	    }
		#endregion
	}
}
