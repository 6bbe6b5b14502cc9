/*
 * Once at Start, moves this object so the 3D camera shows it at the same screen spot where
 * m_dock2DPos appears in the 2D camera, keeping its current depth from the 3D camera.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu{
    public class AdjustModelPositionBaseOn2D : MonoBehaviour {

        public UnityEngine.Camera m_camera2D;
        public UnityEngine.Camera m_camera3D;
        public Transform m_dock2DPos;
		
        void Start() {
            Transform cachTransform = transform;
            Vector3 viewportPos = m_camera2D.WorldToViewportPoint(m_dock2DPos.position);
            // A viewport point's z is the distance along the view axis, so the object's local z in
            // camera space keeps its depth unchanged.
            viewportPos.z = m_camera3D.transform.InverseTransformPoint(cachTransform.position).z;
            cachTransform.position = m_camera3D.ViewportToWorldPoint(viewportPos);
        }
    }
}
