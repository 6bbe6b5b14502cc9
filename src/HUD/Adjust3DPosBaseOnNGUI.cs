/*
 * Keeps a 3D object lined up on screen with a UI element. The reference transform's position is
 * projected through the NGUI camera into viewport coordinates, then projected back out through the
 * 3D camera. OnEnable starts a coroutine that, in play mode, waits one frame before the first
 * adjustment. Update repeats the adjustment every frame, and AdjustPos skips the math while the
 * reference has not moved since its cached position.
 */
using System.Collections;
using UnityEngine;

namespace Fenrivel.HUD
{
    [ExecuteInEditMode()]
    public class Adjust3DPosBaseOnNGUI : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.Camera _nguiCamera;
        [SerializeField]
        private UnityEngine.Camera _3dCamera;
        [SerializeField]
        protected Transform _referenceTransform;
        [SerializeField]
        private bool _runOnlyOnce;

        /// <summary>
        /// Last reference position used. Together with _cachPosYet it lets AdjustPos skip work
        /// until the reference moves.
        /// </summary>
        private Vector3 _referencePos;
        private bool _cachPosYet;
        private Transform _thisTransform;
        
        private void OnEnable()
        {
            StartCoroutine(PreAdjustPos());
        }

        private IEnumerator PreAdjustPos()
        {
            if (Application.isPlaying)
            {
                //wait till camera reinitialize
                yield return null;

                // Destroy removes the component only at the end of the frame, so AdjustPos below
                // still runs once before it goes.
                if (_runOnlyOnce)
                    Destroy(this);

                AdjustPos();
            }
            else
            {
                AdjustPos();
            }
        }
        
        public void AdjustPos()
        {
            if (_nguiCamera == null || _3dCamera == null || _referenceTransform == null)
                return;

            if (_thisTransform == null)
                _thisTransform = transform;
            
            Vector3 currentPos = _referenceTransform.position;
            // _cachPosYet forces the first call through even when the reference sits exactly at
            // the cached default of Vector3.zero.
            if (_cachPosYet == false || _referencePos != currentPos)
            {
                _cachPosYet = true;
                _referencePos = currentPos;
                Vector3 viewPortPos = _nguiCamera.WorldToViewportPoint(_referenceTransform.position);
                Transform _3dCameraTransform = _3dCamera.transform;
                // This is the object's depth along the 3D camera's view axis. For example, a
                // camera at z 0 looking down +z and an object at z 10 give 10. Using it as the
                // viewport z keeps the object at its current depth while its x and y follow the UI
                // element.
                float distance = Vector3.Dot(_3dCameraTransform.forward,_thisTransform.position - _3dCameraTransform.position);
                viewPortPos.z = distance;
                Vector3 adjustedPos = _3dCamera.ViewportToWorldPoint(viewPortPos);
                if (_thisTransform.position != adjustedPos)
                    _thisTransform.position = adjustedPos;
            }
        }
        
        protected virtual void Update()
        {
            AdjustPos();
        }
    }
}
