/*
 * Runs a timed invincibility that enables the invincible renderer and announces its start and end
 * with INVINCIBLE_EFFECT_ON and INVINCIBLE_EFFECT_OFF events. It keeps the parent object from
 * OnApply, plus the body collider and fast-forward renderer, so that OnDeapply can build a
 * PassThroughEffect and apply it through the same manager. The countdown uses scaled time, and in
 * the last two seconds a global shader alpha blinks.
 */
using UnityEngine;
using System.Collections.Generic;

using Fenrivel.Events;
using Fenrivel.Items;

namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// Timed invincibility: only the wheels move to the invincible layer, and running out hands over
	/// to a three-second pass-through period; a clear (Reset, DeapplyAllGameEffects) does not.
	/// </summary>
	public class InvincibleEffect : PositiveGameEffectBase
	{

		private readonly string PLAYER_WHEEL_LAYER_STR = "WheelMeshCollider";
		private readonly string PLAYER_INVINCIBLE_STR = "InvinciblePlayer";
		private readonly string ALPHA_MOD_STR = "_InvincibleAlphaMod";

		private Collider _playerCollider;
		private Collider _frontWheelCollider;
		private Collider _rearWheelCollider;
		private PlayerInvincibleRenderer _invincibleRenderer;
		private PlayerFastForwardRenderer _fastForwardRenderer;

		private float _currentBlinkingTime;
		private GameObject _parentGO;

		private bool _generateWrenchAfterSmashed;
		/// <summary>
		/// Exposed read-only through m_smashedCoinsRatio, together with the wrench flag; this class
		/// only stores these values and never reads them.
		/// </summary>
		private Dictionary<ItemCoin.ENutCoinType, int> _smashedCoinsRatio;
		
		public InvincibleEffect (Collider playerCollider, Collider frontWheelCollider, Collider rearWheelCollider, 
											PlayerInvincibleRenderer invincibleRenderer, PlayerFastForwardRenderer fastForwardRenderer, 
										   float duration, bool wrenchGenerateAfterSmashed, 
										   Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio, GameObject particleEffectPrefab) : 
		base(duration, EGameEffectType.INVINCIBLE, particleEffectPrefab)
		{
			_playerCollider = playerCollider;
			_frontWheelCollider = frontWheelCollider;
			_rearWheelCollider = rearWheelCollider;
			_invincibleRenderer = invincibleRenderer;
			_fastForwardRenderer = fastForwardRenderer;
			
			this.m_currentDuration = duration;
			// The stack count is fixed at 1 and never changes here.
			this.m_stackNumber = 1;

			_generateWrenchAfterSmashed = wrenchGenerateAfterSmashed;
			_smashedCoinsRatio = smashedCoinsRatio;
		}

		public bool m_generateWrenchAfterSmashed
		{
			get { return _generateWrenchAfterSmashed; }
		}

		public Dictionary<ItemCoin.ENutCoinType, int> m_smashedCoinsRatio
		{
			get { return _smashedCoinsRatio; }
		}

		public override int m_stackNumber
		{
			get; protected set;
		}

		public override float m_currentDuration
		{
			get; protected set;
		}

		public override bool m_IsExpire
		{
			get
			{
				return this.m_currentDuration <= 0f;
			}
		}

		public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			this.m_currentDuration = m_duration;
		}
		
		public override bool CanApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			return true;
		}
		
		public override void OnApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										 GameObject parentGameObject, EventMonoBehavior eventSender)
		{
			eventSender.SendEvent(EMTBEventType.INVINCIBLE_EFFECT_ON);

			base.OnApply(iplayerGameEffect, gameEffectManager, parentGameObject, eventSender);
			
			////// <summary>
			////// Apply physic modern to player
			////// </summary>
			
			int invinciblePlayerLayer = LayerMask.NameToLayer(PLAYER_INVINCIBLE_STR);
			_rearWheelCollider.gameObject.layer = invinciblePlayerLayer;
			_frontWheelCollider.gameObject.layer = invinciblePlayerLayer;
			
			
			
			////// <summary>
			////// Apply graphic modern to player
			////// </summary>
			
			this._invincibleRenderer.enabled = true;
			this._currentBlinkingTime = 0f;

			// Kept for OnDeapply, which has no parent parameter but must pass one when it applies
			// the follow-up effect.
			_parentGO = parentGameObject;
		}

		public override void OnDeapply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										   EventMonoBehavior eventSender)
		{
			eventSender.SendEvent(EMTBEventType.INVINCIBLE_EFFECT_OFF);
			
			int wheelColliderLayer = LayerMask.NameToLayer(PLAYER_WHEEL_LAYER_STR);
			// Only the wheels go back to the wheel layer, because the body collider was never
			// moved by this effect.
			_rearWheelCollider.gameObject.layer = wheelColliderLayer;
			_frontWheelCollider.gameObject.layer = wheelColliderLayer;
			
			_invincibleRenderer.enabled = false;
		
			Shader.SetGlobalFloat(ALPHA_MOD_STR, 0f);

			///// Apply Collision Delay
			if (this.m_IsExpire)
			{
				// The follow-up gets the stored colliders, the fast-forward renderer, no particle
				// prefab and this call's player. If a pass-through effect is already held,
				// ApplyGameEffect refreshes that one instead.
				PassThroughEffect effect = new PassThroughEffect(_playerCollider, _frontWheelCollider, _rearWheelCollider, 
																 _fastForwardRenderer, 3f, null, iplayerGameEffect);
				gameEffectManager.ApplyGameEffect(effect, _parentGO);
			}
		}

		public override void Update(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			// Uses scaled deltaTime, so pauses and slow motion stretch the invincibility.
			this.m_currentDuration -= Time.deltaTime;

			if (this.m_currentDuration < 2f)
			{
				this._currentBlinkingTime += Time.deltaTime;
				float threshold = 0.2f;
				// Alpha goes from 0 to 1 and back every 0.4 seconds. At 0.3 seconds, PingPong
				// returns 0.1, which gives an alpha of 0.5.
				float alpha = (Mathf.PingPong(_currentBlinkingTime, threshold)) / threshold;
				Shader.SetGlobalFloat(ALPHA_MOD_STR, alpha);
			}
		}
		
		public override void LateUpdate (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
		
		}
	}
}
