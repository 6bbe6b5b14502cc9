/*
 * Keeps the bike's sideways offset from the road centre. Each Update moves the offset by a speed
 * that eases toward a target chosen from turning, edge recovery, a side step or the player's
 * requested speed. The allowed range is half the road width while spline following is on, and 5 at
 * the start. A side step is pending while _sideStepTargetOffset is not NaN, and it ends by
 * snapping to its target. A step that crosses either edge is clamped to that edge, while an offset
 * already beyond an edge is brought back by the recovery speed.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class BikeOffsetState
    {
        public float m_MaxOffSetX { get; private set; }

        public float m_OffsetX { get { return _offsetX; } set { _offsetX = value; } }
        public bool m_isSideStepping { get { return !float.IsNaN(_sideStepTargetOffset); } }
        /// <summary>
        /// E.g. an offset of -2.5 on a road of width 10 gives -0.5.
        /// </summary>
        public float m_OffsetXRatio { get { return m_OffsetX / m_MaxOffSetX; } }
        public float m_TargetOffSetSpeed
        {
            get
            {
                return _targetOffSetSpeed;
            }
            set
            {
                // New target speeds are ignored while the offset lies outside the allowed range.
                if (m_OffsetX >= -m_MaxOffSetX && m_OffsetX <= m_MaxOffSetX)
                {
                    _targetOffSetSpeed = value;
                }
            }
        }
        public float m_currentOffsetSpeed { get { return _currentOffSetSpeed; } }
        /// <summary>
        /// Uses exact equality, which holds after the edge clamp in Update sets the offset to the
        /// boundary.
        /// </summary>
        public bool m_isAtEdge { get { return _offsetX == m_MaxOffSetX || _offsetX == -m_MaxOffSetX; } }

        private float _sideStepTargetOffset;
        private float _sideStepSpeed;
        private float _targetOffSetSpeed;
        private float _currentOffSetSpeed;
        private float _offsetX;

        public BikeOffsetState()
        {
            m_OffsetX = 0.0f;
            m_MaxOffSetX = 5.0f;
            // NaN marks that no side step is pending.
            _sideStepTargetOffset = float.NaN;
        }

        public void SideStepping(float sideStepSpeed, float sideStepTargetOffset)
        {
            _sideStepSpeed = sideStepSpeed;
            _sideStepTargetOffset = sideStepTargetOffset;
        }

        private void UpdateOffsetSpeed(bool splineFollowEnabled, bool isTurningRight, bool isTurningLeft, float roadSpeed)
        {
            if (!splineFollowEnabled)
            {
                // With spline following off, the speed fades toward zero; the branches below are
                // checked in priority order.
                _currentOffSetSpeed = Mathf.Lerp(_currentOffSetSpeed, 0.0f, 12.0f * Time.deltaTime);
            }
            else if (isTurningRight && _offsetX > -0.3f * m_MaxOffSetX)
            {
                // Turning right pulls the bike toward negative offset at a fifth of the road speed
                // until it passes -30% of the range; e.g. a road speed of 20 with a max of 5 aims
                // for -4 per second until the offset reaches -1.5.
                _currentOffSetSpeed = Mathf.Lerp(_currentOffSetSpeed, -0.2f * roadSpeed, 4.0f * Time.deltaTime);
            }
            else if (isTurningLeft && _offsetX < 0.3f * m_MaxOffSetX)
            {
                _currentOffSetSpeed = Mathf.Lerp(_currentOffSetSpeed, 0.2f * roadSpeed, 4.0f * Time.deltaTime);
            }
            else if (_offsetX < -m_MaxOffSetX)
            {
                // Beyond an edge, recovery aims for half the road speed back toward the road.
                _currentOffSetSpeed = Mathf.Lerp(_currentOffSetSpeed, 0.5f * roadSpeed, 12.0f * Time.deltaTime);
            }
            else if (_offsetX > m_MaxOffSetX)
            {
                _currentOffSetSpeed = Mathf.Lerp(_currentOffSetSpeed, -0.5f * roadSpeed, 12.0f * Time.deltaTime);
            }
            else if (!float.IsNaN(_sideStepTargetOffset))
            {
                _currentOffSetSpeed = Mathf.Lerp(_currentOffSetSpeed, _sideStepSpeed, 12.0f * Time.deltaTime);
            }
            else
            {
                // Lerp with 12 times delta time moves the speed a fixed fraction of the way to the
                // target each frame, and Lerp clamps factors above 1 so the target is reached at
                // once.
                _currentOffSetSpeed = Mathf.Lerp(_currentOffSetSpeed, _targetOffSetSpeed, 12.0f * Time.deltaTime);
            }
        }

        public void Reset()
        {
            Reset(0.0f, 0.0f, 0.0f);
        }

        public void Reset(float offsetX, float offsetSpeed, float targetOffsetSpeed)
        {
            _offsetX = offsetX;
            _currentOffSetSpeed = offsetSpeed;
        }

        public void Update(bool splineFollowEnabled, float roadWidth, float roadSpeed, bool isTurningRight, bool isTurningLeft)
        {
            UpdateOffsetSpeed(splineFollowEnabled, isTurningRight, isTurningLeft, roadSpeed);
            
            if(splineFollowEnabled)
            { 
                // The range is updated after the speed step, so the speed choice uses the previous
                // frame's range.
                m_MaxOffSetX = 0.5f * roadWidth;
            }

            float newOffsetX = 0.0f;
            {
                newOffsetX = _offsetX + _currentOffSetSpeed * Time.deltaTime;
            }
           
            if (!float.IsNaN(_sideStepTargetOffset))
            { 
                if (_sideStepSpeed < 0.0f)
                {
                    // A side step ends when the next offset reaches the target in its direction or
                    // leaves the road; the offset then snaps to the target and the sideways speed
                    // stops. A side-step speed of zero matches neither branch.
                    if (newOffsetX <= _sideStepTargetOffset || newOffsetX < -m_MaxOffSetX)
                    {
                        newOffsetX = _sideStepTargetOffset;
                        _currentOffSetSpeed = 0.0f;
                        _sideStepTargetOffset = float.NaN;
                    }
                }
                if (_sideStepSpeed > 0.0f)
                {
                    if (newOffsetX >= _sideStepTargetOffset || newOffsetX > m_MaxOffSetX)
                    {
                        newOffsetX = _sideStepTargetOffset;
                        _currentOffSetSpeed = 0.0f;
                        _sideStepTargetOffset = float.NaN;
                    }
                }
            }

           
            // Clamps only when the step crosses the left edge in either direction; e.g. with a max
            // of 5, a step from -4.8 to -5.3 becomes -5, while an offset at -6 moving to -5.8 is
            // left to the recovery speed.
            if ((newOffsetX < -m_MaxOffSetX && _offsetX >= -m_MaxOffSetX) || (newOffsetX >= -m_MaxOffSetX && _offsetX < -m_MaxOffSetX))
            {
                newOffsetX = -m_MaxOffSetX;
            }
            else if ((newOffsetX > m_MaxOffSetX && _offsetX <= m_MaxOffSetX) || (newOffsetX <= m_MaxOffSetX && _offsetX > m_MaxOffSetX))
            {
                newOffsetX = m_MaxOffSetX;
            }

            _offsetX = newOffsetX;
        }
    }
}
