/*
 * Tutorial that points at the energy bar. It spawns a pointer from a prefab under the scene's
 * EnergyProgressBar, places it near EnergyBarCap and destroys the pointer along with the HUD.
 */
using UnityEngine;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Tutorial
{
    public class EnergyTutorialHUD: TutorialHUDBase
    {
        [SerializeField]
        private GameObject _energyPointerPrefab;

        private GameObject _energyPointerGO;

        protected override void Start()
        {
            base.Start();

            GameObject energyProgressBar = GameObject.Find("EnergyProgressBar");
            _energyPointerGO = Instantiate(_energyPointerPrefab) as GameObject;
            _energyPointerGO.transform.parent = energyProgressBar.transform;
            NGUITools.MakePixelPerfect(_energyPointerGO.transform);
            Vector3 scale = _energyPointerGO.transform.localScale;
            // Negating the x scale mirrors the pointer horizontally after MakePixelPerfect has set
            // its size.
            scale.x = -scale.x;
            _energyPointerGO.transform.localScale = scale;

            GameObject energyBarCap = GameObject.Find("EnergyBarCap");
            // Places the pointer 30 units below the bar cap, in the progress bar's local space.
            _energyPointerGO.transform.localPosition =
                energyBarCap.transform.localPosition + new Vector3(0, -30, 0);

            SetParentTransform(GameSceneFactory.GetHUDBottomCenterTransform());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            Destroy(_energyPointerGO);
        }
    }
}
