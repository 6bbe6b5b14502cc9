/*
 * Tracks whether the bike is on the ground, taking off or jumping by casting a ray straight down
 * from the rigidbody each Update and passing the measured height to either BikeTakeOffState or
 * BikeJumpingState. SetLevelInfo must be called before Update or any collision callback, because
 * the ray and the collision filters read the ground and obstacle masks from the level info. The
 * ground hit also records the last surface collider and sets the player's surface type and the
 * current block type and difficulty. After the active sub-state runs, UpdateEnum rebuilds the
 * shared state enum from the sub-states' flags, and jumping takes priority over take-off.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer.BikeInAir
{
    public class BikeInAirState
    {
        public EBikeInAirState m_bikeInAirState { get; private set; }
        public BikeJumpingState m_jumpingState { get; private set; }
        public BikeTakeOffState m_takeOffState { get; private set; }

        public float m_heightFromGround { get { return _groundHitInfo.distance; } }

        /// <summary>
        /// The bike counts as grounded within 0.25 of the ground, or within 0.37 when the road
        /// pitch is steeper than 16 degrees; e.g. a height of 0.3 counts as grounded only on such a
        /// slope.
        /// </summary>
        public bool m_IsGrounded { get { return m_heightFromGround < 0.25f || (_rotationState.m_roadPitchRad > Mathf.Deg2Rad * 16.0f && m_heightFromGround < 0.37f); } }
        public RaycastHit m_groundHitInfo { get { return _groundHitInfo; } }

        public bool m_IsOnObstacle { get { return _isOnObstacle; } }
        public bool m_IsJumping { get { return m_bikeInAirState == EBikeInAirState.JUMP; } }
        public Collider m_lastSurfaceCollider { get { return _lastSurfaceCollider; } }

        public bool m_CanJump
        {
            get
            {
                // A jump is allowed only while the bike is neither taking off nor jumping, and
                // only while it is grounded or resting on top of an obstacle.
                return m_bikeInAirState == EBikeInAirState.NONE && (m_IsGrounded || _isOnObstacle);
            }
        }

        public BlockInfo.EBlockType m_currentBlockType { get; private set; }
        public EDifficultyScore m_currentBlockDifficultyScore { get; private set; }

        private RaycastHit _groundHitInfo;
        private Rigidbody _rigidBody;
        private Player _player;
        private ILevelInfo _levelInfo;
        private bool _isOnObstacle;
        private Collider _lastSurfaceCollider;
        private BikeRotationState _rotationState;

        public BikeInAirState(Rigidbody rigidBody, BikeRotationState rotationState, Player player)
        {
            _rigidBody = rigidBody;
            _player = player;
            m_takeOffState = new BikeTakeOffState();
            // The jumping state shares the rigidbody and the rotation state, and it is given the
            // wheel radius and the player collider radius, which it adds together as the bike's
            // half-length.
            m_jumpingState = new BikeJumpingState(rigidBody, player.m_wheelRadius, player.m_PlayerCollider.radius, rotationState);
            _rotationState = rotationState;
        }

        public void Jump(float jumpUpSpeed)
        {
            // The enum is set at once, so m_IsJumping and m_CanJump change before the next Update;
            // UpdateEnum then keeps it at JUMP for as long as the jumping state stays active.
            m_bikeInAirState = EBikeInAirState.JUMP;
            m_jumpingState.Jump(jumpUpSpeed);
        }

        public void SetLevelInfo(ILevelInfo levelInfo)
        {
            _levelInfo = levelInfo;
        }

        public void OnCollisionExit(Collision collisionInfo)
        {
            // Shifts 1 by the collider's layer index and tests that bit against the obstacle mask,
            // so only contacts on obstacle layers change the flag.
            if (((1 << collisionInfo.collider.gameObject.layer) & _levelInfo.m_obstacleMask) > 0)
            {
                _isOnObstacle = false;
            }
        }

        public void OnCollisionEnter(Collision collisionInfo)
        {
            if (((1 << collisionInfo.collider.gameObject.layer) & _levelInfo.m_obstacleMask) > 0)
            {
                // The bike counts as on the obstacle only if the rigidbody is more than 0.2 above
                // the obstacle's transform origin; e.g. a body at y 1.5 on an obstacle at y 1.0
                // qualifies, but a side contact at equal height does not.
                _isOnObstacle = _rigidBody.position.y - 0.2f > collisionInfo.gameObject.transform.position.y;
            }
        }

        private void UpdateHeightFromGround()
        {
            // Reset to FLAT every frame, so a surface without BlockInfo, or a missed ray, never
            // keeps the previous block type; the difficulty score is not reset here.
            m_currentBlockType = BlockInfo.EBlockType.FLAT;
            RaycastHit hitInfo;
            // Casts from 0.1 above the rigidbody straight down, with unlimited range, against the
            // ground mask; if nothing is hit, the previous hit info and height are kept.
            if (Physics.Raycast(_rigidBody.position + new Vector3(0.0f, 0.1f, 0.0f), new Vector3(0.0f, -1.0f, 0.0f), out hitInfo, Mathf.Infinity, _levelInfo.m_groundMask))
            {
                _groundHitInfo = hitInfo;
                if (_groundHitInfo.collider != null)
                {
                    _lastSurfaceCollider = _groundHitInfo.collider;
                    ColliderInfo colliderInfo = _groundHitInfo.collider.GetComponent(typeof(ColliderInfo)) as ColliderInfo;
                    if (colliderInfo != null)
                    {
                        _player.m_currentSurface = colliderInfo.m_surface;
                    }
                    else
                    {
                        // Colliders without a ColliderInfo are treated as dirt and grass.
                        _player.m_currentSurface = ColliderInfo.ESurfaceType.DIRT_AND_GRASS;
                    }

                    BlockInfo blockInfo = _groundHitInfo.collider.gameObject.GetComponent(typeof(BlockInfo)) as BlockInfo;
                    if (blockInfo != null)
                    {
                        m_currentBlockType = blockInfo.m_blockType;
                        m_currentBlockDifficultyScore = blockInfo.m_difficulty;
                    }
                }
                // Removes the 0.1 start offset so the distance is measured from the rigidbody
                // position; e.g. a raw hit at 0.35 gives a height of 0.25.
                _groundHitInfo.distance -= 0.1f;
            }
        }

        private void UpdateEnum()
        {
            // The enum is rebuilt from scratch every frame: JUMP wins over TAKE_OFF, and it is
            // NONE when neither sub-state is active.
            m_bikeInAirState = EBikeInAirState.NONE;

            if (m_jumpingState.m_IsJumping)
            {
                m_bikeInAirState = EBikeInAirState.JUMP;
            }
            else if (m_takeOffState.m_IsTakingOff)
            {
                m_bikeInAirState = EBikeInAirState.TAKE_OFF;
            }
        }

        public void Reset()
        {
            m_bikeInAirState = EBikeInAirState.NONE;
            m_jumpingState.Reset();
            m_takeOffState.Reset();
        }

        public void Update()
        {
            UpdateHeightFromGround();

            // Take-off tracking also runs while the bike is idle, so it can catch the change from
            // grounded to airborne; during a jump only the jumping state advances.
            if (m_bikeInAirState == EBikeInAirState.NONE || m_bikeInAirState == EBikeInAirState.TAKE_OFF)
            {
                m_takeOffState.Update(m_heightFromGround, m_IsGrounded);
            }
            else if (m_bikeInAirState == EBikeInAirState.JUMP)
            {
                m_jumpingState.UpdateJumping(m_heightFromGround, _isOnObstacle, m_IsGrounded);
            }

            UpdateEnum();
        }

        /// <summary>
        /// Debug output is left to the jumping state's label.
        /// </summary>
        public void OnGUI()
        {
            m_jumpingState.OnGUI();
        }
    }
}
