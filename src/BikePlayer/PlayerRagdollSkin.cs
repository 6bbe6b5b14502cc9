/*
 * Rebinds ragdoll skinned meshes so they reuse the player's mesh, materials and bone layout. Awake
 * pairs each ragdoll SkinnedMeshRenderer with the player renderer of the same name, and indexes
 * every ragdoll transform by name. OnEnable, which Unity calls after Awake, then builds a new bone
 * array for each paired ragdoll renderer. It does this by looking up, by name, the ragdoll
 * transform that matches each player bone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerRagdollSkin : MonoBehaviour
    {
        /// <summary>
        /// Pairs a player renderer with its same-named ragdoll renderer; a default entry has both
        /// fields null, so IsValid is false for it.
        /// </summary>
        private struct SkinnedMeshMapping
        {
            private SkinnedMeshRenderer _playerSkin;
            private SkinnedMeshRenderer _ragdollSkin;

            public SkinnedMeshMapping(SkinnedMeshRenderer playerSkin, SkinnedMeshRenderer ragdollSkin)
            {
                this._playerSkin = playerSkin;
                this._ragdollSkin = ragdollSkin;
            }

            public SkinnedMeshRenderer m_playerSkin { get { return _playerSkin; } }
            public SkinnedMeshRenderer m_ragdollSkin { get { return _ragdollSkin; } }
            public bool IsValid { get { return _ragdollSkin != null && _playerSkin != null; } }
        }

        public GameObject m_playerGO;
        public GameObject m_ragdollGO;

        private SkinnedMeshMapping[] _skinnedMappings;
        private Dictionary<string, Transform> _transformDict;
  
        void Awake()
        {
            Component[] ragdollSkins = m_ragdollGO.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true);
            Component[] playerSkins = m_playerGO.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true);
            // One slot per ragdoll renderer; a slot with no same-named player renderer keeps its
            // default value and is skipped in OnEnable.
            _skinnedMappings = new SkinnedMeshMapping[ragdollSkins.Length];
            //mapping ragdoll skinned part to this skinned part
            for (int i = 0; i < ragdollSkins.Length; ++i)
            {
                for (int j = 0; j < playerSkins.Length; ++j)
                {
                    if (ragdollSkins[i].name == playerSkins[j].name)
                    {
                        _skinnedMappings[i] = new SkinnedMeshMapping(playerSkins[j] as SkinnedMeshRenderer, ragdollSkins[i] as SkinnedMeshRenderer);
                        break;
                    }
                }
            }

            Component[] ragdollTransforms = m_ragdollGO.GetComponentsInChildren(typeof(Transform), true);
            _transformDict = new Dictionary<string, Transform>();
            // Dictionary.Add throws on a repeated key, so every transform under the ragdoll,
            // inactive ones included, must have a unique name.
            foreach (Transform t in ragdollTransforms)
                _transformDict.Add(t.name, t);
        }

        void OnEnable()
        {
            for (int i = 0; i < _skinnedMappings.Length; ++i)
            {
                if (!_skinnedMappings[i].IsValid)
                    continue;
                SkinnedMeshRenderer skinDesc = _skinnedMappings[i].m_ragdollSkin;
                SkinnedMeshRenderer skinSrc = _skinnedMappings[i].m_playerSkin;
                Transform[] refArray = new Transform[skinSrc.bones.Length];
                for (int j = 0; j < refArray.Length; ++j)
                {
                    // Keeps the player's bone order, so bone weights in the copied mesh index the
                    // matching ragdoll bones; a player bone name absent from the ragdoll throws
                    // KeyNotFoundException.
                    refArray[j] = _transformDict[skinSrc.bones[j].name];
                }

                skinDesc.bones = refArray;
                skinDesc.sharedMesh = skinSrc.sharedMesh;
                skinDesc.sharedMaterials = skinSrc.sharedMaterials;
            }
        }
    }
}
