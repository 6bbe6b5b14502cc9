/*
 * Drives one touchable point of the gesture HUD. Its sprite name, its tint and a TweenScale on the
 * same object show whether the point is idle, activated, succeeded or failed. The HUD activates
 * points through PlayAnimation. Each frame, Update reports the point to m_gestureHUD once, the
 * first time an activated point is hovered while GestureHUD.IS_TOUCH holds. StopAnimation clears
 * m_isPlayingAnimation, after which UpdateAnimation turns a repeating tween into a one-shot run
 * back toward its start. Reset restores the tween target and scale captured in Awake.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
	public class GesturePoint : MonoBehaviour 
	{
		public Transform m_cachTransform { get; private set; }  // For Faster Access
		public string m_selectSpriteName;   // On Touch
		public string m_defaultSpriteName;  // On Touch
		private bool _alreadyEnter;
		public bool m_alreadyEnter
		{
			get { return _alreadyEnter; }
			// Swaps between the select and default sprite names only when the value changes, so
			// repeated writes every frame leave the sprite alone.
			private set 
			{ 
				if(_alreadyEnter != value)
				{
					UpdateSprite(value);
				}
				
				_alreadyEnter = value; 
			}
		}
		private UISprite _uiSprite;
		private TweenScale _uiTweenScale;
		private bool _hasBeenActivated;
		[HideInInspector] public int m_ID;
		private Vector3 _defaultToSize;
		private Vector3 _defaultScaleSize;
		public bool m_isPlayingAnimation { get; private set; }
		public GestureHUD m_gestureHUD { get; set; }

		private void ChangeToDarkDeactivatedButton()
		{
			_uiSprite.spriteName = "combo";	
			_uiSprite.color = new Color(0.25f, 0.25f, 0.25f);
		}
		
		private void ChangeToAdvanceActivatedButton()
		{
			_uiSprite.spriteName = "combo";
			_uiSprite.color = new Color(0.25f, 0.25f, 0.25f);
			// The advance path sets a fixed 64 by 64 scale instead of running the tween.
			gameObject.transform.localScale = new Vector3(64f, 64f, 1f);
			_hasBeenActivated = true;
		}
		
		private void ChangeToActivatedButton()
		{
			_uiSprite.spriteName = "comboSelect";
			_uiSprite.color = new Color(1f, 1f, 1f);
			_hasBeenActivated = true;
		}
		
		private void ChangeToBrightDeactivatedButton()
		{
			_uiSprite.spriteName = "combo";	
			_uiSprite.color = new Color(0, 0.8f, 1f);
		}
		
		public void PlayAnimation(bool advanceMode = false)
		{
			m_isPlayingAnimation = true;
			if(advanceMode)
			{
				ChangeToAdvanceActivatedButton();
			}
			else
			{
				_uiTweenScale.style = UITweener.Style.PingPong;
				
				// The target is the tween's start scale enlarged by half with z kept at 1; for
				// example, from (64, 64, 1) gives to (96, 96, 1).
				Vector3 toScale = _uiTweenScale.from;
				toScale *= 1.5f;
				toScale.z = 1.0f;
				_uiTweenScale.to = toScale;
				
				_uiTweenScale.Play(true);
				
				ChangeToActivatedButton();
			}
		}
		
		/// <summary>
		/// Does not set m_isPlayingAnimation, so unless it is already true, the next
		/// UpdateAnimation switches this ping-pong to Once and winds it back.
		/// </summary>
		public void PlaySuccessAnimation()
		{
			_uiTweenScale.style = UITweener.Style.PingPong;
			_uiTweenScale.method = UITweener.Method.EaseOut;
			_uiTweenScale.duration = 0.25f;
			
			Vector3 toScale = _uiTweenScale.from;
			_uiTweenScale.to = toScale * 1.5f;
			
			_uiTweenScale.Play(true);
			
			_uiSprite.spriteName = "combo";
			_uiSprite.color = new Color(0, 0.8f, 0.0f);
		}
		
		public void PlayFailAnimation()
		{
			_uiTweenScale.style = UITweener.Style.Loop;
			_uiTweenScale.method = UITweener.Method.EaseInOut;
			_uiTweenScale.Play(true);
			
			_uiSprite.spriteName = "combo";	
			_uiSprite.color = new Color(0.8f, 0.0f, 0.0f);
		}
		
		public void StopAnimation()
		{
			m_isPlayingAnimation = false;
			ChangeToBrightDeactivatedButton();
		}
		
		public void Reset()
		{
			// A zero vector counts as never captured and leaves the current target in place.
			if(_defaultToSize.sqrMagnitude > 0)
			{
				_uiTweenScale.to = _defaultToSize;
			}
			
			_hasBeenActivated = false;
			_uiTweenScale.enabled = false;
			
			ChangeToDarkDeactivatedButton();
			
			_uiTweenScale.Reset();
			
			_uiSprite.transform.localScale = _defaultScaleSize;
		}
		
		/// <summary>
		/// Needs a UISprite and a TweenScale on the same object. The tween target and the object's
		/// scale are captured here, before any animation changes them, so Reset can restore them.
		/// </summary>
		private void Awake()
		{
			_uiSprite = GetComponent(typeof(UISprite)) as UISprite;
			_uiSprite.spriteName = m_defaultSpriteName;
			
			m_cachTransform = transform;
			
			_uiTweenScale = GetComponent(typeof(TweenScale)) as TweenScale;
			
			_defaultToSize = _uiTweenScale.to;
			_defaultScaleSize = transform.localScale;
		}

		private void UpdateSprite(bool selectSprite)
		{
			if(selectSprite)
			{
				_uiSprite.spriteName = m_selectSpriteName;
			}
			else
			{
				_uiSprite.spriteName = m_defaultSpriteName;
			}
		}

		private void OnDisable() 
		{
			// Clearing both flags means a re-enabled point must be activated again before it can
			// report a hover.
			m_alreadyEnter = false;
			_hasBeenActivated = false;
		}

		private void UpdateAnimation()
		{
			// A tween still enabled after StopAnimation is switched to Once; if it is moving
			// forward, Toggle reverses it so it plays back to its start scale and stops.
			if(_uiTweenScale.enabled == true && m_isPlayingAnimation == false)
			{
				if(_uiTweenScale.style != UITweener.Style.Once)
				{
					_uiTweenScale.style = UITweener.Style.Once;
					if(_uiTweenScale.direction == AnimationOrTween.Direction.Forward)
					{
						_uiTweenScale.Toggle();
					}
				}
			}
		}
		
		private void Update()
		{
			UpdateAnimation();
			
			// Without a touch, the entered flag is cleared every frame, so the next touch can
			// report this point again.
			if(GestureHUD.IS_TOUCH == false)
			{
				m_alreadyEnter = false;
				return;
			}
			
			// Reports only once per entry, since m_alreadyEnter stays true until the touch ends or
			// the object is disabled; m_gestureHUD must be assigned by then.
			if(_hasBeenActivated)
			{
				if(m_alreadyEnter == false)
				{
					if(UICamera.hoveredObject == gameObject)
					{
						m_alreadyEnter = true;
						m_gestureHUD.OnGesturePointSelect(m_ID);
					}
				}
			}
		}
	}
}
