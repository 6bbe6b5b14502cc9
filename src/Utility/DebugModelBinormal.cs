/*
 * Draws, in the Scene view, a green ray with a small sphere at its tip from each mesh vertex along
 * its binormal. The mesh comes from a MeshFilter, or from a SkinnedMeshRenderer when that has a
 * mesh. The gizmo matrix is built from m_modelTransform, or this transform if unset, so mesh-local
 * vertex data is placed in world space. Color and matrix are reset afterwards so later gizmo
 * drawing is unaffected.
 */
using UnityEngine;

namespace Fenrivel.Utility
{
    public class DebugModelBinormal : MonoBehaviour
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
            // Checked after the MeshFilter, so a skinned mesh takes precedence when both exist.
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

                // Takes world position and rotation but the local scale of the chosen transform.
                Matrix4x4 mat = Matrix4x4.TRS( t.position, t.rotation, t. localScale );
                Gizmos.matrix = mat;

                // draw binormal.
                var tangents = mesh.tangents;
                var normals = mesh.normals;
                var vertices = mesh.vertices;

                Gizmos.color = Color.green;
                for ( int i = 0; i < vertices.Length; ++i )
                {
                    // Binormal is cross(normal, tangent.xyz) times tangent.w, the handedness sign
                    // stored in mesh tangents. Tangents and normals are indexed per vertex, so
                    // both arrays must be as long as vertices.
                    Vector3 binormal = tangents[i].w * Vector3.Cross(normals[i], new Vector3(tangents[i].x, tangents[i].y, tangents[i].z));
                    Gizmos.DrawRay(vertices[i], m_length * binormal);
                    Gizmos.DrawSphere(vertices[i] + m_length * binormal, m_arrowSize);
                }

                // color reset.
                Gizmos.color = Color.white;
                Gizmos.matrix = Matrix4x4.identity;
            }
        }

        #endregion
    }
}
