/*
 * Wraps a Renderer so that skinned and plain mesh renderers can be handled the same way. The
 * constructor keeps whichever kind the renderer is, and for a plain renderer it also keeps its
 * MeshFilter. The material and mesh properties then read or write the shared asset on that
 * component. SetBone rebinds a skinned renderer's bones by name under a new root.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Customization
{
    public class MeshRendererWarper
    {
        private SkinnedMeshRenderer _smr;
        private MeshRenderer _mr;
        private MeshFilter _mf;

        /// <summary>
        /// Only one path is kept: _smr for a skinned renderer, or _mr and _mf for a mesh renderer.
        /// Any other renderer type leaves all three null, so m_isAlive is false.
        /// </summary>
        public MeshRendererWarper( Renderer renderer)
        {
            _smr = renderer as SkinnedMeshRenderer;
            if (_smr == null)
            {
                _mr = renderer as MeshRenderer;
                if (_mr != null)
                {
                    _mr.material = _mr.material; // force to create instance
                    _mf = renderer.GetComponent(typeof(MeshFilter)) as MeshFilter;
                }
            }
            else
            {
                _smr.material = _smr.material; // force to create material instance
                _mr = null;
                _mf = null;
            }
        }

        public Material m_shareMaterial
        {
            get
            {
                if (_smr != null)
                    return _smr.sharedMaterial;
                else if (_mr != null)
                    return _mr.sharedMaterial;

                return null;
            }
            set
            {
                if (_smr != null)
                    _smr.sharedMaterial = value;
                else
                    _mr.sharedMaterial = value;
            }
        }

        /// <summary>
        /// A plain renderer's mesh lives on its MeshFilter, so the filter is used instead of the
        /// renderer. Without a filter, the getter gives null and the setter does nothing.
        /// </summary>
        public Mesh m_shareMesh
        {
            get
            {
                if (_smr != null)
                    return _smr.sharedMesh;
                else if (_mf != null)
                    return _mf.sharedMesh;

                return null;
            }
            set
            {
                if (_smr != null)
                    _smr.sharedMesh = value;
                else if( _mf != null)
                    _mf.sharedMesh = value;
            }
        }

        /// <summary>
        /// Plain mesh renderers have no bones and report 0.
        /// </summary>
        public int m_boneCount
        {
            get
            {
                if (_smr == null)
                    return 0;

                return _smr.bones.Length;
            }
        }
        public bool m_isAlive
        {
            get { return _smr != null || _mr != null || _mf != null; }
        }
        /// <summary>
        /// Builds the bone array in the order of the stored names, so the indices match those the
        /// mesh's bone weights use. A name with no match under root still adds a null at its index
        /// to keep the order. Inactive children are searched too, and the first transform with a
        /// matching name wins.
        /// </summary>
        public void SetBone( Transform root, BoneNameInfo boneNamesInfo)
        {
            if (_smr != null && boneNamesInfo != null && boneNamesInfo.m_boneName != null && root != null)
            {
                string[] boneNames = boneNamesInfo.m_boneName;
                List<Transform> boneTransformList = new List<Transform>();

                Component[] boneComponents = root.GetComponentsInChildren(typeof(Transform), true);

                if (boneComponents == null || boneComponents.Length == 0)
                    return;

                for(int i =0; i < boneNames.Length; i++)
                {
                    string boneName = boneNames[i];
                    Transform boneTransform = null;
                    foreach (Transform bone in boneComponents)
                    {
                        if (bone.name == boneName)
                        {
                            boneTransform = bone;
                            break;
                        }
                    }
                    boneTransformList.Add(boneTransform);
                }

                _smr.bones = boneTransformList.ToArray();
            }
        }
    }
}
