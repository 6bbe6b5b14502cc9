/*
 * Tutorial HUD that, after the base start-up, parents itself to the scene's bottom-center HUD
 * transform.
 */
using UnityEngine;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Tutorial
{
    public class TiltTutorialHUD : TutorialHUDBase
    {
        protected override void Start()
        {
            base.Start();

            SetParentTransform(GameSceneFactory.GetHUDBottomCenterTransform());
        }
    }
}
