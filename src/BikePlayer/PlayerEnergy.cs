/*
 * Tracks player energy as a real value that drains over time and a shown value that eases toward
 * it for display. The drain per second equals the ratio set by SetConsumeRatio, while hits,
 * pickups, refills and revives change the real value directly. Pause freezes Update, and Resume
 * grants 0.5 s of grace in which IsRunOutOfEnergy stays false. In one-hit mode there is no drain,
 * but any consumed energy empties the bar.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerEnergy
    {
        public const float INITIAL_ENERGY = 90f;

        /// <summary>
        /// Player refill energy
        /// </summary>
        private const float REFILL_RATE = 25f;
        /// <summary>
        /// Player lose energy
        /// </summary>
        private const float CONSUME_RATE = 1f;
        /// <summary>
        /// When player touch point pickup, it will not lose energy in specify time (REFILL_DELAY)
        /// </summary>
        private const float REFILL_DELAY = 1f;

        /// <summary>
        /// Over this time, continued collect 1 energy points will not have any effect on energy bar (Combo trick will be reset also), it is nagative effect
        /// </summary>
        private const float ENERGY_USE_TIME_WINDOW = 0.25f;

        /// <summary>
        /// 在玩家受傷時，會損失多少血 1 - 玩家生命值會歸0
        /// </summary>
        private const float ENERGY_LOST_PER_HIT = 100f;

        /// <summary>
        /// Once enabled it stays on; Update skips all work while it is set.
        /// </summary>
        private bool _oneHitDeadMode;

        /// <summary>
        /// 耗損量比率
        /// </summary>
        private float _consumeRatio;

        /// <summary>
        /// 最大能量
        /// </summary>
        private float _maximumEnergy;

        #region Constructor
        public PlayerEnergy(float maximumEnergy)
        {
            this._maximumEnergy = maximumEnergy;
            this.m_currentRealEnergy = maximumEnergy;
            this.m_currentShownEnergy = maximumEnergy;
            this._oneHitDeadMode = false;
            this._consumeRatio = 0f;
            this._pause = false;
            this._resumeGraceTimeLeft = 0f;
        }
        #endregion

        public bool m_godMode { get; set; }

        /// <summary>
        /// Gets the current shown energy.
        /// </summary>
        /// <value>The current shown energy.</value>
        public float m_currentShownEnergy { get; private set; }

        /// <summary>
        /// 目前還剩多少能量
        /// </summary>
        public float m_currentRealEnergy { get; private set; }

        /// <summary>
        /// Negative shown energy reads as 0%.
        /// </summary>
        public float m_currentShownEnergyPercentage
        {
            get { return Mathf.Max(0f, m_currentShownEnergy) / _maximumEnergy; }
        }

        /// <summary>
        /// Energy lost per second of real drain, since CONSUME_RATE is 1.
        /// </summary>
        public float m_energyConsumeRate { get { return CONSUME_RATE * _consumeRatio; } }

        private bool _pause;
        private float _resumeGraceTimeLeft;

        public bool IsPaused()
        {
            return _pause;
        }

        public void Pause()
        {
            _pause = true;
            _resumeGraceTimeLeft = 0f;
        }

        public void Resume()
        {
            _pause = false;
            _resumeGraceTimeLeft = 0.5f;
        }

		public void EnableOnHitDead()
		{
			_oneHitDeadMode = true;
		}

        /// <summary>
        /// 填滿能量
        /// </summary>
        public void RefillFullEnergy()
        {
            m_currentRealEnergy = _maximumEnergy;
            m_currentShownEnergy = _maximumEnergy;
        }

        public void AddEnergy(float value)
        {
            // Capped at the maximum; negative values are not floored, so they reduce energy.
            m_currentRealEnergy = Mathf.Min(m_currentRealEnergy + value, _maximumEnergy);
        }

        public void EmptyEnergy()
        {
            m_currentRealEnergy = 0;
        }

        public void SetConsumeRatio(float ratio)
        {
            _consumeRatio = ratio;
        }

        public void OnRevived()
        {
            // A revive restores half the maximum, e.g. 45 of 90, to both values so the bar does
            // not animate up.
            m_currentRealEnergy = _maximumEnergy / 2;
            m_currentShownEnergy = _maximumEnergy / 2;
        }

        public void Update()
        {
            // Returning here also stops the grace countdown and the shown-value easing, so the bar
            // freezes while paused.
            if (_oneHitDeadMode || _pause)
                return;

            if (_resumeGraceTimeLeft > 0f)
            {
                _resumeGraceTimeLeft -= Time.deltaTime;
            }

            if (!m_godMode)
            {
                float deltaTime = Time.deltaTime;
                // Undoes speed-up only. At a timeScale of 2, a 0.04 deltaTime becomes 0.02,
                // keeping drain in real-time terms; slow motion below 1 still slows the drain.
                if (Time.timeScale > 1f)
                {
                    deltaTime = deltaTime / Time.timeScale;
                }
                m_currentRealEnergy -= deltaTime * CONSUME_RATE * _consumeRatio;
            }
            // The shown value eases by a 3 * deltaTime fraction of the gap. The real value is
            // never floored and can drop below zero.
            m_currentShownEnergy = Mathf.Lerp(m_currentShownEnergy, m_currentRealEnergy, Time.deltaTime * 3f);
        }

        public void ConsumeEnergy(float energy)
        {
            // One-hit mode empties energy on any hit, even in god mode.
            if (_oneHitDeadMode)
            {
                m_currentRealEnergy = 0f;
            }
            else if (!m_godMode)
            {
                m_currentRealEnergy -= energy;
            }
        }

        public bool IsRunOutOfEnergy()
        {
            // Out of energy only when not paused, the resume grace has elapsed, and real energy is
            // at or below zero.
            return !_pause && _resumeGraceTimeLeft <= 0f && m_currentRealEnergy <= 0f;
        }
    }
}
