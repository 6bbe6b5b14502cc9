/*
 * When NGUI sends the click message, it stores the model HUD's current category as a
 * "ModelCategory" message addressed to the customization scene, then loads that scene.
 */
using Fenrivel.Scene;
using Fenrivel.Factory;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuCustomizationButton : MonoBehaviour {
        [SerializeField] private NewMainMenuModelHUD _modelHUD;

        private void OnClick () {
            var sceneManager = ApplicationFactory.GetSceneManager();
            sceneManager.StoreMessage("ModelCategory", SceneCollection.CustomizationScene, _modelHUD.m_modelCategory);
            Application.LoadLevel (SceneCollection.CustomizationScene);
        }
    }
}
