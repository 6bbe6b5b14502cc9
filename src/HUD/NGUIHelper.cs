/*
 * Turns input off for every NGUI camera by saving each camera's event receiver mask and setting it
 * to zero. It turns input back on by restoring the saved masks, either at once or after a delay
 * through a coroutine. The saved masks are cleared whenever a level loads.
 */
namespace Fenrivel.HUD
{
    using System.Collections.Generic;
    using UnityEngine;
    using System.Collections;

    public class NGUIHelper : MonoBehaviour
    {
        private Dictionary<UICamera, int> _cachMask;

        private void Start()
        {
            _cachMask = new Dictionary<UICamera, int>();
        }

        public void EnableUIRecieveMask(bool enable)
        {
            UnityEngine.Camera[] cameras = UnityEngine.Camera.allCameras;
            for (int i = 0; i < cameras.Length; i++)
            {
                UICamera uiCamera = cameras[i].GetComponent(typeof(UICamera)) as UICamera;
                if (uiCamera != null)
                {
                    if (enable)
                    {
                        // A camera with no saved mask keeps its current mask; restoring leaves the
                        // saved entry in place.
                        if (_cachMask.ContainsKey(uiCamera))
                        {
                            uiCamera.eventReceiverMask = _cachMask[uiCamera];
                        }
                    }
                    else
                    {
                        // A camera already at zero is skipped, so disabling twice does not
                        // overwrite its saved mask with zero.
                        if (uiCamera.eventReceiverMask != 0)
                        {
                            _cachMask[uiCamera] = uiCamera.eventReceiverMask;
                            uiCamera.eventReceiverMask = 0;
                        }
                    }
                }
            }
        }

        private IEnumerator DelayEnableUIRecieveMask(bool enable, float delay)
        {
            yield return new WaitForSeconds(delay);
            EnableUIRecieveMask(enable);
        }

        public void EnableUIRecieveMask(bool enable, float delay)
        {
            StartCoroutine(DelayEnableUIRecieveMask(enable, delay));
        }

        private void OnLevelWasLoaded(int level)
        {
            _cachMask.Clear();
        }
    }
}
