/*
 * Plays a drop animation on its own object: it scales from _startDropScale to _endDropScale along
 * a curve while fading alpha from 0 to 1. It raises me_onExplosion once the scale tween's factor
 * reaches the configured normalized time. DropExplosion arms a flag, and Update polls the tween
 * and clears the flag after a single call.
 */
namespace Fenrivel.HUD.NewRank {
	using UnityEngine;
	using System;

	public class PlayerRankExplosionDrop : MonoBehaviour {
		[SerializeField] private float _scaleDuration = 2.0f;
		[SerializeField] private float _alphaDuration = 1.0f;
		[SerializeField] private AnimationCurve _dropScaleCurve;
		[SerializeField] private Vector3 _startDropScale;
		[SerializeField] private Vector3 _endDropScale;
		[SerializeField] private float _normalizeTimeExplosionEventCall = 1.0f;

		private bool _callEvent;

		private TweenScale _ts;
		public Action me_onExplosion;

		public void DropExplosion()
		{
			this._callEvent = true;
			this._ts = TweenScale.Begin(this.gameObject, this._scaleDuration, this._endDropScale);
			this._ts.from = this._startDropScale;
			this._ts.to = this._endDropScale;
			this._ts.animationCurve = this._dropScaleCurve;

			TweenAlpha tw = TweenAlpha.Begin(this.gameObject, this._alphaDuration, 1.0f);
			tw.from = 0.0f;
			tw.to = 1.0f;
		}

		private void Update()
		{
			// With the default of 1.0 the event fires when the scale tween ends. If no listener is
			// attached yet, the flag stays armed and the event fires on the first frame one
			// appears.
			if(this._callEvent && this.me_onExplosion != null && this._ts.tweenFactor >= this._normalizeTimeExplosionEventCall)
			{
				this._callEvent = false;
				this.me_onExplosion();
			}
		}
	}
}
