/*
 * Gives the player a timed power-up that moves the body collider and both wheel colliders onto the
 * invincible physics layer and turns on a fast-forward renderer. The manager drives it in this
 * order: OnApply, then per-frame Update followed by the m_IsExpire check, then OnDeapply.
 * OnDeapply restores the layers only when the player is not passing through. The timer counts down
 * in real seconds, and in its last two seconds a global shader alpha blinks.
 */
using UnityEngine;

using Fenrivel.Events;
using Fenrivel.Items;

namespace Fenrivel.BikePlayer.GameEffect
{
	public class FastForwardEffect : PositiveGameEffectBase
	{
		/// <summary>
		/// Assigned to m_stackNumber in the constructor, so every instance reports a stack count of
		/// 1.
		/// </summary>
		private const int SPEED_MODIFIER = 1;
		
		private readonly string PLAYER_COLLIDER_LAYER_STR = "PlayerCollider";
		private readonly string PLAYER_WHEEL_LAYER_STR = "WheelMeshCollider";
		private readonly string PLAYER_INVINCIBLE_STR = "InvinciblePlayer";
		private readonly string ALPHA_MOD_STR = "_InvincibleAlphaMod";

		private Collider _playerCollider;
		private Collider _frontWheelCollider;
		private Collider _rearWheelCollider;
		private PlayerFastForwardRenderer _fastForwardRenderer;
		
		private float _currentBlinkingTime;
		
		private IPlayerGameEffect _playerGameEffect;
		
		public FastForwardEffect(Collider playerCollider, Collider frontWheelCollider, Collider rearWheelCollider, PlayerFastForwardRenderer fastForwardRenderer, 
										   float duration, GameObject particleEffectPrefab, IPlayerGameEffect playerGameEffect) : 
		base(duration, EGameEffectType.FAST_FORWARD, particleEffectPrefab)
		{
			_playerCollider = playerCollider;
			_frontWheelCollider = frontWheelCollider;
			_rearWheelCollider = rearWheelCollider;
			_fastForwardRenderer = fastForwardRenderer;
			_playerGameEffect = playerGameEffect;
			
			this.m_currentDuration = duration;
			this.m_stackNumber = SPEED_MODIFIER;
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
				// Both conditions must hold. Once the timer reaches zero, the effect stays
				// applied, with its layers and renderer, until the player's current block scores
				// SCORE_0. The timer keeps going negative in the meantime.
				return m_currentDuration <= 0f && _playerGameEffect.m_currentBlockDifficultyScore == EDifficultyScore.SCORE_0;
			}
		}

		public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			_fastForwardRenderer.TurnOn();
			
			// Restarts the full duration but leaves _currentBlinkingTime where it was.
			this.m_currentDuration = m_duration;
		}
		
		public override bool CanApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			return true;
		}

		public override void OnApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										 GameObject parentGameObject, EventMonoBehavior eventSender)
		{
			base.OnApply(iplayerGameEffect, gameEffectManager, parentGameObject, eventSender);

			///// <summary>
			///// Apply physic modern to player
			///// </summary>

			int invinciblePlayerLayer = LayerMask.NameToLayer(PLAYER_INVINCIBLE_STR);
			_playerCollider.gameObject.layer = invinciblePlayerLayer;
			_rearWheelCollider.gameObject.layer = invinciblePlayerLayer;
			_frontWheelCollider.gameObject.layer = invinciblePlayerLayer;


			///// <summary>
			///// Apply graphic modern to player
			///// </summary>
			
			_fastForwardRenderer.TurnOn();
			_currentBlinkingTime = 0f;
		}

		public override void OnDeapply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										   EventMonoBehavior eventSender)
		{
			// While the player is passing through, the collider layers and the renderer are left
			// as they are, and only the shader alpha below is reset.
			if (!iplayerGameEffect.m_IsPassThrough)
			{
				int playerColliderLayer = LayerMask.NameToLayer(PLAYER_COLLIDER_LAYER_STR);
				int wheelColliderLayer = LayerMask.NameToLayer(PLAYER_WHEEL_LAYER_STR);
				
				_playerCollider.gameObject.layer = playerColliderLayer;
				_rearWheelCollider.gameObject.layer = wheelColliderLayer;
				_frontWheelCollider.gameObject.layer = wheelColliderLayer;

				_fastForwardRenderer.enabled = false;
			}

			Shader.SetGlobalFloat(ALPHA_MOD_STR, 0f);
		}

		public override void Update (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			if (Time.timeScale > 0f)
			{
				// Dividing by timeScale turns scaled deltaTime back into real seconds, so slow
				// motion does not stretch the effect. For example, with timeScale 0.5 and
				// deltaTime 0.01, it loses 0.02. The guard skips the division while paused at
				// timeScale 0.
				m_currentDuration -= Time.deltaTime / Time.timeScale;
			}

			if (m_currentDuration < 2f)
			{
				this._currentBlinkingTime += Time.deltaTime;
				float threshold = 0.2f;
				// PingPong rises from 0 to 0.2 and back, so alpha sweeps 0 to 1 to 0 every 0.4
				// seconds of scaled time. At 0.3 seconds, PingPong gives 0.1 and alpha is 0.5.
				float alpha = (Mathf.PingPong(_currentBlinkingTime, threshold)) / threshold;
				Shader.SetGlobalFloat(ALPHA_MOD_STR, alpha);
				_fastForwardRenderer.StartBlinking();
			}
		}
		
		public override void LateUpdate (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
		
		}
	}
}
