/*
 * An energy pickup effect that lasts one second. Applying it sends the energy-regen event, grants
 * ENERGY_VALUE times the multiplier and turns on the energy renderer. Reapplying grants the same
 * amount again and restarts the timer. Update counts the duration down, and OnDeapply turns the
 * renderer off.
 */
using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer.GameEffect
{
    public class EnergyEffect : PositiveGameEffectBase
    {
        public override int m_stackNumber { get; protected set; }

        public override float m_currentDuration { get; protected set; }

        public override bool m_IsExpire { get { return m_currentDuration <= 0; } }

        /// <summary>
        /// The base energy for each grant; e.g. with a multiplier of 1.5, each apply or refresh
        /// adds 30.
        /// </summary>
        const float ENERGY_VALUE = 20.0f;

        PlayerEnergyRenderer _playerEnergyRenderer;

        float _energyTimes;

        public EnergyEffect(PlayerEnergyRenderer playerEnergyRenderer, float energyTimes)
            : base(1.0f, EGameEffectType.ENERGY, null)
        {
            m_currentDuration = m_duration;
            m_stackNumber = 1;
            _playerEnergyRenderer = playerEnergyRenderer;
            _energyTimes = energyTimes;
        }

        public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            iplayerGameEffect.AddEnergy(ENERGY_VALUE * _energyTimes);

            m_currentDuration = m_duration;
        }

        public override bool CanApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            // Always applicable, so every pickup grants energy.
            return true;
        }

        public override void OnApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, GameObject parentGameObject, EventMonoBehavior eventSender)
        {
            eventSender.SendEvent(EMTBEventType.ENERGY_REGEN_EFFECT);

            // The base OnApply runs after the event is sent and before the energy is added.
            base.OnApply(iplayerGameEffect, gameEffectManager, parentGameObject, eventSender);
            iplayerGameEffect.AddEnergy(ENERGY_VALUE * _energyTimes);
            _playerEnergyRenderer.enabled = true;
        }

        public override void OnDeapply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, EventMonoBehavior eventSender)
        {
            _playerEnergyRenderer.enabled = false;
        }

        public override void Update(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            m_currentDuration -= Time.deltaTime;
        }

        public override void LateUpdate(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
        }

        public override void DrawGizmos()
        {
        }
    }
}
