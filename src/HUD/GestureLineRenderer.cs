/*
 * Draws a polyline as a flat strip mesh. The mesh is rebuilt only when the points or width change,
 * and Graphics.DrawMesh submits it every frame, in edit mode too. Callers size the line with
 * SetVertexCount and then place points with SetPosition; both set the dirty flag that Update
 * consumes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.HUD
{
    [ExecuteInEditMode]
	public class GestureLineRenderer : MonoBehaviour 
	{
		#region Define Public Variable

		// Variable link to Unity's Editor
		public List<Vector3>	m_points;
		public float			m_width = 1.0f;
		public bool				m_useWorldSpace;
		public Material			m_material;
		
		// Property
		public int m_vertexCount 		{ get { return _vertexCount; } }
		#endregion
		
		#region Define Private Variable
		
		private bool			_lineChanged;
		private Mesh			_mesh;
		private bool			_isInitialize;
		private int				_vertexCount;

		private Transform		_cachTransform;
		
		#endregion
		
		#region Define Public Method
		
		/// <summary>
		/// Indexes at or past the vertex count are ignored, though the mesh is still marked for
		/// rebuild.
		/// </summary>
		public void SetPosition(int index, Vector3 position)
		{
			_lineChanged = true;
			if (index < _vertexCount)
			{
				m_points[index] = position;
			}
		}
		
		public void SetWidth(float width)
		{
			_lineChanged = true;
			m_width = width;
		}
		
		/// <summary>
		/// Pads with copies of the last point, or the origin when the list is empty, or trims the
		/// tail, keeping m_points.Count equal to the vertex count that UpdateLine loops over.
		/// </summary>
		public void SetVertexCount(int vertexCount)
		{
			_vertexCount = vertexCount;
			if (m_points.Count < _vertexCount)
			{
				_lineChanged = true;
				
				Vector3 pos = Vector3.zero;
				if (m_points.Count != 0)
				{
					pos = m_points[m_points.Count - 1];
				}
				do
				{
					m_points.Add(pos);
				}
				while (m_points.Count < _vertexCount);
			}
			else if (m_points.Count > _vertexCount)
			{
				_lineChanged = true;
				m_points.RemoveRange(_vertexCount, m_points.Count - _vertexCount);
			}
		}
		
		#endregion
		
		#region Define Private Method
		
		/// <summary>
		/// The mesh is marked dynamic for frequent rewrites and kept out of the saved scene; a null
		/// m_points is replaced with an empty list.
		/// </summary>
		private void Initialize()
		{
			if (!_isInitialize)
			{
				if (m_points == null)
				{
					m_points 			= new List<Vector3>();
				}
				_vertexCount		= m_points.Count;
				
				_cachTransform 		= transform;
				
				_mesh				= new Mesh();
				_mesh.name 			= "GestureLine";
				_mesh.MarkDynamic();
				_mesh.hideFlags 	= HideFlags.HideAndDontSave;
				
				_isInitialize		= true;
				_lineChanged		= true;
			}
		}
		
		#endregion
		
		#region Define Unity's UnityEngine.MonoBehavior Event
		
		private void Awake()
		{
			Initialize();
		}
		
		/// <summary>
		/// Each segment between neighbouring points gets four vertices, two at each end, all lying
		/// on the line itself. Width is not applied to positions: each tangent holds the segment
		/// direction in xyz and plus or minus half of m_width in w. U runs from 0 to 1 along the
		/// line and v is 0 on one side and 1 on the other, e.g. three points give u = 0, 0.5, 1.
		/// </summary>
		private void UpdateLine()
		{
			if (m_points.Count >= 2)
			{
				_mesh.Clear();
				
				var meshVertices 	= new Vector3[4 * (m_points.Count - 1)];
				var meshNormals		= new Vector4[4 * (m_points.Count - 1)];
				var meshUvs 		= new Vector2[4 * (m_points.Count - 1)];
				var meshTris 		= new int[6 * (m_points.Count - 1)];

				
				for (int i = 0 ; i < _vertexCount - 1 ; i++)
				{	
					int tmpI4 	= 4 * i;
					
					meshVertices[tmpI4] 	= m_points[i];
					meshVertices[tmpI4+1] 	= m_points[i];
					meshVertices[tmpI4+2] 	= m_points[i+1];
					meshVertices[tmpI4+3] 	= m_points[i+1];
					
					Vector3 dir				= (m_points[i+1] - m_points[i]).normalized;
	
					Vector4 normal			= new Vector4(dir.x, dir.y, dir.z);
				
					meshNormals[tmpI4]			= normal;
					meshNormals[tmpI4].w		= 0.5f * m_width;
					meshNormals[tmpI4 + 1]		= normal;
					meshNormals[tmpI4 + 1].w	= -0.5f * m_width;
					meshNormals[tmpI4 + 2]		= normal;
					meshNormals[tmpI4 + 2].w	= 0.5f * m_width;
					meshNormals[tmpI4 + 3]		= normal;
					meshNormals[tmpI4 + 3].w	= -0.5f * m_width;
					
					meshUvs[tmpI4]			= new Vector2((float)i / (m_points.Count - 1), 0);
					meshUvs[tmpI4 + 1]		= new Vector2((float)i / (m_points.Count - 1), 0);
					meshUvs[tmpI4 + 2]		= new Vector2((float)(i + 1) / (m_points.Count - 1), 0);
					meshUvs[tmpI4 + 3]		= new Vector2((float)(i + 1) / (m_points.Count - 1), 0);
					
					meshUvs[tmpI4 + 1].y	= 1;
					meshUvs[tmpI4 + 3].y	= 1;
				}
				
				for (int i = 0 ; i < _vertexCount - 1 ; i++)
				{
					int tmpI6 			= i * 6;
					int tmpI4			= i * 4;
					// Two triangles per segment, (0, 2, 1) and (1, 2, 3) relative to its first
					// vertex.
					meshTris[tmpI6]		= tmpI4;
					meshTris[tmpI6 + 1]	= tmpI4 + 2;
					meshTris[tmpI6 + 2]	= tmpI4 + 1;
					meshTris[tmpI6 + 3]	= tmpI4 + 1;
					meshTris[tmpI6 + 4]	= tmpI4 + 2;
					meshTris[tmpI6 + 5]	= tmpI4 + 3;
				}
				
				_mesh.vertices 		= meshVertices;
				_mesh.uv 			= meshUvs;
				_mesh.tangents 		= meshNormals;
				_mesh.SetTriangles(meshTris, 0);
				_mesh.RecalculateBounds();
			}
		}
		
		private void Update()
		{
			if (_lineChanged)
			{
				_lineChanged	= false;
				UpdateLine();
			}
			
			// World-space lines use the identity matrix, so points are read as world coordinates;
			// otherwise they follow this transform.
			if (_vertexCount >= 2 && _mesh != null && m_material != null)
			{
				if (m_useWorldSpace)
				{
					Graphics.DrawMesh(_mesh, Matrix4x4.identity, m_material, gameObject.layer);
				}
				else
				{
					Graphics.DrawMesh(_mesh, _cachTransform.localToWorldMatrix, m_material, gameObject.layer);
				}
			}
		}
		#endregion
	}
}
