/*
 * Shows a hurt overlay. It flashes on each PLAYER_HURT while shown energy is at or above 35%, and
 * fades in steadily as energy drops below that. Update recomputes the overlay alpha every frame
 * from the player's shown energy, and once the player is dead it stretches the hurt transforms.
 * BIKE_REVIVED clears the alpha.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class HurtScreen : EventMonoBehavior
    {
        private const float ENERGY_PERCENTAGE_FOR_HURT_SCREEN = 0.35f;

        #region PRIVATE FIELDS
        [SerializeField]
        private TweenAlpha _tweenAlpha;

        [SerializeField]
        private BikePlayer.Player _player;

        [SerializeField]
        private UIPanel _hurtScenePanel;

        [SerializeField]
        private Transform[] _hurtTransforms;

        private bool _isScaleHurtTextureYet;

        #endregion

        #region PRIVATE MEMBER FUNCTIONS

        private void Start()
        {
            InitializeEventClient();

            RegisterCallBackForEvent(OnHurt, EMTBEventType.PLAYER_HURT);
            RegisterCallBackForEvent(OnRevived, EMTBEventType.BIKE_REVIVED);

            _isScaleHurtTextureYet = false;
        }

        private void OnHurt()
        {
            // At 35% or more the tween flashes the overlay. Below that, Update sets the alpha
            // every frame, so no flash is played.
            if (_player.m_playerEnergy.m_currentShownEnergyPercentage >= ENERGY_PERCENTAGE_FOR_HURT_SCREEN)
            {
                
                _tweenAlpha.Reset();
                _tweenAlpha.Play(true);
            }
        }

        private void OnRevived()
        {
            _hurtScenePanel.alpha = 0.0f;
        }

        private void Update()
        {
            float energyPercentage = _player.m_playerEnergy.m_currentShownEnergyPercentage;
            if (energyPercentage < ENERGY_PERCENTAGE_FOR_HURT_SCREEN)
            {
                // Alpha rises linearly from 0 at 35% energy to 1 at zero energy. For example, 0.1
                // gives 0.25 / 0.35 ≈ 0.71.
                _hurtScenePanel.alpha = (ENERGY_PERCENTAGE_FOR_HURT_SCREEN - energyPercentage) /
                                        ENERGY_PERCENTAGE_FOR_HURT_SCREEN;

                if (!_isScaleHurtTextureYet && _hurtTransforms != null && _player.m_isDead)
                {
                    // Only Start clears this flag, so the scale tween runs once for this
                    // component's lifetime.
                    _isScaleHurtTextureYet = true;

                    for (int i = 0; i < _hurtTransforms.Length; ++i)
                    {
                        Vector3 localScale = _hurtTransforms[i].localScale;
                        localScale.y = 110.0f;
                        TweenScale.Begin(_hurtTransforms[i].gameObject, 0.5f, localScale);
                    }
                }
               
            }
            else
            {
                _hurtScenePanel.alpha = 0.0f;
            }
        }
        #endregion
    }
}
