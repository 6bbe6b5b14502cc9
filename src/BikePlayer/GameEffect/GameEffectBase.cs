/*
 * Defines the contract each game effect follows under GameEffectManager. CanApply gates OnApply,
 * and Update and LateUpdate run each frame while the effect is held. m_IsExpire is checked after
 * Update, and OnDeapply undoes the effect. RefreshEffect is called instead of a second OnApply
 * when the same type arrives again.
 */
using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer.GameEffect
{
	public abstract class GameEffectBase
	{
		public readonly GameObject m_particleEffectPrefab;

		public readonly float m_duration;
		
		/// <summary>
		/// The manager uses this flag to split effects into good and negative for its counts, its
		/// lists and its removal of the first negative effect.
		/// </summary>
		public readonly bool m_IsGoodEffect;

		public readonly EGameEffectType m_type;
		
		public abstract int m_stackNumber
		{
			get; protected set;
		}
		
		public abstract float m_currentDuration
		{
			get; protected set;
		}
		
		public abstract bool m_IsExpire
		{
			get;
		}
		
		public abstract void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager);

		public abstract bool CanApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager);

		public abstract void OnApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, 
								  GameObject parentGameObject, EventMonoBehavior eventSender);
		
		public abstract void OnDeapply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, 
									EventMonoBehavior eventSender);

		public abstract void Update(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager);

		public abstract void LateUpdate(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager);

		public GameEffectBase (float duration, EGameEffectType type, bool isGoodEffect, GameObject particleEffectPrefab)
		{
			m_duration = duration;
			m_IsGoodEffect = isGoodEffect;
			m_type = type;
			m_particleEffectPrefab = particleEffectPrefab;
		}
		
		public virtual void DrawGizmos()
		{
		}
	}
}
