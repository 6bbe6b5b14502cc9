/*
 * Builds a translucent copy of every material on the player's mesh and skinned renderers and
 * switches a particle effect with the component's enabled state. Awake disables the component, so
 * OnEnable runs only when something turns it on. The first enable builds the material copies, and
 * enabling or disabling switches particle emission on or off. The copies reach a renderer only
 * through an element's SetInvincibleRender and UnsetInvincibleRender.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerInvincibleRenderer : MonoBehaviour
    {
        public Shader m_InvincibleShader;
        public float m_InvincibleAlpha;
        public GameObject m_PlayerGO;
        public ParticleSystem m_InvincibleParticle;
        public Transform m_itemDockPosition;

        /// <summary>
        /// Holds one renderer's original shared materials and its copies made with the invincible
        /// shader and the starting _Alpha; both arrays keep the same order.
        /// </summary>
        private struct InvincibleElement
        {
            Renderer _renderer;
            Material[] _invincibleMat;
            Material[] _nonInvincibleMat;

            public InvincibleElement(Renderer renderer, Shader invincibleShader, float invincibleAlpha)
            {
                _renderer = renderer;
                _nonInvincibleMat = _renderer.sharedMaterials;
                _invincibleMat = new Material[_nonInvincibleMat.Length];
                for (int i = 0; i < _invincibleMat.Length; ++i)
                {
                    _invincibleMat[i] = Instantiate(_nonInvincibleMat[i]) as Material;
                    _invincibleMat[i].CopyPropertiesFromMaterial(_nonInvincibleMat[i]);
                    _invincibleMat[i].shader = invincibleShader;
                    _invincibleMat[i].SetFloat("_Alpha", invincibleAlpha);
                }
            }
                
            public void SetInvincibleRender()
            {
                _renderer.sharedMaterials = _invincibleMat;
            }

            public void UnsetInvincibleRender()
            {
                _renderer.sharedMaterials = _nonInvincibleMat;
            }
        }
        InvincibleElement[] _invincibleElements;
        bool _isInitialize = false;

        void Awake()
        {
            enabled = false;
        }

        /// <summary>
        /// Builds elements only on the first call. Mesh renderers take the first slots and skinned
        /// renderers follow from index renderers.Length.
        /// </summary>
        private void Initialize()
        {
            if (_isInitialize == false)
            {
                _isInitialize = true;
                Component[] renderers = m_PlayerGO.GetComponentsInChildren(typeof(MeshRenderer));
                Component[] skinnedMeshRenderers = m_PlayerGO.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
                _invincibleElements = new InvincibleElement[renderers.Length + skinnedMeshRenderers.Length];

                int index;
                for (index = 0; index < renderers.Length; ++index)
                {
                    _invincibleElements[index] = new InvincibleElement(renderers[index] as Renderer, m_InvincibleShader, m_InvincibleAlpha);
                }

                for (int i = 0; i < skinnedMeshRenderers.Length; ++i)
                {
                    _invincibleElements[index + i] = new InvincibleElement(skinnedMeshRenderers[i] as Renderer, m_InvincibleShader, m_InvincibleAlpha);
                }
            }
        }

        void OnEnable()
        {
            Initialize();

            m_InvincibleParticle.enableEmission = true;
        }

        void OnDisable()
        {
            // Skips emission when OnEnable has never initialized the component.
            if (_isInitialize == false)
            {
                return;
            }

            m_InvincibleParticle.enableEmission = false;
        }
    }
}
