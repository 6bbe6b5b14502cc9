/*
 * Slides a slot's edit button sideways between an active spot and an inactive spot, both measured
 * from a remembered start position, and uses the image button's enabled flag as the active state.
 * At runtime the start position is captured once in Awake and each change is animated with
 * TweenPosition. Outside play mode every change reruns the placement at once instead of tweening.
 */
using UnityEngine;

namespace Fenrivel.HUD.Slot {
    /// <summary>
    /// Slot edit button.
    /// </summary>
    public class SlotEditButton : MonoBehaviour {
        public UIImageButton m_imageButton;

        /// <summary>
        /// With the default offsets and a start at x = 100, the active spot is x = 20 and the
        /// inactive spot stays at x = 100.
        /// </summary>
        public float m_offsetXWhenActive = -80.0f;
        public float m_offsetXWhenInactive = 0;

        [HideInInspector]
        [SerializeField]
        private Vector3 _startLocalPosition;

        private Transform _cachTransform;

        private bool _isInitialize;

        public bool m_isActive {
            get {
                return m_imageButton != null && m_imageButton.isEnabled;
            } set {
                // OnActiveChange runs before isEnabled is updated, so the Initialize it calls
                // still reads the old state.
                if(m_imageButton != null && m_imageButton.isEnabled != value) {
                    OnActiveChange(value);
                    m_imageButton.isEnabled = value;
                }
            }
        }

        private void Awake() {
            Initialize();
        }

        private void Initialize() {
            // At runtime this body runs once; outside play mode _isInitialize stays false, so it
            // runs on every call.
            if(!_isInitialize || !Application.isPlaying) {
                _isInitialize = Application.isPlaying;
                _cachTransform = transform;
                // The start is replaced only when the button sits at neither the active nor the
                // inactive spot, so a button already moved by an earlier placement keeps its
                // original start.
                if(_cachTransform.localPosition != _startLocalPosition + new Vector3(m_offsetXWhenActive, 0, 0)
                && _cachTransform.localPosition != _startLocalPosition + new Vector3(m_offsetXWhenInactive, 0, 0)) {
                    _startLocalPosition = _cachTransform.localPosition;
                }
                if(m_isActive) {
                    _cachTransform.localPosition = _startLocalPosition + new Vector3(m_offsetXWhenActive, 0, 0);
                } else {
                    _cachTransform.localPosition = _startLocalPosition + new Vector3(m_offsetXWhenInactive, 0, 0);
                }
            }
        }

        private void OnActiveChange(bool active) {
            Initialize();
            if(Application.isPlaying) {
                if(active) {
                    // Each transition tweens over 0.25 seconds toward the spot for the new state.
                    TweenPosition.Begin(gameObject, 0.25f, _startLocalPosition + new Vector3(m_offsetXWhenActive, 0, 0));
                } else {
                    TweenPosition.Begin(gameObject, 0.25f, _startLocalPosition + new Vector3(m_offsetXWhenInactive, 0, 0));
                }
            } else {
                Awake();
            }
            
        }
	}
}
