/*
 * Bottom-center tutorial that hides a configured scene object, found by name, while it lives and
 * shows it again when destroyed.
 */
using UnityEngine;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Tutorial
{
    public class BottomCenterTutorialHUD : TutorialHUDBase
    {
        [SerializeField]
        private string _additionalHUDString;

        private GameObject _hiddenAdditionalHUD;

        protected override void Start()
        {
            base.Start();

            // The found object is deactivated and its reference kept, because GameObject.Find does
            // not return inactive objects and so could not find it again later.
            if (_additionalHUDString != string.Empty)
            {
                print("1_additionalHUDString = " + _additionalHUDString);
                GameObject additionalHUD = GameObject.Find(_additionalHUDString);
                if (additionalHUD != null)
                {
                    print("1");
                    additionalHUD.SetActive(false);
                    _hiddenAdditionalHUD = additionalHUD;
                }
            }

            SetParentTransform(GameSceneFactory.GetHUDBottomCenterTransform());
        }

        public override void OnDestroy()
        {
            if (_additionalHUDString != string.Empty)
            {
                print("2_additionalHUDString = " + _additionalHUDString);
                // Uses the stored reference and falls back to a fresh search by name only when
                // none was kept.
                GameObject additionalHUD = _hiddenAdditionalHUD != null ? _hiddenAdditionalHUD : GameObject.Find(_additionalHUDString);
                if (additionalHUD != null)
                {
                    print("2");
                    additionalHUD.SetActive(true);
                }
            }
        
            base.OnDestroy();
        }

    }
}
