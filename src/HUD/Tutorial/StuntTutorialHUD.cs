/*
 * Tutorial HUD that, after the base start-up, parents itself to the scene's center HUD transform.
 */
using UnityEngine;
using Fenrivel.Events;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Tutorial
{
    public class StuntTutorialHUD : TutorialHUDBase
    {

        protected override void Start()
        {
            base.Start();
            SetParentTransform(GameSceneFactory.GetHUDCenterTransform());
        }
    }
}
