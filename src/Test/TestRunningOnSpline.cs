/*
 * Moves a transform along a road spline at a constant world speed and lets horizontal input choose
 * which of two branches is appended to the spline. m_splinePoints1 is the trunk, and
 * m_splinePoints2 and m_splinePoints3 are the branches. Both branches have their start tangent
 * pinned to the trunk's end tangent, so they leave it smoothly. The editor draws all three splines
 * as gizmos. During play, Update advances along the running spline and then checks input; a branch
 * is chosen at most once per run.
 */
using UnityEngine;
using Fenrivel.BikePlayer;

namespace Fenrivel.Test
{
    public class TestRunningOnSpline : MonoBehaviour
    {
        public Transform[] m_splinePoints1;

        public Transform[] m_splinePoints2;

        public Transform[] m_splinePoints3;

        public Transform m_movingTransform;

        public float m_speed = 10;

        private RoadSpline _runningSpline;

        private RoadSpline _roadSplineGizmos1;

        private RoadSpline _roadSplineGizmos2;

        private RoadSpline _roadSplineGizmos3;

        private int _currentSplineIndex;

        private float _currentNormalizeSpline;

        /// <summary>
        /// Set once a branch has been appended, so later input cannot append another.
        /// </summary>
        private bool _chooseNextRoadYet;

        private string _debugGUI;

    	/// <summary>
    	/// The gizmo splines are rebuilt on every draw, so moving a point transform in the editor
    	/// updates the preview at once.
    	/// </summary>
    	void OnDrawGizmos() {
            CreateRoadSpline(m_splinePoints1, ref _roadSplineGizmos1);
            CreateRoadSpline(m_splinePoints2, ref _roadSplineGizmos2);
            CreateRoadSpline(m_splinePoints3, ref _roadSplineGizmos3);

            // The tangent is pinned only when all three splines are valid, because the trunk's
            // last node is read.
            if(_roadSplineGizmos1.m_nodeCount >= 2 && _roadSplineGizmos2.m_nodeCount >= 2 &&
               _roadSplineGizmos3.m_nodeCount >= 2)
            {
                _roadSplineGizmos2.FixedTangent(0, 
                                                     _roadSplineGizmos1.GetTangent(_roadSplineGizmos1.m_nodeCount-1, 
                                                                                   0.0f));
                _roadSplineGizmos3.FixedTangent(0, 
                                                     _roadSplineGizmos1.GetTangent(_roadSplineGizmos1.m_nodeCount-1, 
                                                                                   0.0f));
            }

            DrawRoadGizmos(_roadSplineGizmos1);
            DrawRoadGizmos(_roadSplineGizmos2);
            DrawRoadGizmos(_roadSplineGizmos3);
        }

        void DrawRoadGizmos(RoadSpline roadSpline)
        {
            if (roadSpline.m_nodeCount>=2)
            {
                        Vector3 lineStart = roadSpline.GetPoint(0, 0.0f);
                        // The whole spline is sampled in 100 steps. Example: with 4 nodes, i = 50
                        // gives sampleT 1.5, so segment 1 at t 0.5; i = 100 gives segment 3 at t
                        // 0.
                        for(int i = 1 ; i <= 100 ; ++i)
                        {
                            float sampleT = (roadSpline.m_nodeCount - 1.0f)* i / 100;
                            int currentSegment = (int)sampleT;
                            float segmentT = sampleT - currentSegment;
                            Vector3 lineEnd = roadSpline.GetPoint(currentSegment, segmentT);
                            Gizmos.color = Color.yellow;
                            Gizmos.DrawLine(lineStart, lineEnd);
                            
                            lineStart = lineEnd;
                		}
            }
        }

        void CreateRoadSpline(Transform[] points, ref RoadSpline roadSpline)
        {
            // An existing instance is reused and cleared, which avoids allocating on every gizmo
            // draw.
            if (roadSpline==null)
            {
                roadSpline = new RoadSpline();
            }

            roadSpline.Clear();

            if (points != null && points.Length >= 2)
            {
                foreach (Transform point in points)
                {
                    // One unassigned transform leaves the spline empty, so the callers' node-count
                    // checks skip it.
                    if (point == null)
                    {
                        roadSpline.Clear();
                        return;
                    }

                    // Every node gets a fixed width of 2.
                    roadSpline.AddPointWithWidth(point.position, 2.0f);
                }
            }
        }

        void AddSplinePoint(Transform[] points, int startIndex, RoadSpline roadSpline)
        {
            if (points != null && points.Length >= 1)
            {
                // Appending starts at startIndex; callers pass 1, so the branch's first transform
                // is not added.
                for(int i = startIndex; i < points.Length; ++i)
                {
                    Transform point = points[i];
                    roadSpline.AddPointWithWidth(point.position, 2.0f);
                }   
            }
        }

        void Start()
        {
            _chooseNextRoadYet = false;
            _debugGUI = "Choose Left";
            _currentSplineIndex = 0;
            _currentNormalizeSpline = 0.0f;
            // _runningSpline is the one the transform follows; the three gizmo splines are kept
            // separately.
            CreateRoadSpline(m_splinePoints1, ref _runningSpline);
            CreateRoadSpline(m_splinePoints1, ref _roadSplineGizmos1);
            CreateRoadSpline(m_splinePoints2, ref _roadSplineGizmos2);
            CreateRoadSpline(m_splinePoints3, ref _roadSplineGizmos3);

            _roadSplineGizmos2.FixedTangent(0, 
                                                 _roadSplineGizmos1.GetTangent(_roadSplineGizmos1.m_nodeCount-1, 
                                                                               0.0f));
            _roadSplineGizmos3.FixedTangent(0, 
                                                 _roadSplineGizmos1.GetTangent(_roadSplineGizmos1.m_nodeCount-1, 
                                                                               0.0f));

        }
	
        void UpdateMoving()
        {
            // Movement stops once the index reaches the last node, because no segment begins
            // there.
            if (_currentSplineIndex >= _runningSpline.m_nodeCount - 1)
            {
                return;       
            }

            // Dividing by the tangent length converts world speed into a rate along the segment.
            // Example: speed 10 with tangent length 20 advances t by 0.5 per second.
            float normalizeSplinePerSecond = m_speed / _runningSpline.GetTangent(_currentSplineIndex, 
                                                                                 _currentNormalizeSpline).magnitude;

            _currentNormalizeSpline += normalizeSplinePerSecond*Time.deltaTime;
            // Overflow carries into the next segment, so t = 1.02 becomes segment + 1 at t 0.02.
            if (_currentNormalizeSpline > 1.0f)
            {
                _currentNormalizeSpline--;
                _currentSplineIndex++;
            }
            m_movingTransform.position =  _runningSpline.GetPoint(_currentSplineIndex, _currentNormalizeSpline);
            m_movingTransform.forward = _runningSpline.GetTangent(_currentSplineIndex, 
                                                                  _currentNormalizeSpline).normalized;
        }

        void UpdateNextRoad()
        {
            if (_chooseNextRoadYet)
            {
                return;
            }

            float input = Input.GetAxis("Horizontal");

            if (input > 0.5f)
            {
                _chooseNextRoadYet = true;

                // The running spline's end tangent is pinned before the branch nodes are added, so
                // its shape up to the join stays as it was.
                _runningSpline.FixedTangent(_runningSpline.m_nodeCount-1, 
                                                 _runningSpline.GetTangent(_runningSpline.m_nodeCount-1, 
                                                                           0.0f));
                _debugGUI = "Choose Right";
                AddSplinePoint(m_splinePoints2, 1, _runningSpline);
            }
            else if (input < -0.5f)
            {
                _chooseNextRoadYet = true;

                _runningSpline.FixedTangent(_runningSpline.m_nodeCount-1, 
                                                 _runningSpline.GetTangent(_runningSpline.m_nodeCount-1, 
                                                                           0.0f));
                _debugGUI = "Choose Left";
                AddSplinePoint(m_splinePoints3, 1, _runningSpline);
            }
            else if (_currentSplineIndex >= _runningSpline.m_nodeCount - 2)
            {
                _chooseNextRoadYet = true;

                _runningSpline.FixedTangent(_runningSpline.m_nodeCount-1, 
                                                 _runningSpline.GetTangent(_runningSpline.m_nodeCount-1, 
                                                                           0.0f));
                _debugGUI = "Choose Left";
                AddSplinePoint(m_splinePoints3, 1, _runningSpline);
            }
        }

        void Update()
        {
            UpdateMoving();

            UpdateNextRoad();
        }

        void OnGUI()
        {
            GUILayout.Label(_debugGUI);
        }
    }
}
