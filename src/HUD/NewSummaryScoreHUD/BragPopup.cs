/*
 * A popup that shows a score card and then posts a screenshot of it to Facebook. Setting fills the
 * labels and keeps the Facebook manager for later. Show scales the model in along with the popup.
 * When the popup's scale tween finishes while showing, a coroutine waits, posts the screenshot,
 * plays a flash with a shutter sound and hides the popup at once two seconds later. When the tween
 * finishes while hiding, the model and flash go back to hidden.
 */
namespace Fenrivel.HUD.NewSummaryScoreHUD {
	using UnityEngine;
	using System.Collections;
	
	public class BragPopup : Popup {
		[SerializeField] private UITexture _profilePicture;
		[SerializeField] private UILabel _scoreNumberLabel;
		[SerializeField] private UILabel _xpNumberLabel;
		[SerializeField] private UILabel _coinNumberLabel;
		[SerializeField] private UILabel _nameLabel;
		[SerializeField] private UILabel _rankNumberLabel;
		[SerializeField] private UILabel _rankOrderLabel;
		[SerializeField] private TweenScale _modelTween;
		[SerializeField] private TweenAlpha _flashTween;
		[SerializeField] private int _nameLength = 12;
		[SerializeField] private float _delayAfterShow = 1.0f;

		private Fenrivel.Facebook.FacebookManager _fbManager;

	    protected override void Start()
	    {
			base.Start();

	    }

		protected override void OnInitialize()
		{
			base.OnInitialize();

			// This starts the model and flash hidden, the same state restored after a hide tween.
			this._modelTween.scale = Vector3.zero;
			this._modelTween.enabled = false;
			this._modelTween.gameObject.SetActive(false);
			this._flashTween.gameObject.SetActive(false);
		}
		
		public void Setting(Fenrivel.Facebook.FacebookManager fbManager, Texture2D profilePicture, int score, int xp, int coin, int rank, string name)
		{
			this._profilePicture.mainTexture = profilePicture;
			// The "#,0" format groups thousands, so under an English culture 1234567 shows as
			// 1,234,567.
			this._scoreNumberLabel.text = score.ToString("#,0");
			this._xpNumberLabel.text = xp.ToString("#,0");
			this._coinNumberLabel.text = coin.ToString("#,0");

			string displayName;
			// Names longer than _nameLength, 12 by default, are cut and given "..." on the end.
			if(name.Length > this._nameLength)
			{
				displayName = name.Substring(0, this._nameLength) + "...";
			}
			else
			{
				displayName = name;
			}

			this._nameLabel.text = displayName;
			this._rankNumberLabel.text = rank.ToString();

			int lastDigit = rank % 10;
			int lastTwoDigits = rank % 100;
			// Endings 11 to 13 take "th" before the last digit is looked at, so 112 reads "112th".
			if(lastTwoDigits >= 11 && lastTwoDigits <= 13)
			{
				this._rankOrderLabel.text = "th";
			}
			else if(lastDigit == 1)
			{
				this._rankOrderLabel.text = "st";
			}
			else if(lastDigit == 2)
			{
				this._rankOrderLabel.text = "nd";
			}
			else if(lastDigit == 3)
			{
				this._rankOrderLabel.text = "rd";
			}
			else
			{
				this._rankOrderLabel.text = "th";
			}
			// BragToFacebook uses this manager, so Setting has to run before the show tween
			// finishes.
			this._fbManager = fbManager;
		}

		protected override void OnTweenScalePopupFinish (UITweener tweener)
		{
			base.OnTweenScalePopupFinish(tweener);

			if(this.m_show)
			{
				StartCoroutine(this.BragToFacebook());
			}
			else
			{
				this._modelTween.scale = Vector3.zero;
				this._modelTween.enabled = false;
				this._modelTween.gameObject.SetActive(false);
				this._flashTween.gameObject.SetActive(false);
			}
		}

		public override void Show ()
		{
			this._modelTween.gameObject.SetActive(true);
			this._modelTween.Reset();
			// The model uses the popup's own tween duration so both grow together.
			this._modelTween.duration = this.m_tweenDuration;
			this._modelTween.Play(true);

			base.Show();
		}

		public override void Hide (bool isScaleToZeroImmediately)
		{
			// An immediate hide zeroes and deactivates the model. Otherwise the model's scale
			// tween plays in reverse.
			if(isScaleToZeroImmediately)
			{
				this._modelTween.scale = Vector3.zero;
				this._modelTween.gameObject.SetActive(false);
			}
			else
			{
				this._modelTween.Play(false);
			}
			
			base.Hide (isScaleToZeroImmediately);
		}

		private IEnumerator BragToFacebook()
		{
			yield return new WaitForSeconds(this._delayAfterShow);
			// Waiting for the end of the frame lets the card finish rendering before the
			// screenshot is posted.
			yield return new WaitForEndOfFrame();
			this._fbManager.PostScreenshot();
			StartCoroutine(this.DoingFlash());
		}

		/// <summary>
		/// Shows a message popup for the given key, waiting delay seconds first when delay is
		/// positive.
		/// </summary>
		private IEnumerator ShowPopup(string localizeKey, float delay)
		{
			if(delay > 0.0f)
			{
				yield return new WaitForSeconds(delay);
			}
			this.pm_popUpManager.ShowPopup(typeof(MessagePopUp), localizeKey);
		}

		private IEnumerator DoingFlash()
		{
			this._flashTween.gameObject.SetActive(true);
			this._flashTween.Reset();
			this._flashTween.Play(true);

			GameObject uiAudioManagerGO = GameObject.Find("UIAudioManager");
			// The shutter sound plays only if a GameObject named UIAudioManager exists.
			if(uiAudioManagerGO != null)
			{
				Audios.UIAudioManager ui = uiAudioManagerGO.GetComponent(typeof(Audios.UIAudioManager)) as Audios.UIAudioManager;
				ui.PlayUISound(Audios.UIAudioManager.ESoundType.EST_SHUTTER);
			}
						
			yield return new WaitForSeconds(2.0f);
			// Hide(true) skips the reverse tween and removes the card at once.
			this.Hide(true);
		}
	}
}
