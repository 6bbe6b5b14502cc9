/*
 * Extends the base Catmull spline with a width per node and optional fixed tangents, describing a
 * road's centreline and width. Node positions live in the base class's m_nodes and widths in the
 * parallel m_nodeWidths. To keep both lists aligned, nodes must be added through AddPointWithWidth
 * or AddPoint and removed through Remove. Points and tangents between node index and index + 1
 * come from a Hermite segment. Its end tangents are either fixed by the caller or derived
 * Catmull-Rom style from neighbouring nodes.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections.Generic;
using Fenrivel.Utility;

namespace Fenrivel.BikePlayer
{
    public class RoadSpline : CatmulSpline
    {
        protected List<float> m_nodeWidths;
        LineRenderer[] _lineRenderer;
        /// <summary>
        /// Keyed by node position, not index, so nodes sharing a position share a fixed tangent.
        /// </summary>
        protected Dictionary<Vector3, Vector3> _fixedTangent;

        public RoadSpline()
            : base()
        {
            m_nodeWidths = new List<float>();
            _fixedTangent = new Dictionary<Vector3, Vector3>();
        }

        public override void Remove(int index)
        {
            // Drops the node's fixed tangent before the node itself, since the key is read from
            // m_nodes.
            UnfixedTangent(index);
            m_nodeWidths.RemoveAt(index);
            base.Remove(index);
        }

        public override void AddPoint(Vector3 point)
        {
            AddPointWithWidth(point, 0.0f);
        }

        public void FixedTangent(int index, Vector3 tangent)
        {
            FixedTangent(m_nodes[index], tangent);
        }

        public void FixedTangent(Vector3 point, Vector3 tangent)
        {
            // Dictionary.Add throws if this position already has a fixed tangent.
            _fixedTangent.Add(point, tangent);
        }

        public void UnfixedTangent(int index)
        {
            UnfixedTangent(m_nodes[index]);
        }

        public void UnfixedTangent(Vector3 point)
        {
            _fixedTangent.Remove(point);
        }

        public void AddPointWithWidth(Vector3 point, float width)
        {	
            m_nodes.Add(point);	
            m_nodeWidths.Add(width);
        }
		
        //Read more at http://docs.unity3d.com/ScriptReference/Mathf.Hermite.html
        private void GetPointAndTangent(int index, out Vector3 p1, out Vector3 p2, out Vector3 tangent1, out Vector3 tangent2)
        {
            // Neighbour indices clamp to the ends: at index 0, pp1 is node 0, so tangent1 becomes
            // half of node1 minus node0.
            Vector3 pp1 = m_nodes[Mathf.Clamp(index - 1, 0, m_nodeCount - 1)];
            p1 = m_nodes[index];
            p2 = m_nodes[Mathf.Clamp(index + 1, 0, m_nodeCount - 1)];
            Vector3 pp2 = m_nodes[Mathf.Clamp(index + 2, 0, m_nodeCount - 1)];

            // A fixed tangent replaces the Catmull-Rom tangent, which is half the vector from the
            // previous node to the next.
            if (!_fixedTangent.TryGetValue(p1, out tangent1))
            {
                tangent1 = 0.5f * (p2 - pp1);
            }

            if (!_fixedTangent.TryGetValue(p2, out tangent2))
            {
                tangent2 = 0.5f * (pp2 - p1);
            }
        }

        public override Vector3 GetPoint(int index, float t = 0)
        {
            // Returns the node exactly at t 0, without evaluating the curve.
            if (t == 0.0f)
                return m_nodes[index];

            Vector3 p1;
            Vector3 p2;
            Vector3 tangent1;
            Vector3 tangent2;
            GetPointAndTangent(index, out p1, out p2, out tangent1, out tangent2);

            Vector3 p;
            GetHermitePoint(p1, p2, tangent1, tangent2, t, out p);
            return p;
        }

        public override Vector3 GetTangent(int index, float t = 0)
        {
            Vector3 p1;
            Vector3 p2;
            Vector3 tangent1;
            Vector3 tangent2;
            GetPointAndTangent(index, out p1, out p2, out tangent1, out tangent2);
            Vector3 tg;
            GetHermiteTangent(p1, p2, tangent1, tangent2, t, out tg);
            return tg;
        }
        public override void Clear()
        {
            m_nodeWidths.Clear();
			_fixedTangent.Clear();
            base.Clear();
        }

        public float GetWidth(int index, float t = 0)
        {
            if (t == 0.0f)
                return m_nodeWidths[index];

            int next = index + 1;
            // On the last node the next index clamps to itself, so the width stays constant.
            if (next >= m_nodeCount)
            {
                next = m_nodeCount - 1;
            }

            // Linear blend: widths 2 and 4 at t 0.25 give 2·0.75 + 4·0.25 = 2.5.
            return m_nodeWidths[index] * (1.0f - t) + m_nodeWidths[next] * t;
        }

        /// <summary>
        /// Calls are compiled out unless the DEBUG_VISUAL symbol is defined. Draws the road's left
        /// and right edges as two lines of sample + 1 vertices, or destroys the renderer components
        /// and drops the array when there are two nodes or fewer.
        /// </summary>
        [Conditional("DEBUG_VISUAL")]
        public void CreateDebugLineRenderer(int sample)
        {
            if (m_nodeCount > 2)
            {
                if (_lineRenderer == null)
                {
                    _lineRenderer = new LineRenderer[2];
                }

                LineRenderer leftLineRenderer = _lineRenderer[0];
                LineRenderer rightLineRenderer = _lineRenderer[1];
				
                if (leftLineRenderer == null)
                {
                    GameObject lineGO = new GameObject("LineLeft");
                    leftLineRenderer = lineGO.AddComponent(typeof(LineRenderer)) as LineRenderer;
                    _lineRenderer[0] = leftLineRenderer;
                }
				
                if (rightLineRenderer == null)
                {
                    GameObject lineGO = new GameObject("LineRight");
                    rightLineRenderer = lineGO.AddComponent(typeof(LineRenderer)) as LineRenderer;
                    _lineRenderer[1] = rightLineRenderer;
                }

                leftLineRenderer.SetVertexCount(sample + 1);
                leftLineRenderer.SetWidth(0.05f, 0.05f);
                leftLineRenderer.useWorldSpace = true;

                rightLineRenderer.SetVertexCount(sample + 1);
                rightLineRenderer.SetWidth(0.05f, 0.05f);
                rightLineRenderer.useWorldSpace = true;

                for (int i = 0; i <= sample; ++i)
                {
                    // Spreads samples over the whole spline: with 5 nodes and 8 samples, i 3 gives
                    // 1.5, meaning segment 1 at t 0.5; i 8 gives node 4 at t 0.
                    float ind = ((float)m_nodeCount - 1.0f) * i / sample;
                    int index = (int)ind;
                    float t = ind - index;

                    Vector3 point = GetPoint(index, t);
                    Vector3 tangent = GetTangent(index, t);
                    // Horizontal direction perpendicular to the road; the edges sit half the width
                    // to each side of it.
                    Vector3 dir = Vector3.Cross(Vector3.up, tangent).normalized;
                    float width = GetWidth(index, t);

                    leftLineRenderer.SetPosition(i, point + 0.5f * width * dir);
                    rightLineRenderer.SetPosition(i, point - 0.5f * width * dir);
                }
            }
            else
            {
                if (_lineRenderer != null)
                {
                    foreach (LineRenderer lr in _lineRenderer)
                    {
                        GameObject.Destroy(lr);
                    }

                    _lineRenderer = null;
                }
            }
        }
    }
}
