/*
 * A timed coin-bag effect that only tracks how long it has left. It starts at the given duration,
 * RefreshEffect restores the full duration, and it counts as expired at zero or below. Its
 * per-frame hooks do nothing, and the constructor does not keep the level constructor or bike
 * controller it is given.
 */
using UnityEngine;
using Fenrivel.Level;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer.GameEffect
{
    public class CoinBagEffect : PositiveGameEffectBase
    {
        public override int m_stackNumber { get; protected set; }

        public override float m_currentDuration { get; protected set; }

        public override bool m_IsExpire { get { return m_currentDuration <= 0; } }

        public CoinBagEffect(LevelConstructor levelContructor, BikeController bikeController, float duration)
            : base(duration, EGameEffectType.COIN_BAG, null)
        {
            m_stackNumber = 1;
            m_currentDuration = duration;
        }

        public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            m_currentDuration = m_duration;
        }

        public override bool CanApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            // Allows applying only while the stack count is below one.
            return m_stackNumber < 1;
        }

        public override void OnDeapply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, EventMonoBehavior eventSender)
        {
        }

        public override void Update(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
        }

        public override void LateUpdate(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
        }
    }
}
