/*
 * Shows a redeemed item's name and icon, and closes when OK is pressed.
 */
using UnityEngine;

namespace Fenrivel.HUD.RedeemCode
{
	public class RedeemItemPopUp : Popup 
	{
		[SerializeField]
		private UISprite _itemIcon;
		[SerializeField]
		private UILabel _itemName;
		[SerializeField]
		private ButtonCallBack _okButtonCallback;

		/// <summary>
		/// Subscribed here because Initialize's guard runs OnInitialize only once.
		/// </summary>
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			this._okButtonCallback.m_OnClick += this.OnButtonClick;
		}
		public override void Setting (params object[] setting)
		{
			// Expects the item name at index 0 and the sprite name at index 1.
			string itemName = setting[0] as string;
			string spriteName = setting[1] as string;

			this._itemIcon.spriteName = spriteName;
			this._itemName.text = itemName;
			this._itemIcon.MakePixelPerfect();
		}

		void OnButtonClick()
		{
			this.Hide();
		}
	}
}
