/*
 * Shrinks the player's capsule collider while ducking and restores it afterwards. StartBend caches
 * the standing height, sets a 1.5 target and restarts the timer. Update lowers the capsule toward
 * the target while the timer runs. When the timer expires it ends the duck only if no obstacle
 * fills the standing-height space, then grows the capsule back to the cached height. Update must
 * be called every frame for either change to take place.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer
{
    public class PlayerBendState
    {
        private CapsuleCollider _playerCapsule;

        private PlayerAnimation _playerAnim;

        private readonly float _bendingTime;
        private float _currentBendingTime;
        
        private float _cachHeight;
        private float _targetHeight;

        private bool _stopBending;

        private int _obstacleLayerMask;

        private Transform _capsuleTransform;
        private float _playerCapsuleRadius;

        public PlayerBendState(PlayerAnimation playerAnim, CapsuleCollider playerCapsule, float bendingTime, ILevelInfo levelInfo)
        {
            _playerCapsule = playerCapsule;
            _playerAnim = playerAnim;
            _bendingTime = bendingTime;

            m_IsBending = false;

            // obstacle layer
            _obstacleLayerMask = 1 << levelInfo.m_obstacleLayerIndex;

            _capsuleTransform = _playerCapsule.transform;

            // Radius is scaled by the magnitude of the whole lossy scale; at unit scale that is √3
            // ≈ 1.73 times the collider radius.
            _playerCapsuleRadius = _playerCapsule.radius * _capsuleTransform.lossyScale.magnitude;
        }

        public bool m_canBending
        {
            get
            {
                // Delegates to PlayerAnimation, whose property returns true.
                return _playerAnim.m_canPlayDuckingAnim;
            }
        }

        public bool m_IsBending
        {
            get; private set;
        }

        public void StartBend()
        {
            // Caches the height only when fully standing, so calling again mid-duck or mid-restore
            // never stores a shrunk height as the standing one.
            if (!m_IsBending && !_stopBending)
            {
                _cachHeight = _playerCapsule.height;
            }

            m_IsBending = true;

            _stopBending = false;
            _currentBendingTime = _bendingTime;

            _targetHeight = 1.5f;
        }

        private void AdjustPlayerCapsuleHeightAndPos(float targetHeight)
        {
            // Eases by a 12 * deltaTime fraction and snaps within 0.01, which lets the exact
            // height comparisons in Update become true.
            float newHeight = Mathf.Lerp(_playerCapsule.height, targetHeight, 12f * Time.deltaTime);
            float heightDiff = targetHeight - newHeight;
            if (heightDiff < 0.01f && heightDiff > -0.01f)
            {
                newHeight = targetHeight;
            }

            _playerCapsule.height = newHeight;
            Vector3 heightCenterPos = _playerCapsule.center;
            // Offsets the center by half the lost height. With a cached 2 and a height of 1.5,
            // center.y becomes -0.25, leaving the lower end where a zero-centered capsule had it.
            heightCenterPos.y = (_playerCapsule.height - _cachHeight) * 0.5f;
            _playerCapsule.center = heightCenterPos;
        }

        /// <summary>
        /// 當解除低頭動畫時，判斷是否有撞到障礙物
        /// </summary>
        private bool isThereObstacleWhenStopBending
        {
            get
            {
                Vector3 up = _capsuleTransform.up;
                Vector3 capsuleCenter = _capsuleTransform.TransformPoint(_playerCapsule.center);
                Vector3 capsuleHead = capsuleCenter + _cachHeight *up;
                Vector3 capsuleFoot = capsuleCenter - _cachHeight *up;
                
                // Tests a capsule reaching the cached height above and below the current center,
                // against the obstacle layer only.
                return Physics.CheckCapsule(capsuleHead , capsuleFoot, _playerCapsuleRadius, _obstacleLayerMask);
            }
        }

        public void Update()
        {
            if(m_IsBending)
            {
                _currentBendingTime -= Time.deltaTime;

                // With an obstacle overhead the duck simply continues past the timer, and is
                // checked again on each later Update.
                if (_currentBendingTime <= 0 && !isThereObstacleWhenStopBending)
                {
                    m_IsBending = false;
                    _stopBending = true;
                }
                else if(_playerCapsule.height != _targetHeight)
                {
                    AdjustPlayerCapsuleHeightAndPos(_targetHeight);
                }
            }
            else if (_stopBending)
            {
                AdjustPlayerCapsuleHeightAndPos(_cachHeight);

                // Exact comparison works because AdjustPlayerCapsuleHeightAndPos snaps the height
                // onto the target.
                if (_playerCapsule.height == _cachHeight)
                {
                    _stopBending = false;
                }
            }
        }
    }
}
