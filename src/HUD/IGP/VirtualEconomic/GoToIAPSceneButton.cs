/*
 * Loads SceneCollection.IAPScene when a press on this object is released, not when it goes down.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class GoToIAPSceneButton : MonoBehaviour
    {
        private void OnPress(bool isPress)
        {
            if (!isPress)
            {
                Application.LoadLevel(SceneCollection.IAPScene);
            }
        }
    }
}
