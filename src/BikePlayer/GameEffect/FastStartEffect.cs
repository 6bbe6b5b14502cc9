/*
 * A timed effect with nothing to switch on or off: it only counts its duration down, and
 * RefreshEffect sets it back to full when the same type is applied again.
 */
using UnityEngine;

using Fenrivel.Events;
using Fenrivel.Items;

namespace Fenrivel.BikePlayer.GameEffect
{
	public class FastStartEffect : PositiveGameEffectBase
	{
		public FastStartEffect (float duration, GameObject particleEffectPrefab) : base (duration, EGameEffectType.FAST_START, particleEffectPrefab)
		{
			this.m_currentDuration = duration;
		}
		
		/// <summary>
		/// Never assigned in this class, so it stays at the int default of 0.
		/// </summary>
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
				return m_currentDuration <= 0f;
			}
		}

		public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			this.m_currentDuration = m_duration;
		}

		public override void OnApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										 GameObject parentGameObject, EventMonoBehavior eventSender)
		{
			base.OnApply(iplayerGameEffect, gameEffectManager, parentGameObject, eventSender);
		}

		public override void OnDeapply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										   EventMonoBehavior eventSender)
		{
		}
			
		public override bool CanApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			return true;
		}
		
		public override void Update (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			// Uses scaled deltaTime, so the countdown slows with timeScale and stops entirely
			// while timeScale is 0.
			m_currentDuration -= Time.deltaTime;
		}
		
		public override void LateUpdate (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
	
		}
	}
}
