/*
 * Makes the player model translucent while fast-forward is active, with optional blinking. TurnOn
 * enables the component, builds a translucent copy of every material on the player's mesh and
 * skinned renderers the first time it runs, swaps those copies in and starts the particle
 * emission. StartBlinking then makes Update pulse the copies' alpha. Disabling the component runs
 * OnDisable, which stops blinking, resets its timer, stops emission and puts the original shared
 * materials back.
 */
using UnityEngine;
using Fenrivel;
using Fenrivel.BikePlayer;

namespace Fenrivel.BikePlayer
{
    public class PlayerFastForwardRenderer : MonoBehaviour
    {
        public Shader m_InvisibleShader;
        public float m_InvisibleAlpha;
        public GameObject m_PlayerGO;
        public ParticleSystem m_InvisibleParticle;
        public Transform m_itemDockPosition;

        /// <summary>
        /// Pairs one renderer with its original shared materials and a parallel array of
        /// translucent copies, so the two sets can be swapped without rebuilding materials.
        /// </summary>
        private struct InvisibleElement
        {
            Renderer _renderer;
            Material[] _invisibleMat;
            Material[] _nonInvisibleMat;

            /// <summary>
            /// Each copy is instantiated from its original, takes over its properties, then gets
            /// the translucent shader and the starting _Alpha. The copies are made once here and
            /// reused on every later swap.
            /// </summary>
            public InvisibleElement(Renderer renderer, Shader invisibleShader, float invisibleAlpha)
            {
                _renderer = renderer;
                _nonInvisibleMat = _renderer.sharedMaterials;
                _invisibleMat = new Material[_nonInvisibleMat.Length];
                for (int i = 0; i < _invisibleMat.Length; ++i)
                {
                    _invisibleMat[i] = Instantiate(_nonInvisibleMat[i]) as Material;
                    _invisibleMat[i].CopyPropertiesFromMaterial(_nonInvisibleMat[i]);
                    _invisibleMat[i].shader = invisibleShader;
                    _invisibleMat[i].SetFloat("_Alpha", invisibleAlpha);
                }
            }

            /// <summary>
            /// Writes only to the copies, so alpha changes are visible only while
            /// SetInvisibleRender has them installed.
            /// </summary>
            public void SetAlphaValue(float invisibleAlpha)
            {
                for (int i = 0; i < _invisibleMat.Length; ++i)
                {
                    _invisibleMat[i].SetFloat("_Alpha", invisibleAlpha);
                }
            }

            public void SetInvisibleRender()
            {
                _renderer.sharedMaterials = _invisibleMat;
            }

            public void UnsetInvisibleRender()
            {
                _renderer.sharedMaterials = _nonInvisibleMat;
            }
        }
        InvisibleElement[] _invisibleElements;
        /// <summary>
        /// Set once Initialize has built _invisibleElements; OnDisable checks it so it never walks
        /// an array that was not built.
        /// </summary>
        bool _isInitialize = false;

        /// <summary>
        /// Starts disabled so Update does nothing until TurnOn enables the component.
        /// </summary>
        void Awake()
        {
            enabled = false;
            _doBlinking = false;
        }

        /// <summary>
        /// The body runs only on the first call, so renderers added to the player afterwards get no
        /// translucent copy. Mesh renderers fill the array first; after the first loop index equals
        /// their count, so skinned renderers follow from that slot.
        /// </summary>
        private void Initialize()
        {
            if (_isInitialize == false)
            {
                _isInitialize = true;
                Component[] renderers = m_PlayerGO.GetComponentsInChildren(typeof(MeshRenderer));
                Component[] skinnedMeshRenderers = m_PlayerGO.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
                _invisibleElements = new InvisibleElement[renderers.Length + skinnedMeshRenderers.Length];

                int index;
                for (index = 0; index < renderers.Length; ++index)
                {
                    _invisibleElements[index] = new InvisibleElement(renderers[index] as Renderer, m_InvisibleShader, m_InvisibleAlpha);
                }

                for (int i = 0; i < skinnedMeshRenderers.Length; ++i)
                {
                    _invisibleElements[index + i] = new InvisibleElement(skinnedMeshRenderers[i] as Renderer, m_InvisibleShader, m_InvisibleAlpha);
                }
            }
        }

        private bool _doBlinking;
        private float _currentBlinkDuration;
        /// <summary>
        /// Only sets the flag; the pulsing happens in Update, which runs only while the component
        /// is enabled, and the next TurnOn clears the flag again.
        /// </summary>
        public void StartBlinking()
        {
            _doBlinking = true;
        }

        public void TurnOn()
        {
            enabled = true;
            _doBlinking = false;

            Initialize();

            if (m_InvisibleParticle != null)
            {
                m_InvisibleParticle.enableEmission = true;
            }

            // Alpha is reset to m_InvisibleAlpha on every swap because blinking may have left the
            // copies at another value.
            for (int i = 0; i < _invisibleElements.Length; ++i)
            {
                _invisibleElements[i].SetInvisibleRender();
                _invisibleElements[i].SetAlphaValue(m_InvisibleAlpha);
            }
        }

        void Update()
        {
            if(_doBlinking == true)
            {
                _currentBlinkDuration += Time.deltaTime;
                float duration = 0.25f;
                // PingPong sweeps the accumulated time up to 0.25 and back, and dividing by 0.25
                // maps it to 0..1. For example, 0.35 seconds gives 0.15, so alpha is 0.6; one full
                // fade out and in takes 0.5 seconds.
                float blinkPercentage = Mathf.PingPong(_currentBlinkDuration, duration) / duration;
                for (int i = 0; i < _invisibleElements.Length; ++i)
                {
                    _invisibleElements[i].SetAlphaValue(blinkPercentage);
                }
            }
        }

        /// <summary>
        /// Resetting the timer makes the next blinking start from alpha 0. The early return covers
        /// a component disabled before any TurnOn, when no elements exist.
        /// </summary>
        void OnDisable()
        {
            _doBlinking = false;
            _currentBlinkDuration = 0;

            if (_isInitialize == false)
            {
                return;
            }

            if (m_InvisibleParticle != null)
            {
                m_InvisibleParticle.enableEmission = false;
            }

            for (int i = 0; i < _invisibleElements.Length; ++i)
            {
                _invisibleElements[i].UnsetInvisibleRender();
            }
        }
    }
}
