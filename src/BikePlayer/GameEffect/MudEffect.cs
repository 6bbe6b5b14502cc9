/*
 * Slows the player while mud keeps being reapplied. Applying spawns a MudBeast linked to this
 * effect, and each refresh resets the ten-second timer and may add a stack. Update ramps a speed
 * penalty toward -0.75 while the last apply or refresh is within three frames, then ramps it back
 * to zero. The effect reports expiry only after the timer runs out and the penalty is gone.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer.GameEffect
{
    public class MudEffect : NegativeGameEffectBase
    {
        public MudEffect(Player player, MudBeast beastPrefab, GameObject particleEffectPrefab)
            : base(10f, EGameEffectType.MUD, particleEffectPrefab)
        {
            _beastPrefab = beastPrefab;
            _player = player;

            m_stackNumber = 0;
            _currentAdjustModifierSpeed = 0;
            _frameApply = int.MinValue;
        }

        /// <summary>
        /// True when the last OnApply or RefreshEffect happened at most three frames ago, which
        /// separates continuous contact from a fresh hit.
        /// </summary>
        private bool IsRecenlyApply()
        {
            return Time.frameCount - _frameApply <= 3;
        }

        public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            m_currentDuration = m_duration;

            // Refreshes arriving within three frames of each other count as one hit, so staying in
            // mud does not add a stack every frame.
            if (!IsRecenlyApply())
            {
                m_stackNumber++;
            }

            _frameApply = Time.frameCount;
        }

        public override void OnApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, 
            GameObject parentGameObject, EventMonoBehavior eventSender)
        {
            m_stackNumber = 1;
            _frameApply = Time.frameCount;

            // The beast gets references to the player and to this effect, while the effect keeps
            // no reference to the beast.
            MudBeast mudBeast = GameObject.Instantiate(_beastPrefab) as MudBeast;
            mudBeast.m_player = _player;
            mudBeast.m_mudEffect = this;
        }

        public override void OnDeapply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, 
            EventMonoBehavior eventSender)
        {
        }

        public override void Update(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            bool recentlyApply = IsRecenlyApply();

            // The timer is held while contact continues, so the ten seconds count from the last
            // refresh.
            if (!recentlyApply)
            {
                m_currentDuration -= Time.deltaTime;
            }

            if (IsRecenlyApply() && _currentAdjustModifierSpeed != _targetAdjustModifierSpeed)
            {
                // Progress is current/target plus deltaTime. Starting from 0 at 0.02s per frame, t
                // goes 0.02 then 0.04, giving -0.015 then -0.03, so reaching -0.75 takes about one
                // second.
                float newModifier = Mathf.Lerp(0, _targetAdjustModifierSpeed, 
                    (_currentAdjustModifierSpeed / _targetAdjustModifierSpeed) + Time.deltaTime);

                if (newModifier / _targetAdjustModifierSpeed > 1)
                {
                    newModifier = _targetAdjustModifierSpeed;
                }

                // Only the change is added, so other contributions to the shared m_SpeedModifier
                // stay intact.
                iplayerGameEffect.m_SpeedModifier += (newModifier - _currentAdjustModifierSpeed);
                _currentAdjustModifierSpeed = newModifier;
            }
            else if (!IsRecenlyApply() && _currentAdjustModifierSpeed != 0)
            {
                // Mirrors the ramp-up: at -0.75 with 0.02s per frame, t is 0.02 and the result is
                // -0.735.
                float newModifier = Mathf.Lerp(_targetAdjustModifierSpeed, 0,
                    1 - (_currentAdjustModifierSpeed / _targetAdjustModifierSpeed) + Time.deltaTime);

                if (1 - newModifier / _targetAdjustModifierSpeed > 1)
                {
                    newModifier = 0;
                }

                iplayerGameEffect.m_SpeedModifier += (newModifier - _currentAdjustModifierSpeed);
                _currentAdjustModifierSpeed = newModifier;
            }
        }

        public override void LateUpdate(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
        }


        public override int m_stackNumber { get; protected set; }

        public override float m_currentDuration { get; protected set; }

        public override bool m_IsExpire
        {
            get
            {
                // Waiting for the penalty to reach zero keeps the effect alive until Update has
                // removed everything it added, since OnDeapply restores nothing.
                return m_currentDuration <= 0 && _currentAdjustModifierSpeed == 0;
            }
        }

        private Player _player;
        private MudBeast _beastPrefab;
        private float _currentAdjustModifierSpeed;

        private readonly float _targetAdjustModifierSpeed = -0.75f;
        private int _frameApply;
    }
}
