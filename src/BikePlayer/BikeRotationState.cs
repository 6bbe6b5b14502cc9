/*
 * Computes the bike's orientation each frame from the spline direction, the change in spline
 * velocity, the ground hit and the in-air state. It smooths yaw, pitch and roll separately and
 * combines them into one quaternion. Roll leans with centripetal acceleration but follows the
 * road's banking when that is steeper, limited to m_MaxLeanDegree. Pitch follows the direction of
 * travel or the road slope, with fixed poses during the wheelie, the drop and take-off. Yaw and
 * pitch stay between 0 and 2π across frames, and the road pitch is read back by BikeInAirState and
 * BikeJumpingState.
 */
using Fenrivel.BikePlayer.BikeInAir;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class BikeRotationState
    {
        public Quaternion m_rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                if(_rotation != value)
                { 
                    _rotation = value;
                    // Unity gives Euler angles in degrees from 0 to 360, so the stored angles fall
                    // in the 0 to 2π range that Update uses.
                    Vector3 eulerAngles = Mathf.Deg2Rad * _rotation.eulerAngles;
                    _currentPitchRad = eulerAngles.x;
                    _currentYawRad = eulerAngles.y;
                    _currentRollRad = eulerAngles.z;
                }
            }
        }

        public float m_leanMultiply { get; private set; }
        public float m_MaxLeanDegree { get; private set; }

        public float m_CurrentLeanDegree { get { return _currentRollRad * Mathf.Rad2Deg; } }
        public float m_currentYawRad { get { return _currentYawRad; } }
        public float m_currentPitchRad { get { return _currentPitchRad; } }
        public float m_currentRollRad { get { return _currentRollRad; } }
        public float m_roadPitchRad { get { return _roadPitchRad; } }
        public float m_centripetalAccelation { get { return _centripetalAccelation; } }
        public Vector3 m_normalForward { get { return _normalForward; } }

        private Quaternion _rotation;

        private float _centripetalAccelation;
        private float _currentYawRad;
        private float _currentPitchRad;
        private float _currentRollRad;
        private float _roadPitchRad;

        private Vector3 _normalForward;

        public BikeRotationState(float maxLeanDegree, float leanMultiply)
        {
            m_MaxLeanDegree = maxLeanDegree;
            m_leanMultiply = leanMultiply;
            _currentPitchRad = 0.0f;
            _currentRollRad = 0.0f;
            _currentYawRad = 0.0f;
            _roadPitchRad = 0.0f;
        }

        /// <summary>
        /// Moves from toward to at a rate of the gap times sensitivity, but at least minimumSpeed
        /// per second, and snaps to the target when close or on overshoot; e.g. from 0.05 toward 0
        /// with sensitivity 3, the rate of 0.15 is below the minimum of 1, so it steps at 1 per
        /// second and snaps to 0 once a step would pass it.
        /// </summary>
        private void LerpAngle(float from, float to, float sensitivity, float time, float minimumSpeed, out float result)
        {
            float deltaRad = (to - from) * sensitivity;
            float sign = Mathf.Sign(deltaRad);
            bool isClose = Mathf.Approximately(deltaRad, 0.0f);

            if (deltaRad * sign < minimumSpeed && !isClose)
            {
                result = from + sign * minimumSpeed * Time.deltaTime;
            }
            else
            {
                result = from + deltaRad * Time.deltaTime;
            }

            //If value exceed the target, set the value to the target, prevent infinite oscillate.
            if (isClose || (sign > 0.0f && result > to) || (sign < 0.0f && result < to))
            {
                result = to;
            }
        }

        private Quaternion GetBicycleRotation(Vector3 forwardDir, Vector3 prevSplineSpeed,
            Vector3 currentSplineSpeed, EBikeInAirState inAirState, BikeJumpingState jumpingState, BikeTakeOffState takeOffState, RaycastHit groundHitInfo)
        {
            // Atan2 returns radians from -π to π, measured from the z axis toward x.
            float yawDegree = Mathf.Atan2(forwardDir.x, forwardDir.z);
            float deltaYawDegreeFromCurrent = yawDegree - _currentYawRad;

            // When the target and the current yaw are more than π apart, one of them is shifted by
            // a full turn, so the lerp takes the short way across the 0/2π boundary.
            if (deltaYawDegreeFromCurrent > Mathf.PI)
            {
                yawDegree -= Mathf.PI * 2.0f;
            }
            else if (deltaYawDegreeFromCurrent < -Mathf.PI)
            {
                _currentYawRad -= Mathf.PI * 2.0f;
            }
            // Eases yaw toward the target at 4 times delta time per frame, then wraps it back into
            // 0 to 2π.
            _currentYawRad = Mathf.Lerp(_currentYawRad, yawDegree, 4.0f * Time.deltaTime);

            if (_currentYawRad < 0.0f)
            {
                _currentYawRad += Mathf.PI * 2.0f;
            }
            else if (_currentYawRad > 2.0f * Mathf.PI)
            {
                _currentYawRad -= Mathf.PI * 2.0f;
            }

            Vector3 unitForward = Vector3.zero;

            // This points a quarter turn from the yaw heading, so dot products with it measure
            // sideways quantities.
            unitForward.z = Mathf.Cos(0.5f * Mathf.PI + _currentYawRad);
            unitForward.x = Mathf.Sin(0.5f * Mathf.PI + _currentYawRad);

            Vector3 unitRight = Vector3.Cross(unitForward, Vector3.up);
            // The sideways part of the spline velocity change per second; e.g. a change of 0.1 in
            // one 0.02 s frame gives 5.
            _centripetalAccelation = Vector3.Dot(unitForward, currentSplineSpeed - prevSplineSpeed) / Time.deltaTime;

            // The lean target is the arctangent of the scaled acceleration over gravity's y
            // component.
            float roll = Mathf.Atan(m_leanMultiply * _centripetalAccelation / Physics.gravity.y);
            float MAX_ROAD_ANGLE_RAD = m_MaxLeanDegree * Mathf.Deg2Rad;
            // Road banking comes from the sideways tilt of the ground normal relative to its
            // vertical part.
            float roadRoll = Mathf.Atan(Vector3.Dot(unitForward, groundHitInfo.normal) / groundHitInfo.normal.y);

            float roadSensitivity = 3.0f;
            // When the road banks further than the lean in the same direction, roll follows the
            // road at half sensitivity.
            if (roll < 0.0f && roadRoll < roll)
            {
                roadSensitivity = 1.5f;
                roll = roadRoll;
            }
            else if (roll > 0.0f && roll < roadRoll)
            {
                roadSensitivity = 1.5f;
                roll = roadRoll;
            }
            roll = Mathf.Clamp(roll, -MAX_ROAD_ANGLE_RAD, MAX_ROAD_ANGLE_RAD);

            // Roll above π is shifted down a full turn so the smoothing treats it as a negative
            // lean.
            if (_currentRollRad > Mathf.PI)
            {
                _currentRollRad -= Mathf.PI * 2.0f;
            }

            // Near-zero targets use LerpAngle with a minimum speed of 1, so the lean settles
            // exactly on the target instead of only nearing it.
            if (roll < 0.01f && roll > -0.01f)
            {
                LerpAngle(_currentRollRad, roll, roadSensitivity, Time.deltaTime, 1.0f, out _currentRollRad);
            }
            else
            {
                _currentRollRad = Mathf.Lerp(_currentRollRad, roll, roadSensitivity * Time.deltaTime);
            }

            float horizontalDistance = Mathf.Sqrt(forwardDir.x * forwardDir.x + forwardDir.z * forwardDir.z);

            float pitch = Mathf.Atan2(-forwardDir.y, horizontalDistance);
            float pitchSpeed = 4.0f;

            _normalForward = Vector3.Cross(unitForward, groundHitInfo.normal);

            // The road slope comes from the cross product of the sideways axis and the ground
            // normal; it is zero on flat ground.
            _roadPitchRad = Mathf.Atan2(-_normalForward.y, Vector3.Dot(_normalForward, unitRight));

            // Uses the road slope when travel is level, or when the road is steeper than travel in
            // the same direction.
            if (pitch == 0.0f)
            {
                pitch = _roadPitchRad;
            }
            else if (pitch < 0.0f && _roadPitchRad < pitch)
            {
                //For realistic downhill
                pitch = _roadPitchRad;
            }
            else if (pitch > 0.0f && _roadPitchRad > pitch)
            {
                pitch = _roadPitchRad;
            }

            if (inAirState == EBikeInAirState.JUMP)
            {
                if (jumpingState.m_IsWheelie)
                {
                    // During the wheelie the pitch target is at least this far negative, goes a
                    // further fixed step when it is already beyond it, and is smoothed faster.
                    const float MIN_ANGLE_FOR_WHEELIE_RAD = -1.0471871f;

                    if (pitch > MIN_ANGLE_FOR_WHEELIE_RAD)
                    {
                        pitch = MIN_ANGLE_FOR_WHEELIE_RAD;
                    }
                    else
                    { 
                        pitch -= 0.03141593f;
                    }
                    pitchSpeed = 6.0f;
                }
                else if (jumpingState.m_IsDropFromJump)
                {
                    // While dropping over flat ground (normal y above 0.98) or from higher than
                    // 1.5, a fixed pitch is held; otherwise pitch follows the road with slower
                    // smoothing.
                    if (groundHitInfo.normal.y > 0.98f || groundHitInfo.distance > 1.50f)
                    {
                        const float MAX_ANGLE_DROPPING_RAD = -0.17453119f;

                        if (pitch > MAX_ANGLE_DROPPING_RAD)
                        {
                            pitch = MAX_ANGLE_DROPPING_RAD;
                        }
                        else
                        {
                            pitch -= Mathf.Deg2Rad * 0.9f;
                        }
                    }
                    else
                    {
                        pitchSpeed = 2.0f;
                    }
                }
            }
            else if (inAirState == EBikeInAirState.TAKE_OFF)
            { 
                // Take-off holds a fixed pitch for its first second, or while over flat ground or
                // high up; near a slope it eases to the road pitch at half speed.
                if(takeOffState.m_takeOffDuration < 1.0f || (groundHitInfo.normal.y > 0.98f || groundHitInfo.distance > 1.50f))
                {
                    pitch = -0.17453276f;
                }
                else if(groundHitInfo.normal.y <= 0.98f && groundHitInfo.distance <= 1.50f)
                {
                    pitchSpeed = 2.0f;
                }
            }

            // Uses the same unwrapping and 0 to 2π wrap as yaw, so the smoothed pitch takes the
            // short way round.
            float deltaPitchFromCurrent = pitch - _currentPitchRad;

            if (deltaPitchFromCurrent > Mathf.PI)
            {
                pitch -= Mathf.PI * 2.0f;
            }
            else if (deltaPitchFromCurrent < -Mathf.PI)
            {
                _currentPitchRad -= Mathf.PI * 2.0f;
            }

            _currentPitchRad = Mathf.Lerp(_currentPitchRad, pitch, pitchSpeed * Time.deltaTime);

            if (_currentPitchRad < 0.0f)
            {
                _currentPitchRad += Mathf.PI * 2.0f;
            }
            else if (_currentPitchRad > 2.0f * Mathf.PI)
            {
                _currentPitchRad -= Mathf.PI * 2.0f;
            }

            // Angles are kept in radians and converted to degrees for Quaternion.Euler.
            return Quaternion.Euler(Mathf.Rad2Deg * _currentPitchRad, Mathf.Rad2Deg * _currentYawRad, Mathf.Rad2Deg * _currentRollRad);
        }

        public void Update(Vector3 forwardDir, Vector3 prevSplineSpeed, Vector3 currentSplineSpeed
            , EBikeInAirState inAirState, BikeJumpingState jumpingState, BikeTakeOffState takeOffState, RaycastHit groundHitInfo)
        {
            _rotation = GetBicycleRotation(forwardDir, prevSplineSpeed, currentSplineSpeed, inAirState, jumpingState, takeOffState, groundHitInfo);
        }
    }
}
