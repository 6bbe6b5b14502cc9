/*
 * Base for harmful effects: it passes false where the positive base passes true, and it refuses
 * application while an INVINCIBLE effect is active.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer.GameEffect
{
    public abstract class NegativeGameEffectBase : GameEffectBase
    {
        public NegativeGameEffectBase(float duration, EGameEffectType type, GameObject particleEffectPrefab)
            : base(duration, type, false, particleEffectPrefab)
        {
        }

        public override bool CanApply(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
        {
            return !gameEffectManager.HaveGameEffect(EGameEffectType.INVINCIBLE);
        }
    }
}
