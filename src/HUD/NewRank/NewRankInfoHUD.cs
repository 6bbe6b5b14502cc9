/*
 * Shows the panel for a newly reached rank. Setting fills in the name, the surpassed count and the
 * rank with its English ordinal suffix, and Show reveals the panel. Awake hides the panel and both
 * buttons, so Setting is expected before Show. Show activates the buttons, scales them up from
 * zero along the shared curve and fades the panel in over one second. Listeners subscribe through
 * the two events, which hand their handlers straight to the buttons' own press delegates.
 */
namespace Fenrivel.HUD.NewRank {
	using UnityEngine;
	using System;

	public class NewRankInfoHUD : MonoBehaviour {
		[SerializeField] private ButtonCallBack _nextButton;
		[SerializeField] private ButtonCallBack _bragButton;
		[SerializeField] private UILabel _nameLabel;
		[SerializeField] private UILabel _surpassedNumber;
		[SerializeField] private UILabel _rankNumber;
		[SerializeField] private UILabel _rankOrder;
		[SerializeField] private UIPanel _rankPanel;
		[SerializeField] private AnimationCurve _curve;
		[SerializeField] private int _nameLength = 20;

		/// <summary>
		/// Adding or removing a handler goes straight to the button's m_OnPress, so _nextButton
		/// must already be assigned.
		/// </summary>
		public event Action<bool> me_NextButtonPress
		{
			add { this._nextButton.m_OnPress += value; }
			remove { this._nextButton.m_OnPress -= value; }
		}

		public event Action<bool> me_BragButtonPress
		{
			add { this._bragButton.m_OnPress += value; }
			remove { this._bragButton.m_OnPress -= value; }
		}

		private void Awake()
		{
			this._rankPanel.alpha = 0.0f;

			this._nextButton.gameObject.SetActive(false);
			this._bragButton.gameObject.SetActive(false);
		}

		public void Setting(Fenrivel.Facebook.FBScoreObj score, int surpassNumber)
		{
			string displayName = score.m_userAsciiName;
			// A name longer than _nameLength keeps its first _nameLength characters plus "...".
			// With the default 20, a 25-character name shows 20 characters and then the ellipsis.
			if(displayName.Length > this._nameLength)
			{
				displayName = displayName.Substring(0, this._nameLength) + "...";
			}

			this._nameLabel.text = displayName;
			this._surpassedNumber.text = surpassNumber.ToString();
			this._rankNumber.text = score.m_rank.ToString();

			int lastDigit = score.m_rank % 10;
			int lastTwoDigits = score.m_rank % 100;
			// Endings 11 to 13 are checked first so that 111 reads "111th" rather than "111st".
			// Otherwise the last digit picks the suffix, so 22 gives "nd".
			if(lastTwoDigits >= 11 && lastTwoDigits <= 13)
			{
				this._rankOrder.text = "th";
			}
			else if(lastDigit == 1)
			{
				this._rankOrder.text = "st";
			}
			else if(lastDigit == 2)
			{
				this._rankOrder.text = "nd";
			}
			else if(lastDigit == 3)
			{
				this._rankOrder.text = "rd";
			}
			else
			{
				this._rankOrder.text = "th";
			}
		}

		public void Show()
		{
			this._nextButton.gameObject.SetActive(true);
			this._bragButton.gameObject.SetActive(true);
			TweenScale bragScale = TweenScale.Begin(this._bragButton.gameObject, 1.0f, Vector3.one);
			// Setting from to zero makes the button grow from nothing even if it was already at
			// full size.
			bragScale.from = Vector3.zero;
			bragScale.to = Vector3.one;
			bragScale.animationCurve = this._curve;

			bragScale = TweenScale.Begin(this._nextButton.gameObject, 1.0f, Vector3.one);
			bragScale.from = Vector3.zero;
			bragScale.to = Vector3.one;
			bragScale.animationCurve = this._curve;

			TweenAlpha.Begin(this._rankPanel.gameObject, 1.0f, 1.0f);
		}
	}
}
