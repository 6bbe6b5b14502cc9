/*
 * Builds a scene with three popups under one PopupManager. It checks that a shown review popup
 * replaces a Facebook message popup and holds back later requests until it hides.
 */
using System;
using UnityEngine;
using UnityEngine.Internal;
using Fenrivel.Host;
using Fenrivel.HUD;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.GameReview;
using Xunit;

namespace Fenrivel.Tests
{
	public class PopupQueueTests : World
	{
		[Fact]
		public void WhileABlockingPopupIsShownTheLastRequestWaitsAndShowsWhenItHides()
		{
			SceneBuilder scene = new SceneBuilder(new Type[0]);
			PopupManager manager = scene.Popups(typeof(GameReviewPopup), typeof(FacebookMessagePopup), typeof(DialogPopUp));
			scene.Build();

			manager.ShowPopup(typeof(FacebookMessagePopup));
			Engine.Run(1f);
			GameReviewPopup review = (GameReviewPopup)manager.ShowPopup(typeof(GameReviewPopup));
			bool reminded = false;
			review.Setting(() => { }, () => reminded = true, () => { });
			Engine.Run(1f);
			Assert.False(manager.IsShow(typeof(FacebookMessagePopup)));
			Assert.True(review.m_show);

			// Neither request made while the review shows replaces it, and the dialog stays
			// inactive.
			manager.ShowPopup(typeof(FacebookMessagePopup));
			Popup dialog = manager.ShowPopup(typeof(DialogPopUp));
			Engine.Run(1f);
			Assert.Equal(typeof(GameReviewPopup), manager.m_currentShowPopupType);
			Assert.False(dialog.gameObject.activeSelf);

			// Hiding the review through its remind button calls its second callback and shows the
			// dialog, the last request, at full scale; the earlier message popup never shows.
			Assert.True(UICamera.Tap(scene.Find("GameReviewPopup/_remindCallback")));
			Engine.Run(1f);
			Assert.True(reminded);
			Assert.False(review.gameObject.activeSelf);
			Assert.True(dialog.m_show);
			Assert.Equal(Vector3.one, dialog.transform.localScale);
			Assert.False(manager.IsShow(typeof(FacebookMessagePopup)));
		}
	}
}
