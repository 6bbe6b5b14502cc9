/*
 * Lets the bike pass through obstacles for a set time by moving the body and both wheel colliders
 * onto the invincible layer and showing a blinking fast-forward renderer. The constructor sizes a
 * sphere around the body centre that covers both wheels. The effect expires only when its timer is
 * out and that sphere touches nothing on the obstacle layer, so colliders are not restored while
 * the bike is inside an obstacle. Removal skips the restore while the player is fast-forwarding.
 */
using UnityEngine;
using Fenrivel.UnityLayer;

namespace Fenrivel.BikePlayer.GameEffect
{
    public class PassThroughEffect : PositiveGameEffectBase
    {
        private const int SPEED_MODIFIER = 1;

        public PassThroughEffect(Collider playerCollider, Collider frontWheelCollider, Collider rearWheelCollider,
            PlayerFastForwardRenderer fastForwardRenderer, float duration, GameObject particleEffectPrefab, 
            IPlayerGameEffect playerGameEffect)
            : base(duration, EGameEffectType.PASS_THROUGH, particleEffectPrefab)
        {
            _playerCollider = playerCollider;
            _frontWheelCollider = frontWheelCollider;
            _rearWheelCollider = rearWheelCollider;
            _fastForwardRenderer = fastForwardRenderer;

            Bounds playerBoundary = _playerCollider.bounds;
            Bounds frontWheelBoundary = _frontWheelCollider.bounds;
            Bounds rearWheelBoundary = _rearWheelCollider.bounds;

            // Each wheel's reach is its centre distance plus the half-diagonal of its bounds; for
            // example, 1.2 plus the magnitude of (0.3,0.3,0.1), about 0.44, gives about 1.64. The
            // larger reach becomes the radius.
            float distanceScrollingColliderFromPlayer = Vector3.Distance(playerBoundary.center, frontWheelBoundary.center) + frontWheelBoundary.extents.magnitude;
            float distanceRearCarrierColliderFromPlayer = Vector3.Distance(playerBoundary.center, rearWheelBoundary.center) + rearWheelBoundary.extents.magnitude;

            if (distanceScrollingColliderFromPlayer > distanceRearCarrierColliderFromPlayer)
            {
                _safeRadiusBound = distanceScrollingColliderFromPlayer;
            }
            else
            {
                _safeRadiusBound = distanceRearCarrierColliderFromPlayer;
            }

            m_currentDuration = duration;
            m_stackNumber = 1;

            // Mask with only the obstacle layer bit set, used by the overlap check in m_IsExpire.
            _obstacleMask = 1 << LayerCollection.PLAYER_OBSTACLE_LAYER_INT;
        }

        public override int m_stackNumber { get; protected set; }

        public override float m_currentDuration { get; protected set; }

        public override void DrawGizmos()
        {
            Gizmos.DrawWireSphere(_playerCollider.bounds.center, _safeRadiusBound);
        }

        public override bool m_IsExpire
        {
            get
            {
                // CheckSphere runs on every expiry query, so a bike still overlapping an obstacle
                // stays on the invincible layer past its duration.
                return m_currentDuration <= 0 && !Physics.CheckSphere(_playerCollider.bounds.center, 
                    _safeRadiusBound, _obstacleMask);
            }
        }

        /// <summary>
        /// Restarts the full duration and the renderer without touching layers, which OnApply
        /// already set.
        /// </summary>
        public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            m_currentDuration = m_duration;
            _fastForwardRenderer.TurnOn();
            _fastForwardRenderer.StartBlinking();
        }

        /// <summary>
        /// Always allowed, whatever other effects are active.
        /// </summary>
        public override bool CanApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            return true;
        }

        public override void OnApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
            GameObject parentGameObject, EventMonoBehavior eventSender)
        {
            base.OnApply(iplayerGameEffect, gameEffectManager, parentGameObject, eventSender);
            _playerCollider.gameObject.layer = LayerCollection.PLAYER_INVINCIBLE_LAYER_INT;
            _rearWheelCollider.gameObject.layer = LayerCollection.PLAYER_INVINCIBLE_LAYER_INT;
            _frontWheelCollider.gameObject.layer = LayerCollection.PLAYER_INVINCIBLE_LAYER_INT;
            _fastForwardRenderer.TurnOn();
            _fastForwardRenderer.StartBlinking();
        }

        public override void OnDeapply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
            EventMonoBehavior eventSender)
        {
            // While fast-forward is on, the layers and renderer are left as they are.
            if (!iplayerGameEffect.m_IsFastForward)
            {
                _playerCollider.gameObject.layer = LayerCollection.PLAYER_COLLIDER_LAYER_INT;
                _rearWheelCollider.gameObject.layer = LayerCollection.PLAYER_WHEEL_LAYER_INT;
                _frontWheelCollider.gameObject.layer = LayerCollection.PLAYER_WHEEL_LAYER_INT;
                _fastForwardRenderer.enabled = false;
            }
        }

        public override void Update(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            // The timer runs every frame regardless of refreshes, and expiry still waits for the
            // overlap check.
            m_currentDuration -= Time.deltaTime;
        }

        public override void LateUpdate(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
        }

        private Collider _playerCollider;
        private Collider _frontWheelCollider;
        private Collider _rearWheelCollider;
        private PlayerFastForwardRenderer _fastForwardRenderer;
        private readonly float _safeRadiusBound;
        private int _obstacleMask;
    }

}
