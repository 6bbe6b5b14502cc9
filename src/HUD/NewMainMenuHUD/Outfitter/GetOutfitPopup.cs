/*
 * Shows a newly obtained item with its icon and description, and hides it automatically after a
 * set time. Setting stores the duration, fills the label and icon, and clears the finished flag.
 * Show plays a sound if a "UIAudioManager" object exists. The countdown in Update starts only
 * after the show tween has finished.
 */
using Fenrivel.Audios;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class GetOutfitPopup : Popup
	{
		[SerializeField]
		private UITexture _icon;
		[SerializeField]
		private UILabel _itemDesc;

		/// <summary>
		/// A value of zero or less means the popup never hides itself.
		/// </summary>
		private float _duration;

		private bool _finishShowing;

		protected override void OnInitialize ()
		{
			base.OnInitialize ();
		}

		public void Setting(Texture2D icon, string itemDesc, float duration)
		{
			_duration = duration;
			_itemDesc.text = itemDesc;
			_icon.mainTexture = icon;
			_icon.MakePixelPerfect();
			// Icons whose texture name contains "bike" are enlarged to 1.5 times their
			// pixel-perfect size. MakePixelPerfect runs first so that the scaling starts from the
			// texture's own size.
			if(icon.name.LastIndexOf("bike") >= 0)
			{
				_icon.MakePixelPerfect();
				Vector3 scale = _icon.transform.localScale;
				scale.x *= 1.5f;
				scale.y *= 1.5f;
				_icon.transform.localScale = scale;
			}
			else
			{
				_icon.MakePixelPerfect();
			}
			_finishShowing = false;
		}

		protected override void OnTweenScalePopupFinish (UITweener tweener)
		{
			base.OnTweenScalePopupFinish (tweener);

			// The countdown runs only after the opening tween has finished. The closing tween
			// turns it off again.
			if(m_show)
			{
				_finishShowing = true;
			}
			else
			{
				_finishShowing = false;
			}
		}

		public override void Show ()
		{
			base.Show ();

			//Sound Effect
			GameObject uiAudioManagerObj = GameObject.Find("UIAudioManager");
			if(uiAudioManagerObj != null)
			{
				UIAudioManager uiAudioManager = uiAudioManagerObj.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
				uiAudioManager.PlayUISound(UIAudioManager.ESoundType.EST_DISPLAY_NEW_ITEM);
			}
		}

		private void Update()
		{
			// Counts down in seconds from the moment the popup is fully shown, then calls Hide
			// once.
			if(_finishShowing && _duration > 0)
			{
				_duration -= Time.deltaTime;
				if(_duration <= 0f)
				{
					Hide();
				}
			}
		}
	}
}
