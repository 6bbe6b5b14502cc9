/*
 * Widens the energy bar for a larger maximum energy and keeps an end sprite on the foreground's
 * right edge. SetMaxEnergy scales the foreground and background x by one ratio, sets the
 * UISlider's full size to the new foreground size, moves the cap just past the new foreground end
 * and stretches the extension sprite to the width that was added.
 */
using UnityEngine;
using Fenrivel.Events;
namespace Fenrivel.HUD.WhilePlayHUD
{
	public class EnergyProgressBar : EventMonoBehavior 
	{
		[SerializeField]
		private UISprite _foregroundSprite;

		[SerializeField]
		private UISprite _backgroundSprite;

		[SerializeField]
		private UISprite _animateEndSprite;

		[SerializeField]
		private UISprite _barCapSprite;

		[SerializeField]
		private UISprite _extendBarSprite;

		void Start () 
		{
		}

		public void SetMaxEnergy(float maxEnergy)
		{
			UISlider uiSlider = gameObject.GetComponent(typeof(UISlider)) as UISlider;

			float original_foreground_scale_x = _foregroundSprite.transform.localScale.x;
			// Up to 90 energy the ratio is 1; each further 90 adds 0.5, capped at 2: 180 gives
			// 1.5, 270 or more gives 2.
			float expandRatio = Mathf.Max(0, (maxEnergy / 90) - 1) * 0.5f + 1.0f;
			expandRatio = Mathf.Min(2.0f, expandRatio);

			Vector3 newLocalScale = _foregroundSprite.transform.localScale;
			newLocalScale.x *= expandRatio;
			_foregroundSprite.transform.localScale = newLocalScale;
			uiSlider.fullSize = new Vector2(newLocalScale.x, newLocalScale.y);

			newLocalScale = _backgroundSprite.transform.localScale;
			newLocalScale.x *= expandRatio;
			_backgroundSprite.transform.localScale = newLocalScale;

			// Y and z are taken from the background's position; x is the foreground's end plus
			// half the cap's width.
			Vector3 newLocalPos = _backgroundSprite.transform.localPosition;
			newLocalPos.x = _foregroundSprite.transform.localPosition.x + _foregroundSprite.transform.localScale.x + (_barCapSprite.transform.localScale.x / 2.0f);
			_barCapSprite.transform.localPosition = newLocalPos;

			// Scale the bar extend sprite.
			Vector3 newLocalScaleExtendBar = _extendBarSprite.transform.localScale;
			newLocalScaleExtendBar.x = _foregroundSprite.transform.localScale.x - original_foreground_scale_x;
			_extendBarSprite.transform.localScale = newLocalScaleExtendBar;
		}
		
		// Update is called once per frame
		void Update () 
		{
			Vector3 _pos = _animateEndSprite.transform.localPosition;
			_pos.x =_foregroundSprite.transform.localPosition.x + _foregroundSprite.transform.localScale.x - _animateEndSprite.transform.localScale.x/5;
			
			_animateEndSprite.transform.localPosition = _pos;
		}
	}
}
