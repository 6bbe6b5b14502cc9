/*
 * Runs a jump as a timed sequence: a short wheelie phase, then one vertical velocity change to the
 * requested jump speed, then detection of the fall back to the ground. BikeInAirState starts it
 * with Jump and calls UpdateJumping every frame while in the JUMP state, passing in the measured
 * height and the contact flags. BikeRotationState reads m_IsWheelie and m_IsDropFromJump to pitch
 * the bike. Landing after the drop has begun calls Reset, which clears m_IsJumping and ends the
 * jump.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer.BikeInAir
{
    public class BikeJumpingState
    {
        public float m_JumpUpSpeed { get; private set; }
        public bool m_IsWheelie { get; private set; }
        public float m_jumpDuration { get; private set; }
        public bool m_AddForceYet { get; private set; }
        public bool m_IsDropFromJump { get; private set; }
        public float m_DropDuration { get; private set; }
        public bool m_IsJumping { get; private set; }

        private Rigidbody _rigidBody;
        private BikeRotationState _rotationState;

        /// <summary>
        /// Used for detect when on fly object, will drop down
        /// </summary>
        private float _lastHeight;

        private float _bikeHalfLength;

        public BikeJumpingState(Rigidbody rigidBody, float wheelRadius, float playerCapsuleRadius, BikeRotationState rotationState)
        {
            _rigidBody = rigidBody;
            _rotationState = rotationState;
            // The bike's half-length, taken as the wheel radius plus the player capsule radius.
            _bikeHalfLength = wheelRadius + playerCapsuleRadius;
            Reset();
        }
        public void Jump(float jumpUpSpeed)
        {
            m_JumpUpSpeed = jumpUpSpeed;
            m_IsJumping = true;
        }

        public void Reset()
        {
            m_JumpUpSpeed = 0.0f;
            m_jumpDuration = 0.0f;
            m_DropDuration = 0.0f;

            m_IsWheelie = false;
            m_AddForceYet = false;
            m_IsDropFromJump = false;
            m_IsJumping = false;
        }

        private float GetHeightTheshold()
        {
            // Adds 0.06 to a term built from the half-length, the road pitch and the current
            // pitch; on flat road with zero pitch the result is exactly 0.06.
            return 0.06f + _bikeHalfLength * (Mathf.Tan(_rotationState.m_roadPitchRad) * Mathf.Cos(_rotationState.m_currentPitchRad) - Mathf.Sin(_rotationState.m_currentPitchRad) * _bikeHalfLength);
        }

        public void UpdateJumping(float heightFromGround, bool isOnObstacle, bool isGrounded)
        {
            // The first 0.1 seconds of the jump are the wheelie phase, and the upward impulse is
            // applied on the first frame after it.
            m_jumpDuration += Time.deltaTime;
            if (m_jumpDuration < 0.1f)
            {
                m_IsWheelie = true;
            }
            else
            {
                if (!m_AddForceYet)
                {
                    m_AddForceYet = true;

                    // A VelocityChange equal to the gap between the target and the current
                    // vertical speed sets the vertical velocity to exactly m_JumpUpSpeed, whatever
                    // the mass; e.g. falling at -2 with a target of 6 adds 8.
                    _rigidBody.AddForce(new Vector3(0.0f, m_JumpUpSpeed - _rigidBody.velocity.y, 0.0f), ForceMode.VelocityChange);
                }
                m_IsWheelie = false;
            }

            // The bike is dropping when the impulse has been applied, the vertical velocity is
            // zero or downward, and the height fell since the last frame; Reset does not clear
            // _lastHeight.
            m_IsDropFromJump = m_AddForceYet && _rigidBody.velocity.y <= 0.0f && _lastHeight > heightFromGround;
            
            if(m_IsDropFromJump)
            {
                m_DropDuration += Time.deltaTime;
            }
            
            if (m_AddForceYet)
            {
                // The jump ends only on landing while falling, so touching ground on the way up
                // does not cancel it.
                if (isGrounded || isOnObstacle)
                {
                    if(m_IsDropFromJump)
                    { 
                        Reset();
                    }
                }
            }

            // Stored last, so the next frame's drop test compares against this frame's height.
            _lastHeight = heightFromGround;
        }

        public void OnGUI()
        {
            GUILayout.Label(string.Format("m_IsDropFromJump : {0}\nY velocity : {1}\n", m_IsDropFromJump, _rigidBody.velocity.y));
        }
    }
}
