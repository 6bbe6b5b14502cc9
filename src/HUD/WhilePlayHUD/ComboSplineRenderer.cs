/*
 * Draws the combo path as a CatmulSpline through a LineRenderer, sampling _samplePerSegment
 * vertices per segment. Points go in reversed, so the list's first point is the spline's last
 * node; RemoveFirstComboPoint drops that node and shrinks the vertex count, and SetFingerPoint
 * overwrites the final vertex.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Utility;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
	public class ComboSplineRenderer
	{
		private LineRenderer _lineRenderer;
		private CatmulSpline _catmulSpline;
		private readonly int _samplePerSegment;
		private readonly float _offset_z;

		public ComboSplineRenderer(LineRenderer lineRenderer, int samplePerSegment, float offset_z)
		{
			_lineRenderer = lineRenderer;
			_catmulSpline = new CatmulSpline();
			_samplePerSegment = samplePerSegment;
			_offset_z = offset_z;
		}
		private int _vertexCount
		{
			// With n nodes and s samples this is s*(n-1)+1, e.g. 3 nodes at 4 samples give 9; with
			// no nodes it is 1-s, which can be negative.
			get{ return _samplePerSegment * (_catmulSpline.m_nodeCount - 1) + 1;}
		}

		public void SetComboPoints(List<Vector3> comboPoints)
		{
			for(int i=comboPoints.Count-1; i>=0; i--)
			{
				Vector3 pos = comboPoints[i];
				pos.z = _offset_z;
				_catmulSpline.AddPoint(pos);
			}

			_lineRenderer.SetVertexCount(_vertexCount);
			for(int i=0; i<_vertexCount; i++)
			{
				// Maps vertex i to a spline parameter from 0 to n-1: with 9 vertices and 3 nodes,
				// vertex 5 gets 2*5/8 = 1.25, segment 1 at 25 %.
				float segmentPercent = _vertexCount > 1 ? ((_catmulSpline.m_nodeCount-1.0f) * i) / (_vertexCount - 1) : 0f;

				int segment = (int)segmentPercent;
				float segmentOffsetPercent = segmentPercent - segment;

				_lineRenderer.SetPosition(i,  
					_catmulSpline.GetPoint(segment, segmentOffsetPercent));
			}
		}

		public void RemoveFirstComboPoint()
		{
			_catmulSpline.Remove(_catmulSpline.m_nodeCount-1);

			int vertexCount = _vertexCount;
			if(vertexCount < 0)
			{
				_lineRenderer.SetVertexCount(0);
			}
			else
			{
				_lineRenderer.SetVertexCount(vertexCount);
			}
		}

		public void Clear()
		{
			_catmulSpline.Clear();
			_lineRenderer.SetVertexCount(0);
		}

		public void SetFingerPoint(Vector3 pos)
		{
			pos.z = _offset_z;

			int vertexCount = _vertexCount;
			if(vertexCount > 0)
			{
				_lineRenderer.SetPosition(_vertexCount - 1, pos);
			}
		}
	}
}
