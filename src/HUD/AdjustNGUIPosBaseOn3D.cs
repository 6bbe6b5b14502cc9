/*
 * Does the reverse mapping: a UI element is moved so it sits over a 3D reference transform. The
 * reference is projected through the 3D camera into viewport space and back out through the UI
 * camera. Start adjusts once and, in play mode with _runOnlyOnce, removes the component. Update
 * keeps adjusting, but AdjustPos recomputes only after the reference has moved.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    [ExecuteInEditMode()]
    public class AdjustNGUIPosBaseOn3D : MonoBehaviour
    {
        public Transform m_ReferenceTransform;
        public UnityEngine.Camera m_3DCamera;
        public UnityEngine.Camera m_uiCamera;
        public bool _runOnlyOnce;
        
		/// <summary>
		/// Clearing either flag lets that axis keep its current value instead of following the
		/// reference.
		/// </summary>
		public bool m_updateX = true;
		public bool m_updateY = true;

        private Vector3 _cachReferencePos;
        private bool _cachPosYet;
        private Transform _thisTransform;

        private void Start()
        {
            AdjustPos();
            if (Application.isPlaying && _runOnlyOnce)
                Destroy(this);
        }
        
        protected virtual void Update()
        {
            AdjustPos();
        }
        
        public void AdjustPos()
        {
            if (m_ReferenceTransform == null || m_3DCamera == null || m_uiCamera == null)
                return;
            
            if (_thisTransform == null)
                _thisTransform = transform;

            if(_cachPosYet == false || m_ReferenceTransform.position != _cachReferencePos)
			{
                _cachPosYet = true;
                _cachReferencePos = m_ReferenceTransform.position;

                Vector3 viewPortPos = m_3DCamera.WorldToViewportPoint(m_ReferenceTransform.position);
                // A viewport z of zero puts the point at the UI camera's own depth; only its x and
                // y are used below.
                viewPortPos.z = 0;
                Vector3 worldPlanePos = m_uiCamera.ViewportToWorldPoint(viewPortPos);

                Vector3 currentPos = _thisTransform.position;
                if(m_updateX)
                    currentPos.x = worldPlanePos.x;
                if(m_updateY)
                    currentPos.y = worldPlanePos.y;

                // The element must have a parent, because the new position is converted into the
                // parent's local space before being assigned.
                Vector3 localPos = _thisTransform.parent.InverseTransformPoint(currentPos);
                //floor the pos to show pixel perfect
                localPos.x = (int)localPos.x;
                // Casting to int truncates toward zero, so 12.7 becomes 12 and -3.4 becomes -3.
                localPos.y = (int)localPos.y;
                _thisTransform.localPosition = localPos;
            }
        }
    }
}
