/*
 * On release, stores the configured model category as a message for the customization scene, then
 * loads that scene.
 */
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.Scene;

namespace Fenrivel.HUD.Slot {
    /// <summary>
    /// Slot go to specify customization scene button.
    /// </summary>
    public class SlotGoToCustomizationSceneButton : MonoBehaviour {
        public EModelCategory m_inputModelCategory;

        private void OnPress(bool isDown) {
            if(!isDown) {                
                SceneManager sm = ApplicationFactory.GetSceneManager ();
                // The message is stored under the key ModelCategory before LoadLevel is requested.
                sm.StoreMessage ("ModelCategory", SceneCollection.CustomizationScene, m_inputModelCategory);
                Application.LoadLevel (SceneCollection.CustomizationScene);
                
            }
        }
    }
}
