/*
 * Serializable per-model-type variant of a part. It holds the mesh, bone names, icon, textures and
 * mask color bits, and reads its part slot and IDs through the NewPartInfo that owns it.
 */
using UnityEngine;
using System;

namespace Fenrivel.Customization
{
    [Serializable]
    public class PartCustomElement
    {
        [SerializeField]
        private EModelType _modelType;
        [SerializeField]
        private Texture2D _icon;
        [SerializeField]
        private BoneNameInfo _boneInfo;

        [SerializeField]
        private Mesh _mesh;

        [SerializeField]
        [HideInInspector]
        private Texture2D _baseTexture;

        [HideInInspector]
        [SerializeField]
        private Texture2D _maskTexture;

        [HideInInspector]
        [SerializeField]
        private byte _maskColor;

        /// <summary>
        /// Runtime back-reference set only by Initialize, which NewPartInfo.Initialize calls.
        /// m_part, m_id, m_partId and m_setId need it.
        /// </summary>
        [NonSerialized]
        private NewPartInfo _newPartInfo;


//------------------------------------------------------
        public BoneNameInfo m_boneInfo
        {
            get { return _boneInfo; }
        }
        public Mesh m_mesh
        {
            get { return _mesh; }
        }

        public EModelType m_modelType
        {
            get { return _modelType; }
        }

        public EPart m_part
        {
            get { return _newPartInfo.m_part; }
        }

        public Texture2D m_icon
        {
            get { return this._icon; }
        }

        public Texture2D m_baseTexture
        {
            get { return this._baseTexture; }
        }

        public Texture2D m_maskTexture
        {
            get { return this._maskTexture; }
        }

        public byte m_maskColor
        {
            get { return this._maskColor; }
        }

        /// <summary>
        /// Part ID followed by the model type name, so part "S13" for model type MALE gives
        /// "S13MALE".
        /// </summary>
        public string m_id
        {
            get { return _newPartInfo.m_id + _modelType.ToString(); }
        }

        public string m_partId
        {
            get { return _newPartInfo.m_id; }
        }

        public string m_setId
        {
            get { return _newPartInfo.m_setID; }
        }

        /// <summary>
        /// Counts the stored bone names. It is 0 when no bone info is assigned.
        /// </summary>
        public int m_boneCount
        {
            get
            {
                if (m_boneInfo == null)
                    return 0;

                return _boneInfo.m_boneName.Length;
            }
        }

        public void Initialize( NewPartInfo newPartInfo)
        {
            _newPartInfo = newPartInfo;
        }

        /// <summary>
        /// Bitwise test: true when the color mask shares any bit with _maskColor. For example,
        /// _maskColor 0b0101 with a mask of 0b0100 gives true.
        /// </summary>
        public bool HasColorMask( EColorMask colorMask)
        {
            return ( _maskColor &(byte) colorMask) > 0;
        }



    }
}
