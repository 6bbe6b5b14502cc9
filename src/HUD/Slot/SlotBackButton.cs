using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.Slot {
    /// <summary>
    /// Slot back button.
    /// </summary>
    public class SlotBackButton : MonoBehaviour {
        /// <summary>
        /// When the button is pressed, back to previous scene
        /// </summary>
        /// <param name="isPress">If set to <c>true</c> is press.</param>
        private void OnPress(bool isPress) {
            // Only the release of the press acts, so a press that starts here and is dragged away
            // still fires on release.
            if(!isPress) {
                bool back = false;
                GameObject smGO = GameObject.Find("SceneManager");
                if(smGO != null) {
                    SceneManager sm = smGO.GetComponent(typeof(SceneManager)) as SceneManager;
                    if (sm) {
                        sm.LoadPreviousScene ();
                        back = true;
                    }
                }
                // Falls back to the main menu when no SceneManager object exists or it lacks the
                // component.
                if (!back) {
                    Application.LoadLevel (SceneCollection.NewMainMenuScene);
                }
            }
        }
    }
}
