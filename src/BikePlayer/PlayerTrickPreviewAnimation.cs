/*
 * Drives a preview model that spins its wheels and plays a chosen trick through the Animator. A
 * trick requested before Start has computed the parameter hashes is stored, and Update applies it
 * once they exist. Hiding happens in two phases. EnablePreviewModel(false) resets the Animator
 * parameters and hides the renderers. Update deactivates the object only after layer 0 reaches the
 * Default state, restoring the renderers first so the next activation shows them.
 */
using UnityEngine;
using Fenrivel.Trick;

namespace Fenrivel.BikePlayer
{
    public class PlayerTrickPreviewAnimation : MonoBehaviour
    {
        private enum EAnimState
        {
            EAS_PLAYING,
            EAS_WAIT_TO_BE_DISABLED,
            EAS_DISABLED
        }

        /// <summary>
        /// Degrees per second: three full turns each second about the wheels' local X axis.
        /// </summary>
        private const float WHEEL_SPEED = 360 * 3.0f;

        [SerializeField]
        private Animator _playerAnimator;

        [SerializeField]
        private Transform _frontWheelTransform;

        [SerializeField]
        private Transform _rearWheelTransform;

        private int _trickIntHash;
        private int _readyBoolHash;

        ETrick _nextPreviewTrick;
        EAnimState _animState;

        float _idleTime;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            _animState = EAnimState.EAS_PLAYING;
            _trickIntHash = Animator.StringToHash("PlayTrick");
            _readyBoolHash = Animator.StringToHash("ReadyToPlayTrick");
        }

        private void EnableMeshRenderer(bool enable)
        {
            // Without includeInactive, only renderers on active objects are found.
            Component[] meshRenderers = gameObject.GetComponentsInChildren(typeof(Renderer));
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                Renderer meshRenderer = meshRenderers[i] as Renderer;
                meshRenderer.enabled = enable;
            }
        }

        public void EnablePreviewModel(bool enable)
        {
            if (enable)
            {
                EnableMeshRenderer(true);

                _animState = EAnimState.EAS_PLAYING;
                this.gameObject.SetActive(true);
            }
            else
            {
                // An inactive object gets no Update, so the wait state is only entered when it can
                // finish.
                if (this.gameObject.activeSelf)
                {
                    _playerAnimator.SetBool(_readyBoolHash, false);
                    _playerAnimator.SetInteger(_trickIntHash, (int)ETrick.NONE);

                    _animState = EAnimState.EAS_WAIT_TO_BE_DISABLED;

                    EnableMeshRenderer(false);
                }
            }
        }

        public void SetPreviewTrick(ETrick trick)
        {
            _nextPreviewTrick = trick;
            // The hash is zero until Start runs; until then the trick stays in _nextPreviewTrick
            // and Update retries it each frame.
            if (_trickIntHash != 0)
            {
                _playerAnimator.SetBool(_readyBoolHash, true);
                _playerAnimator.SetInteger(_trickIntHash, (int)trick);
                _nextPreviewTrick = ETrick.NONE;
            }
        }

        void Update()
        {
            float ds = (Time.deltaTime * WHEEL_SPEED);
            _frontWheelTransform.Rotate(new Vector3(ds, 0, 0));
            _rearWheelTransform.Rotate(new Vector3(ds, 0, 0));

            if (_animState == EAnimState.EAS_WAIT_TO_BE_DISABLED)
            {
                // Polled each frame; until the Animator returns to Default after the parameter
                // reset, the object stays active with its renderers hidden.
                if (_playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Default"))
                {
                    EnableMeshRenderer(true);
                    _animState = EAnimState.EAS_DISABLED;
                    this.gameObject.SetActive(false);
                }
            }

            if (_nextPreviewTrick != ETrick.NONE)
            {
                SetPreviewTrick(_nextPreviewTrick);
            }
        }
    }
}
