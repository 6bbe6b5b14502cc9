/*
 * Holds an ordered list of control points and evaluates a Catmull-Rom curve through them one
 * segment at a time. GetPoint and GetTangent pick the same four nodes around a segment start and
 * clamp the neighbour indices at both ends. Each end tangent is half the difference of the nodes
 * on either side of that end, and the four values go to the cubic Hermite helpers. The length
 * estimate ignores curvature and sums straight distances between consecutive nodes.
 */
using System.Collections.Generic;

namespace Fenrivel.Utility
{
    using UnityEngine;

    public class CatmulSpline
    {
        #region Constructors

        public CatmulSpline()
        {
            m_nodes = new List<Vector3>();
        }

        #endregion

        #region Public Interface

        public int m_nodeCount { get { return m_nodes.Count; } }

        public virtual void AddPoint( Vector3 point )
        {
            m_nodes.Add( point );
        }

        public virtual void Clear()
        {
            m_nodes.Clear();
        }

        public virtual void Remove( int index )
        {
            m_nodes.RemoveAt( index );
        }

        /// <summary>
        /// Sums chord lengths between consecutive nodes. A chord is never longer than the curve
        /// piece through the same two nodes, so the result is at or below the curve length. Nodes
        /// (0,0,0), (3,4,0), (3,4,12) give 5 + 12 = 17, and zero or one node gives 0.
        /// </summary>
        public float GetEstimateSplineLength()
        {
            // this is a very rough version.
            float length = 0.0f;
            if ( m_nodes.Count > 0 )
            { 
                Vector3 previous = m_nodes[0];
                for ( int index = 1; index < m_nodes.Count; ++index )
                {
                    var current = m_nodes[index];
                    length += (previous - current).magnitude;
                    previous = current;
                }
            }

            return length;
        }

        public virtual Vector3 GetPoint( int index, float t = 0 )
        {
            // At t = 0 the Hermite weights are 1, 0, 0, 0, so the result is the start node itself
            // and the neighbour lookups can be skipped.
            if ( t == 0 )
            {
                return m_nodes[index];
            }
            
            // Neighbour indices are clamped to 0..last, so at the ends a node stands in for its
            // missing neighbour. With four nodes and index 2, cp3 clamps from 4 to 3, giving
            // tangent2 = 0.5 * (n3 - n2). The index itself is not clamped and must be within the
            // list.
            int last = m_nodeCount-1;
            Vector3 cp0 = m_nodes[Mathf.Clamp(index - 1, 0, last)];
            Vector3 cp1 = m_nodes[index];
            Vector3 cp2 = m_nodes[Mathf.Clamp(index + 1, 0, last)];
            Vector3 cp3 = m_nodes[Mathf.Clamp(index + 2, 0, last)];

            Vector3 tangent1 = 0.5f * ( cp2 - cp0 );
            Vector3 tangent2 = 0.5f * ( cp3 - cp1 );

            Vector3 point;
            GetHermitePoint( cp1, cp2, tangent1, tangent2, t, out point );
            return point;
        }

        /// <summary>
        /// Returns the derivative with respect to t, not normalized. t = 0 yields exactly tangent1
        /// and t = 1 exactly tangent2.
        /// </summary>
        public virtual Vector3 GetTangent( int index, float t = 0 )
        {
            int last = m_nodeCount-1;

            Vector3 cp0 = m_nodes[Mathf.Clamp(index - 1, 0, last)];
            Vector3 cp1 = m_nodes[index];
            Vector3 cp2 = m_nodes[Mathf.Clamp(index + 1, 0, last)];
            Vector3 cp3 = m_nodes[Mathf.Clamp(index + 2, 0, last)];

            Vector3 tangent1 = 0.5f * ( cp2 - cp0 );
            Vector3 tangent2 = 0.5f * ( cp3 - cp1 );

            Vector3 tangent;
            GetHermiteTangent( cp1, cp2, tangent1, tangent2, t, out tangent );
            return tangent;
            
            
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Cubic Hermite basis weights. At t = 0.5 they are 0.5, 0.5, 0.125 and -0.125, so the
        /// midpoint is the average of the two points plus 0.125 * (tangent1 - tangent2).
        /// </summary>
        protected void GetHermitePoint( Vector3 point1, Vector3 point2, Vector3 tangent1, Vector3 tangent2, float t, out Vector3 point )
        {
            float t2 = t * t;
            float t3 = t2 * t;
            float p0 = 1.0f - 3 * t2 + 2 * t3;
            float p1 = 3 * t2 - 2 * t3;
            float p2 = t3 - 2 * t2 + t;
            float p3 = t3 - t2;

            point = (point1 * p0 ) + (point2 * p1) + (tangent1 * p2) + (tangent2 * p3);
        }

        /// <summary>
        /// Each weight here is the derivative of the matching weight in GetHermitePoint, so the
        /// result is the curve's velocity at t.
        /// </summary>
        protected void GetHermiteTangent( Vector3 point1, Vector3 point2, Vector3 tangent1, Vector3 tangent2, float t, out Vector3 tangent )
        {
            float t2 = t * t;
            float q0 = (-6 * t) + (6 * t2);
            float q1 = (6 * t) -(6 * t2);
            float q2 = (3 * t2) - (4 * t) + 1;
            float q3 = (3 * t2) - (2 * t);

            tangent = (point1 * q0) + (point2 * q1) + (tangent1 * q2) + (tangent2 * q3);
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Protected so subclasses overriding the virtual edit methods can work on the list
        /// directly.
        /// </summary>
        protected List<Vector3> m_nodes;

        #endregion
    } 
}
