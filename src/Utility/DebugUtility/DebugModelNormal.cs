/*
 * Draws each mesh vertex normal in the Scene view as a green ray with a sphere at its tip. The
 * mesh is taken from a MeshFilter and replaced by a SkinnedMeshRenderer's shared mesh when one is
 * present. It is drawn through a gizmo matrix built from m_modelTransform, or this object's
 * transform if that is unset. Gizmo color and matrix are restored at the end.
 */
namespace Fenrivel.Utility.DebugUtility
{
    using UnityEngine;

    public class DebugModelNormal : MonoBehaviour
    {
        public Transform m_modelTransform; 

        /// <summary>
        /// Ray length in mesh-local units, before the gizmo matrix scales it. m_arrowSize is the
        /// radius of the tip sphere.
        /// </summary>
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

                Matrix4x4 mat = Matrix4x4.TRS( t.position, t.rotation, t. localScale );
                Gizmos.matrix = mat;

                // draw normal.
                {
                    var normals = mesh.normals;
                    var vertices = mesh.vertices;

                    Gizmos.color = Color.green;
                    for ( int i = 0; i < vertices.Length; ++i )
                    {
                        // Normals are indexed by vertex, so the normals array must be at least as
                        // long as vertices.
                        Gizmos.DrawRay(vertices[i], m_length * normals[i]);
                        Gizmos.DrawSphere(vertices[i] + m_length * normals[i], m_arrowSize);
                    }
                }

                // color reset.
                Gizmos.color = Color.white;
                Gizmos.matrix = Matrix4x4.identity;
            }
        }

        #endregion

    } 
}
