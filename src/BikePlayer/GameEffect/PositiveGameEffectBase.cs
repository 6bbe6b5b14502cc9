/*
 * Base for beneficial effects: it passes true to the shared base flag and supplies an empty
 * OnApply, so subclasses that call base.OnApply get no extra work.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer.GameEffect
{
    public abstract class PositiveGameEffectBase : GameEffectBase
    {
        public PositiveGameEffectBase(float duration, EGameEffectType type, GameObject particleEffectPrefab)
            : base(duration, type, true, particleEffectPrefab)
        {
        }

        public override void OnApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager, 
            GameObject parentGameObject, EventMonoBehavior eventSender)
        {
        }
    }
}
