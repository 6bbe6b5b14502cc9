/*
 * Drives a character that plays an animation and then falls as a physics ragdoll. While the
 * component is enabled the body parts are kinematic and the animator runs. Update watches the base
 * layer leave the "Nothing" state and later return to it. At that return, or when the trigger
 * object is entered, SwitchToRagdoll hands the parts to physics and pushes m_ragDollSpline with
 * the tracked speed. m_FinishPlayDead then reports when the ragdoll has settled.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer {
    public class PlayerRagdoll : MonoBehaviour
    {
        public Rigidbody[] m_ragDollParts;
        public Rigidbody m_ragDollSpline;
        public Animator m_ragDollAnimator;
        public GameObject m_Trigger;
        public float m_forceApplyOnRagdoll = 30f;

        public bool m_UsedRagdoll { get; private set; }
        /// <summary>
        /// True once the ragdoll is active and m_ragDollSpline's squared speed is under 0.05, which
        /// means a speed below about 0.22 units per second.
        /// </summary>
        public bool m_FinishPlayDead
        {
            get
            {
                return m_UsedRagdoll && m_ragDollSpline.velocity.sqrMagnitude < 0.05f;
            }
        }

        /// <summary>
        /// Per-second velocity of this transform, measured each frame only while the animation
        /// plays; it sets the size of the push given at the switch.
        /// </summary>
        private Vector3 _speed;
        private Vector3 _prevPos;

        private Transform _thisTransform;

        private int _nothingStateHash;
        private bool _isPlayingAnim;

        /// <summary>
        /// Re-arms the ragdoll on every enable: the parts are frozen for the animator, and the
        /// position baseline is reset so the first speed sample is not skewed.
        /// </summary>
        private void OnEnable()
        {
            SetRagDollKinematic(true);

            m_ragDollAnimator.enabled = true;

            if (_thisTransform == null)
            {
                _thisTransform = transform;
            }
            _prevPos = _thisTransform.position;
            m_UsedRagdoll = false;
            _isPlayingAnim = false;
        }

        private void OnDisable()
        {
            // The parts are released from kinematic and their velocities zeroed, so a later enable
            // starts them at rest.
            SetRagDollKinematic(false);
            ClearRagdollForce();

            m_ragDollAnimator.enabled = false;
            m_UsedRagdoll = false;
        }

        void ClearRagdollForce()
        {
            foreach (Rigidbody r in m_ragDollParts)
            {
                r.velocity = Vector3.zero;
                r.angularVelocity = Vector3.zero;
            }
        }

        void SetRagDollKinematic(bool isKinematic)
        {
            foreach (Rigidbody r in m_ragDollParts)
            {
                r.isKinematic = isKinematic;
            }
        }

        void AddExplosionForceToRigidBody(float power, Vector3 pos, float radius)
        {
            foreach (Rigidbody r in m_ragDollParts)
            {
                r.AddExplosionForce(power, pos, radius);
            }
        }

        void AddForceToRagdoll(Vector3 force, ForceMode mode)
        {
            foreach (Rigidbody r in m_ragDollParts)
            {
                r.AddForce(force, mode);
            }
        }

        // Use this for initialization
        void Start()
        {
            //set trigger

            PlayerRagdollTrigger ragDollTrigger = (PlayerRagdollTrigger)m_Trigger.AddComponent(typeof(PlayerRagdollTrigger));
            // The trigger component is added at runtime. Entering it forces the switch even before
            // the animation reaches "Nothing".
            ragDollTrigger.m_CallBack = OnRagDollTriggerEnter;

            // init hash
            _nothingStateHash = Animator.StringToHash("Base Layer.Nothing");
        }

        // Update is called once per frame
        void Update()
        {
            AnimatorStateInfo animStateInfo = m_ragDollAnimator.GetCurrentAnimatorStateInfo(0);

            // The animation counts as started only once the state leaves "Nothing", so the initial
            // "Nothing" state does not cause an immediate switch.
            if (!_isPlayingAnim && m_ragDollAnimator.enabled && animStateInfo.nameHash != _nothingStateHash)
            {
                _isPlayingAnim = true;
            }

            if (!m_UsedRagdoll && _isPlayingAnim)
            {
                // A return to "Nothing" after the animation, with no transition running, ends the
                // animated part.
                if (animStateInfo.nameHash == _nothingStateHash && !m_ragDollAnimator.IsInTransition(0))
                {
                    SwitchToRagdoll();
                }

                // The sample is taken after a possible switch in the same frame, so the push uses
                // the previous frame's speed. No samples are taken before the animation starts.
                _speed = (_thisTransform.position - _prevPos) / Time.deltaTime;
                _prevPos = _thisTransform.position;
            }
        }

        public void SwitchToRagdoll()
        {
            // Guarded so that the trigger and Update can both call it, but only the first call
            // applies the push.
            if (!m_UsedRagdoll)
            {
                m_ragDollAnimator.enabled = false;
                // VelocityChange ignores mass, so the body gains _speed times
                // m_forceApplyOnRagdoll; a speed of 2 units per second times 30 gives 60.
                m_ragDollSpline.AddForce(_speed * m_forceApplyOnRagdoll, ForceMode.VelocityChange);
                SetRagDollKinematic(false);
                m_UsedRagdoll = true;
            }
        }

        void OnRagDollTriggerEnter()
        {
            SwitchToRagdoll();
        }

    }
}
