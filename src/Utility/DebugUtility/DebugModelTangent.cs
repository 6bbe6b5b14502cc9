/*
 * Draws each mesh vertex tangent in the Scene view as a green ray with a small sphere at its end.
 * The mesh is found on a MeshFilter or, taking precedence, a SkinnedMeshRenderer. Rays are drawn
 * through a matrix from m_modelTransform, falling back to this transform. Gizmo color and matrix
 * are reset before returning.
 */
using UnityEngine;

namespace Fenrivel.Utility.DebugUtility
{
    public class DebugModelTangent : MonoBehaviour
    {
        public Transform m_modelTransform; 

        public float m_length = 0.05f;
        public float m_arrowSize = 0.005f;

        #region Public Methods

        void OnDrawGizmos ()
        {
            Mesh mesh = null;
            Transform t;
            MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
            if (filter != null && filter.sharedMesh != null)
            {
                mesh = filter.sharedMesh;
            }
            SkinnedMeshRenderer skin = GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
            if (skin != null && skin.sharedMesh != null)
            {
                mesh = skin.sharedMesh;
            }

            if (mesh != null)
            {
                if ( m_modelTransform == null )
                {
                    t = transform;     
                }
                else
                {
                    t = m_modelTransform;
                }

                // Position and rotation are world values, while scale is the transform's local
                // scale.
                Matrix4x4 mat = Matrix4x4.TRS( t.position, t.rotation, t. localScale );
                Gizmos.matrix = mat;

                // draw tangent.
                var tangents = mesh.tangents;
                var vertices = mesh.vertices;

                Gizmos.color = Color.green;
                for ( int i = 0; i < vertices.Length; ++i )
                {
                    // Only xyz of each tangent is drawn; the w handedness sign is dropped. The
                    // tangents array must cover every vertex index.
                    Gizmos.DrawRay(vertices[i], m_length * new Vector3(tangents[i].x, tangents[i].y, tangents[i].z));
                    Gizmos.DrawSphere(vertices[i] + m_length * new Vector3(tangents[i].x, tangents[i].y, tangents[i].z), m_arrowSize);
                }

                // color reset.
                Gizmos.color = Color.white;
                Gizmos.matrix = Matrix4x4.identity;
            }
        }

        #endregion
    }
}
