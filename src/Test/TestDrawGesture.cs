/*
 * Draws the mouse path as a line while the left button is held and erases it on release. Points
 * are sampled once the cursor has moved far enough on screen, then converted to world space at a
 * fixed distance from the camera and stored in this object's local space. The LineRenderer is
 * rebuilt only on frames that add a point.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.HUD;

namespace Fenrivel.Test
{
    public class TestDrawGesture : MonoBehaviour
    {
        public UnityEngine.Camera m_cam;

        public float m_pixelWidth = 30.0f;

        private LineRenderer _lineRenderer;

        private List<Vector3> _pointList;

        private Vector3 _lastMousePos;

        private Transform _cachTransform;

        void Awake()
        {
            // A LineRenderer is expected on the same object; Start and Update both use it.
            _lineRenderer = GetComponent(typeof(LineRenderer)) as LineRenderer;

            _cachTransform = transform;
        }

        void Start()
        {
            if (m_cam == null)
            {
                m_cam = UnityEngine.Camera.main;
            }

            _pointList = new List<Vector3>();

            // The line width is given in UI pixels and scaled by the UIRoot scale; for example, 30
            // with a root scale of 0.0025 gives 0.075 world units.
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            float scale = root.transform.localScale.x;
            _lineRenderer.SetWidth(m_pixelWidth*scale, m_pixelWidth*scale);
        }
	
        void Update()
        {
            if (Input.GetMouseButton(0))
            {
                //draw
                _lineRenderer.enabled = true;
                
                Vector3 mousePositionIn2d = Input.mousePosition;
                // A depth of 0.5 places each point half a unit in front of the camera.
                mousePositionIn2d.z = 0.5f;
                Vector3 mousePositionIn3d = m_cam.ScreenToWorldPoint(mousePositionIn2d);

                int count = _pointList.Count;
                if (count == 0)
                {
                    _lastMousePos = mousePositionIn2d;
                    _pointList.Add(_cachTransform.InverseTransformPoint(mousePositionIn3d));
                    
                }
                else if ((mousePositionIn2d - _lastMousePos).sqrMagnitude > 400)
                {
                    _lastMousePos = mousePositionIn2d;
                    _pointList.Add(_cachTransform.InverseTransformPoint(mousePositionIn3d));
                    
                }
            
                // Comparing with count skips the rebuild on frames where no point was added, and a
                // line needs at least two points.
                if(_pointList.Count >= 2 && _pointList.Count > count)
                {
                    _lineRenderer.SetVertexCount(_pointList.Count);
                    
                	for(int i = 0 ; i < _pointList.Count ; ++i)
                    {
                        _lineRenderer.SetPosition(i, _pointList[i]);
                	}
                }

            }
            else
            {
                // Releasing the button discards the stroke, so the next press starts a new one.
                _pointList.Clear();
                _lineRenderer.enabled = false;
                _lineRenderer.SetVertexCount(0);
            
            }
        }
    }

}
