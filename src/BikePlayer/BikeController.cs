/*
 * Drives a rigidbody bike along a chain of road splines by keeping a segment parameter between 0
 * and 1 and placing the body at the spline centre point plus a sideways offset. Each MOVING
 * FixedUpdate, MoveSplineForward turns road speed into a parameter rate and carries any overshoot
 * into later segments, switching to the queued next road at the last node.
 * UpdateTransformAndInAirState then moves and rotates the body through the offset, in-air and
 * rotation sub-states, which most public properties read from. Falling shrinks the capsule, swaps
 * physics materials and records a resume offset that ResumeOnSpline later uses to put the bike
 * back on the road. StartOnRoad sets the road, tangent and centre point that this stepping reads,
 * and SetLevelInfo supplies the layer masks used by Jump and the impact Fall.
 */
using System;
using Fenrivel.Events;
using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class BikeController
    {
        #region internal properties
        
        private Player _player;

        private Transform _transform;
        private Rigidbody _rigidBody;
        /// <summary>
        /// Raw tangent from GetTangent, not normalized. Its magnitude converts road speed into a
        /// parameter rate, and it is the direction the centre point drifts along when spline
        /// following is off.
        /// </summary>
        private Vector3 _currentSplineTangent;
        /// <summary>
        /// Centre-line point the bike is placed beside. Body position is this plus m_OffsetX times
        /// the horizontal right vector.
        /// </summary>
        private Vector3 _currentSplineWorldPos;
        private Vector3 _prevSplineWorldPos;
        /// <summary>
        /// Velocity from the previous step, including sideways offset speed when not turning. It
        /// feeds the rotation state and the downhill target in UpdatePreventBouncing.
        /// </summary>
        private Vector3 _prevBikeSpeed;
        /// <summary>
        /// Previous along-road velocity without the offset part, so that side-stepping does not
        /// show up as turning in the centripetal estimate.
        /// </summary>
        private Vector3 _prevRoadSpeedWithOutOffset;
        /// <summary>
        /// Smoothed lateral acceleration of the road. Its sign and the ±2 thresholds decide the
        /// turning properties.
        /// </summary>
        private float _currentRoadSplineCentripetal;
        /// <summary>
        /// Parameter within the segment that starts at m_currentStartIndexOnSpline. The index
        /// itself is not stored; it is searched again whenever it is needed.
        /// </summary>
        private float _currentNormalizeSplinePos;
        /// <summary>
        /// Road to continue on after the current one. EvaluateSplineForward consumes it when the
        /// last node is reached, and FixedUpdate consumes it while stopped.
        /// </summary>
        private RoadSpline _nextRoad;
        /// <summary>
        /// Body position at the end of the last FixedUpdate, used to derive m_worldVelocity.
        /// </summary>
        private Vector3 _prevWorldPos;

        private PhysicMaterial _bikeFallPhysicMaterial;
        private PhysicMaterial _bikeRunningPhysicMaterial;
        
        private CapsuleCollider _playerCollider;
        private MeshCollider _frontWheelCollider;
        private MeshCollider _rearWheelCollider;

        /// <summary>
        /// Full capsule size, cached so that a fall can halve the capsule and a revive or restart
        /// can restore it.
        /// </summary>
        private float _cachCapsuleHieght;
        private float _cachCapsuleRadius;

        /// <summary>
        /// Lateral offset and forward distance chosen at the fall, applied by ResumeOnSpline when
        /// it snaps the bike back.
        /// </summary>
        private float _resumeOffSetX;
        private float _resumeOffSetZ;

        private ILevelInfo _levelInfo;
        
        /// <summary>
        /// When true, placement sets only x and z from the spline and leaves y to the physics body.
        /// </summary>
        public bool m_dontModifyY
        {
            get;
            set;
        }

        private Transform _frontWheelTransform;
        private Transform _rearWheelTransform;

        #endregion

        #region control properties

        /// <summary>
        /// When false, the centre point no longer samples the spline. It moves straight along the
        /// last tangent at road speed.
        /// </summary>
        private bool _splineFollowingEnabled;

        #endregion
        
        #region physics state

        private Vector3 _previousTangent;
        
        #endregion
        
        #region composite states

        private BikeOffsetState _bikeOffsetState;
        private BikeInAir.BikeInAirState _bikeInAirState;
        private BikeRotationState _bikeRotationState;

        #endregion

        #region Public Methods

        /// <summary>
        /// Caches colliders, materials and wheel transforms from the player. The capsule size is
        /// read here, before any fall changes it. The in-air state shares the same rigidbody and
        /// rotation state instance as this controller.
        /// </summary>
        public BikeController(Player player)
        {
            _splineFollowingEnabled = true;

            _player = player;
            _transform = _player.transform;
            _rigidBody = _player.rigidbody;

            _bikeFallPhysicMaterial = _player.m_bikeFallPhysicMaterial;
            _bikeRunningPhysicMaterial = _player.m_bikeRuningPhysicMaterial;

            _playerCollider = _player.m_PlayerCollider;
            _rearWheelCollider = _player.m_RearWheelCollider;
            _frontWheelCollider = _player.m_FrontWheelCollider;
            _cachCapsuleHieght = _playerCollider.height;
            _cachCapsuleRadius = _playerCollider.radius;

            _frontWheelTransform = _player.m_FrontWheel;
            _rearWheelTransform = _player.m_RearWheel;

            _bikeOffsetState = new BikeOffsetState();
            _bikeRotationState = new BikeRotationState(30.0f, 1.5f);
            _bikeInAirState = new BikeInAir.BikeInAirState(_rigidBody, _bikeRotationState, player);

        }

        // Spline Following State.
        //

        public RoadSpline m_currentRoadSpline
        {
            get;
            private set;
        }

        // Spline Centroid;
        //

        public Vector3 m_roadCenterPos
        {
            get
            {
                return _currentSplineWorldPos;
            }
        }
        
        // Bike Roll & Pitch
        //
        public float m_roadPitchRad
        {
            get
            {
                return _bikeRotationState.m_roadPitchRad;
            }
        }
        
        public Vector3 m_position
        {
            get
            {
                return _rigidBody.position;
            }
        }
        
        public bool m_enableResumeOnSpline
        {
            get;
            set;
        }
        
        public Vector3 m_velocity
        {
            get;
            private set;
        }
        
        public float m_leanMultiply
        {
            get
            {
                return _bikeRotationState.m_leanMultiply;
            }
        }

        public float m_CurrentLeanDegree
        {
            get
            {
                return _bikeRotationState.m_CurrentLeanDegree;
            }
        }
        
        public float m_MaxLeanDegree
        {
            get
            {
                return _bikeRotationState.m_MaxLeanDegree;    
            }
        }

        /// <summary>
        /// Finite-difference velocity of the body, set at the end of each FixedUpdate from the
        /// position change over the step.
        /// </summary>
        public Vector3 m_worldVelocity
        {
            get;
            private set;
        }

        /// <summary>
        /// Speed in world units per second along the spline. Fall and ResumeOnSpline divide a
        /// distance by it, so it must be non-zero there.
        /// </summary>
        public float m_RoadSpeed
        {
            get;
            set;
        }

        public EBikeMoving m_movingState
        {
            get;
            private set;
        }
        
        public float m_CentripetalAccelation
        {
            get
            {
                return _bikeRotationState.m_centripetalAccelation;
            }
        }

        public bool m_IsTurning
        {
            get
            {
                return m_IsTurningLeft || m_IsTurningRight;
            }
        }

        /// <summary>
        /// Negative smoothed centripetal counts as a left turn. For example, -3 is left and -1.5 is
        /// neither direction.
        /// </summary>
        public bool m_IsTurningLeft
        {
            get
            {
                return _currentRoadSplineCentripetal < -2.0f;
            }
        }

        public bool m_IsTurningRight
        {
            get
            {
                return _currentRoadSplineCentripetal > 2.0f;
            }
        }

        #region Side Stepping related
        
        public float m_OffsetXRatio
        {
            get
            {
                return _bikeOffsetState.m_OffsetXRatio;
            }
        }

        public Vector3 m_CurrentSplineTangent
        {
            get
            {
                return _currentSplineTangent;
            }
        }

        public float m_MaxOffSetX
        {
            get
            {
                return _bikeOffsetState.m_MaxOffSetX;
            }
        }

        public float m_OffsetX
        {
            get
            {
                return _bikeOffsetState.m_OffsetX;
            }
        }

        public bool m_isSideStepping
        {
            get
            {
                return _bikeOffsetState.m_isSideStepping;
            }
        }

        #endregion

        #region In Air State

        public float m_HeightFromGround
        {
            get
            {
                return _bikeInAirState.m_heightFromGround;
            }
        }

        public BlockInfo.EBlockType m_currentBlockType
        {
            get
            {
                return _bikeInAirState.m_currentBlockType;
            }
        }

        public EDifficultyScore m_currentBlockDifficultyScore
        {
            get
            {
                return _bikeInAirState.m_currentBlockDifficultyScore;
            }
        }

        public bool m_IsGrounded
        {
            get
            {
                return _bikeInAirState.m_IsGrounded;
            }
        }

        public bool m_IsOnObstacle
        {
            get
            {
                return _bikeInAirState.m_IsOnObstacle;
            }
        }

        public bool m_IsJumping
        {
            get
            {
                return _bikeInAirState.m_IsJumping;
            }
        }
        
        public Collider m_lastSurfaceCollider
        {
            get
            {
                return _bikeInAirState.m_lastSurfaceCollider;
            }
        }

        /// <summary>
        /// Sum of centre-point movement per LateUpdate, cleared by Reset.
        /// </summary>
        public float m_totalRoadDistance
        {
            get;
            private set;
        }

        #endregion

        #region Jump State

        /// <summary>
        /// Requires MOVING as well as the in-air state's own permission, so a stopped or fallen
        /// bike cannot jump.
        /// </summary>
        public bool m_CanJump
        {
            get
            {
                return _bikeInAirState.m_CanJump && m_movingState == EBikeMoving.MOVING;
            }
        }

        #endregion

        #region Plane Context
        public float m_TargetOffSetSpeed
        {
            get
            {
                return _bikeOffsetState.m_TargetOffSetSpeed;
            }
            set
            {
                _bikeOffsetState.m_TargetOffSetSpeed = value;
            }
        }
        #endregion

        #region Spline Position

        /// <summary>
        /// Linear scan over segment start indices 0 to nodeCount-2, run on every read. When
        /// following, each segment is evaluated at the current parameter and the one nearest the
        /// centre point wins, so the segment placed last step matches at distance zero. Ties keep
        /// the lower index because the comparison is strict.
        /// </summary>
        public int m_currentStartIndexOnSpline
        {
            get
            {
                Vector3 splineWorldPos = _currentSplineWorldPos;
                int closestIndex = -1;

                if (_splineFollowingEnabled)
                {
                    float closestSqrDistance = float.MaxValue;

                    for (int nodeIndex = 0; nodeIndex < m_currentRoadSpline.m_nodeCount - 1; nodeIndex++)
                    {
                        Vector3 pointOnSpline = m_currentRoadSpline.GetPoint(nodeIndex, _currentNormalizeSplinePos);

                        float sqrDistance = (pointOnSpline - splineWorldPos).sqrMagnitude;

                        if (sqrDistance < closestSqrDistance)
                        {
                            closestSqrDistance = sqrDistance;
                            closestIndex = nodeIndex;
                        }
                    }
                }
                else
                {
                    // Without following, node start points are compared instead. A node is
                    // accepted only if its segment direction does not point away from the centre
                    // point beyond the -0.05 dot margin, meaning the point is at or ahead of that
                    // node.
                    float closestSqrDistance = float.MaxValue;

                    for (int nodeIndex = 0; nodeIndex < m_currentRoadSpline.m_nodeCount - 1; nodeIndex++)
                    {
                        Vector3 nodePos = m_currentRoadSpline.GetPoint(nodeIndex, 0.0f);
                        Vector3 nextNodePos = m_currentRoadSpline.GetPoint(nodeIndex + 1, 0.0f);

                        Vector3 toSplinePos = splineWorldPos - nodePos;

                        float sqrDistance = toSplinePos.sqrMagnitude;

                        if (sqrDistance < closestSqrDistance &&
                            Vector3.Dot(nextNodePos - nodePos, toSplinePos) >= -0.05f)
                        {
                            closestSqrDistance = sqrDistance;
                            closestIndex = nodeIndex;
                        }
                    }
                }

                // Stays -1 when the road has fewer than two nodes or no node passes the direction
                // check.
                return closestIndex;
            }
        }

        public float m_normalizeSplinePosFromStartIndex
        {
            get
            {
                return _currentNormalizeSplinePos;
            }
        }

        public Player m_player
        {
            get
            {
                return _player;
            }
        }

        public bool m_splineFollowingEnabled
        {
            get
            {
                return _splineFollowingEnabled;
            }
        }

        #endregion


        /// <summary>
        /// The in-air state gets the same level info. Jump and the impact Fall read its ground and
        /// obstacle masks.
        /// </summary>
        public void SetLevelInfo(ILevelInfo levelInfo)
        {
            _levelInfo = levelInfo;
            _bikeInAirState.SetLevelInfo(levelInfo);
        }

        /// <summary>
        /// Zeroes velocities and sub-states, and returns to STOP with spline following on. The
        /// current road, transform and centre point are left as they were.
        /// </summary>
        public void Reset()
        {
            ClearForceAndTorque();
            _bikeOffsetState.Reset();
            _bikeInAirState.Reset();
            _splineFollowingEnabled = true;
            _currentNormalizeSplinePos = 0.0f;
            _prevBikeSpeed = Vector3.zero;
            _prevRoadSpeedWithOutOffset = Vector3.zero;
            m_movingState = EBikeMoving.STOP;
            m_totalRoadDistance = 0.0f;
        }

        /// <summary>
        /// FALL cannot be left through StopBike or StartRunning. Only the snap path of
        /// ResumeOnSpline assigns a new state from there.
        /// </summary>
        public void StopBike()
        {
            if (m_movingState != EBikeMoving.FALL)
            {
                m_movingState = EBikeMoving.STOP;
            }
        }

        public void StartRunning()
        {
            if (m_movingState != EBikeMoving.FALL)
            {
                m_movingState = EBikeMoving.MOVING;
            }
        }

        /// <summary>
        /// Places the bike at the first node and faces it along the first tangent. The ray starts 2
        /// units above the spline point and reaches 10 units down with no mask, so it lands on any
        /// collider up to 8 units below that point.
        /// </summary>
        public void StartOnRoad(RoadSpline roadSpline, float splineSpeed)
        {
            Reset();

            m_currentRoadSpline = roadSpline;
            m_RoadSpeed = splineSpeed;
            
            _currentSplineTangent = m_currentRoadSpline.GetTangent(0, 0.0f);
            _currentSplineWorldPos = m_currentRoadSpline.GetPoint(0, 0.0f);

            Ray ray = new Ray(_currentSplineWorldPos + Vector3.up * 2.0f, Vector3.down);

            RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo, 10.0f))
            {
                _transform.position = hitInfo.point;
            }
            else
            {
               _transform.position = _currentSplineWorldPos;
            }

            _transform.rotation = Quaternion.LookRotation(_currentSplineTangent);

            _bikeRotationState.m_rotation = _transform.rotation;

            // Restores the full capsule and running materials in case the previous run ended in a
            // fall.
            _playerCollider.sharedMaterial = _bikeRunningPhysicMaterial;
            _playerCollider.radius = _cachCapsuleRadius;
            _playerCollider.height = _cachCapsuleHieght;
            _frontWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
            _rearWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;

            // Both previous positions start at the spline point, so the first LateUpdate adds no
            // distance.
            _prevWorldPos = _currentSplineWorldPos;
            
            _prevSplineWorldPos = _currentSplineWorldPos;

            _bikeInAirState.Update();
        }

        /// <summary>
        /// Only a change from off to on reprojects the bike onto the spline. ResumeOnSpline runs
        /// while the flag is still false, so its index search uses the node-based branch.
        /// </summary>
        public void EnableSplineFollowingMode(bool enable)
        {
            if (enable != _splineFollowingEnabled &&
                enable)
            {
                ResumeOnSpline(false);
            }

            _splineFollowingEnabled = enable;
        }

        /// <summary>
        /// Has an effect only after a fall, and snaps the bike to the resume point recorded by that
        /// fall.
        /// </summary>
        public void ReviveBikeOnSpline()
        {
            if (m_movingState == EBikeMoving.FALL)
            {
                ResumeOnSpline(true);
            }
        }

        /// <summary>
        /// Releases the pinned first tangent of any previously queued road. The new road's first
        /// tangent is pinned to the current road's last-node tangent so the join keeps direction.
        /// m_currentRoadSpline must already be set when nextRoad is non-null.
        /// </summary>
        public void SetNextRoad(RoadSpline nextRoad)
        {
            if (_nextRoad != null)
            {
                _nextRoad.UnfixedTangent(0);
            }
            
            _nextRoad = nextRoad;
            
            if (_nextRoad != null)
            {
                _nextRoad.FixedTangent(0, m_currentRoadSpline.GetTangent(m_currentRoadSpline.m_nodeCount - 1, 0.0f));
            }
        }

        /// <summary>
        /// Halves both capsule dimensions and swaps in the fall material. The lateral resume offset
        /// is clamped to the road's offset range, so 5.2 with a maximum of 4 becomes 4.
        /// </summary>
        private void PrivateFall(float resumeOffSetX, float resumeOffSetZ)
        {
            m_movingState = EBikeMoving.FALL;
            _playerCollider.height = 0.5f * _cachCapsuleHieght;
            _playerCollider.radius = 0.5f * _cachCapsuleRadius;
            _playerCollider.sharedMaterial = _bikeFallPhysicMaterial;
            _frontWheelCollider.sharedMaterial = _bikeFallPhysicMaterial;
            _rearWheelCollider.sharedMaterial = _bikeFallPhysicMaterial;
            _resumeOffSetX = Mathf.Clamp(resumeOffSetX, -m_MaxOffSetX, m_MaxOffSetX);
            _resumeOffSetZ = resumeOffSetZ;
        }

        /// <summary>
        /// Replaces only the road. The index search and the segment parameter carry over unchanged,
        /// so the new road must be valid at the current parameter.
        /// </summary>
        public void SwapRoad(RoadSpline newRoadSpline)
        {
            m_currentRoadSpline = newRoadSpline;
        }

        /// <summary>
        /// Adds a unit spin about the local z axis in the direction of the current roll, and zero
        /// roll takes the negative branch. Zero resume offsets make a later revive put the bike
        /// back at the current spline point.
        /// </summary>
        public void Fall()
        {
            if (_bikeRotationState.m_currentRollRad > 0.0f)
            {
                _rigidBody.AddRelativeTorque(new Vector3(0.0f, 0.0f, 1.0f), ForceMode.VelocityChange);
            }
            else
            {
                _rigidBody.AddRelativeTorque(new Vector3(0.0f, 0.0f, -1.0f), ForceMode.VelocityChange);
            }

            PrivateFall(0.0f, 0.0f);
        }

        /// <summary>
        /// Applies the hit impulse, then chooses where a revive will put the bike. A narrow
        /// obstacle gets a sideways offset past it, and a wide one gets a forward distance beyond
        /// its extent along the road.
        /// </summary>
        public void Fall(Vector3 impactForce, Vector3 impactPoint, Vector3 colliderPos, Collider collider)
        {
            _rigidBody.AddForceAtPosition(impactForce, impactPoint, ForceMode.Impulse);
            
            Vector3 surfaceExtends = collider.bounds.extents;
            surfaceExtends.y = 0.0f;

            // Horizontal half-diagonal of the obstacle bounds, used as its footprint radius.
            float surfaceRadius = surfaceExtends.magnitude;

            Vector3 currentSplineTangentNormalized = _currentSplineTangent.normalized;
            
            Vector3 currentSplineRight = Vector3.Cross(Vector3.up, currentSplineTangentNormalized);

            float resumeOffsetX = 0.0f;
            float resumeOffsetZ = 0.0f;

            // Side-step when the obstacle plus two capsule radii fits within the offset range. An
            // obstacle on the right, with dot ≥ 0, moves the bike left. For example, offset 1,
            // radius 1.5 and capsule radius 0.5 give 1 - 2.1 = -1.1.
            if (surfaceRadius < m_MaxOffSetX - 2.0f * _playerCollider.radius)
            {
                float dot = Vector3.Dot(colliderPos - _currentSplineWorldPos, currentSplineRight);
                
                if (dot >= 0.0f)
                {
                    resumeOffsetX = _bikeOffsetState.m_OffsetX - (surfaceRadius + _playerCollider.radius + 0.1f);
                }
                else
                {
                    resumeOffsetX = surfaceRadius + _playerCollider.radius + 0.1f - _bikeOffsetState.m_OffsetX;
                }
            }
            else
            {
                // Forward distance is twice the obstacle's extent along the road plus the capsule
                // radius, two wheel radii and a 0.1 margin.
                resumeOffsetZ = 2.0f * (Mathf.Abs(Vector3.Dot(currentSplineTangentNormalized, surfaceExtends)) +
                                        _playerCollider.radius + 2.0f * _player.m_wheelRadius + 0.1f);
            }
            
            float wheelBase = (_frontWheelTransform.position - _rearWheelTransform.position).magnitude;

            int resumeStartIndex;
            float resumeNormalizeSplinePos;
            RoadSpline resumeRoadSpline;
            
            // Probing ahead may cross into the queued road and consume _nextRoad, so the queued
            // road is saved here and restored after each probe to keep it queued.
            RoadSpline queuedRoad = _nextRoad;

            // calculate resume-able point
            MoveSplineForward(m_RoadSpeed, _currentSplineTangent, resumeOffsetZ / m_RoadSpeed, m_currentRoadSpline, m_currentStartIndexOnSpline, _currentNormalizeSplinePos, out resumeStartIndex, out resumeNormalizeSplinePos, out resumeRoadSpline);
            _nextRoad = queuedRoad;

            Vector3 resumeTangent = resumeRoadSpline.GetTangent(resumeStartIndex, resumeNormalizeSplinePos).normalized;

            currentSplineRight = Vector3.Cross(Vector3.up, resumeTangent);

            Vector3 resumePos = resumeRoadSpline.GetPoint(resumeStartIndex, resumeNormalizeSplinePos) + currentSplineRight * resumeOffsetX;

            // Keeps the body's height so the overlap test is not taken at the spline height.
            resumePos.y = _transform.position.y;

            // Test capsule spans half the wheelbase ahead of the resume point and half the
            // wheelbase plus 2 behind it.
            Vector3 testCapsuleLowerCapPos = resumePos - resumeTangent * ((0.5f * wheelBase) + 2.0f);
            Vector3 testCapsuleUpperCapPos = resumePos + resumeTangent * (0.5f * wheelBase);

            // Each overlap pushes the resume point further by one bike length plus margin until
            // the capsule is clear of the obstacle mask. The loop stops once the road runs out.
            while (Physics.CheckCapsule(testCapsuleLowerCapPos, testCapsuleUpperCapPos, _playerCollider.radius, (int)_levelInfo.m_obstacleMask))
            {
                // For example, capsule radius 0.5 and wheel radius 0.3 add 2 × (0.5 + 0.6 + 0.1) =
                // 2.4 per overlap.
                resumeOffsetZ += 2.0f * (_playerCollider.radius + 2.0f * _player.m_wheelRadius + 0.1f);

                MoveSplineForward(m_RoadSpeed, _currentSplineTangent, resumeOffsetZ / m_RoadSpeed, m_currentRoadSpline, m_currentStartIndexOnSpline, _currentNormalizeSplinePos, out resumeStartIndex, out resumeNormalizeSplinePos, out resumeRoadSpline);
                _nextRoad = queuedRoad;

                // A probe at or past the last node cannot move further, so the last distance tried
                // is kept.
                if (resumeStartIndex >= resumeRoadSpline.m_nodeCount - 1)
                {
                    break;
                }

                resumeTangent = resumeRoadSpline.GetTangent(resumeStartIndex, resumeNormalizeSplinePos).normalized;

                currentSplineRight = Vector3.Cross(Vector3.up, resumeTangent);

                resumePos = resumeRoadSpline.GetPoint(resumeStartIndex, resumeNormalizeSplinePos) + currentSplineRight * resumeOffsetX;
                testCapsuleLowerCapPos = resumePos + resumeTangent * (0.5f * wheelBase);
                testCapsuleUpperCapPos = resumePos - resumeTangent * (0.5f * wheelBase);
            }

            // Records the chosen offsets. ReviveBikeOnSpline applies them later.
            PrivateFall(resumeOffsetX, resumeOffsetZ);
        }

        public void OnCollisionExit(Collision collisionInfo)
        {
            _bikeInAirState.OnCollisionExit(collisionInfo);
        }

        public void OnCollisionEnter(Collision collisionInfo)
        {
            _bikeInAirState.OnCollisionEnter(collisionInfo);
        }

        /// <summary>
        /// Passes the speed and target offset to the offset state, which moves m_OffsetX over the
        /// following updates.
        /// </summary>
        public void SideStep(float sideStepSpeed, float targetOffset)
        {
            _bikeOffsetState.SideStepping(sideStepSpeed, targetOffset);
        }

        /// <summary>
        /// Casts down from 5 units above a point 3 units ahead horizontally, over 10 units with the
        /// ground mask. The hit normal's y is the cosine of the slope ahead.
        /// </summary>
        public void Jump(float height)
        {
            float cosAngle = 1.0f;
            float sinAngle = 0.0f;

            float pitchRad = 1.0f;

            Vector3 tangentXZ = _currentSplineTangent;
            tangentXZ.y = 0.0f;
            tangentXZ.Normalize();

            Ray groundCheckRay = new Ray(_rigidBody.position + 3.0f * tangentXZ + 5.0f * Vector3.up, Vector3.down);

            RaycastHit groundCheckRayInfo;

            bool groundHit = false;

            if (Physics.Raycast(groundCheckRay, out groundCheckRayInfo, 10.0f, (int)_levelInfo.m_groundMask))
            {
                groundHit = true;
                pitchRad = groundCheckRayInfo.normal.y;
            }
        
            // A steep slope ahead (normal y below 0.95), ground higher than the body, or no hit at
            // all makes the launch tilt by the road pitch. A miss leaves distance at 0, so 0 - 5 <
            // 0 selects this branch.
            if (pitchRad < 0.95f ||
                groundCheckRayInfo.distance - 5.0f < 0.0f)
            {
                cosAngle = Mathf.Cos(-_bikeRotationState.m_roadPitchRad);
                sinAngle = Mathf.Sin(-_bikeRotationState.m_roadPitchRad);
            }
            else if (groundHit)
            {
                // Flat ground below the body lowers the requested height by the drop. A hit at 6.5
                // means ground 1.5 below the body, so a height of 3 becomes 1.5, and negative
                // results clamp to 0.
                height -= groundCheckRayInfo.distance - 5.0f;

                if (height < 0.0f)
                {
                    height = 0.0f;
                }
            }
            
            // Vertical launch speed for the given height is sqrt(2 g h cos). For example, gravity
            // -9.81, height 2 and cosine 1 give about 6.26. The value passed to the in-air state
            // adds the road speed times the sine of the negated pitch.
            float v0 = Mathf.Sqrt(-2.0f * Physics.gravity.y * cosAngle * height);

            _bikeInAirState.Jump((v0 / cosAngle) + (m_RoadSpeed * sinAngle));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Zeroes linear and angular velocity so that earlier motion does not carry into the new
        /// placement.
        /// </summary>
        private void ClearForceAndTorque()
        {
            _rigidBody.velocity = Vector3.zero;
            _rigidBody.angularVelocity = Vector3.zero;
        } 

        /// <summary>
        /// Sends the revive event first. The node index is found before spline following is
        /// switched on, so the search mode in effect before the resume is used.
        /// </summary>
        private void ResumeOnSpline(bool snap)
        {
            _player.SendEvent(EMTBEventType.BIKE_REVIVED);
            
            ClearForceAndTorque();

            int resumeIndex = m_currentStartIndexOnSpline;

            _splineFollowingEnabled = true;

            // Snap path: restores the colliders, resets the offset to the recorded lateral value
            // and clears the in-air state.
            if (snap)
            {
                _playerCollider.height = _cachCapsuleHieght;
                _playerCollider.radius = _cachCapsuleRadius;
                _playerCollider.sharedMaterial = _bikeRunningPhysicMaterial;

                _frontWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
                _rearWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;

                _bikeOffsetState.Reset(_resumeOffSetX, 0.0f, 0.0f);

                _prevBikeSpeed = Vector3.zero;

                _prevRoadSpeedWithOutOffset = Vector3.zero;

                _bikeInAirState.Reset();

                // With no forward distance, the bike is placed at the current centre point plus
                // the offset, but only while still in FALL.
                if (Mathf.Approximately(_resumeOffSetZ, 0.0f))
                {
                    if (m_movingState == EBikeMoving.FALL)
                    {
                        _transform.position = _currentSplineWorldPos + _bikeOffsetState.m_OffsetX * Vector3.Cross(Vector3.up, _currentSplineTangent.normalized);
                        _transform.rotation = Quaternion.LookRotation(_currentSplineTangent);
                        _bikeRotationState.m_rotation = _transform.rotation;

                        _prevWorldPos = _currentSplineWorldPos;

                        _prevSplineWorldPos = _currentSplineWorldPos;
                    }
                }
                else
                {
                    // Otherwise the centre point advances the recorded distance at road speed. It
                    // can pass into the queued road, and the body is placed on the centre line
                    // facing the new tangent.
                    float time = _resumeOffSetZ / m_RoadSpeed;

                    RoadSpline newRoadSpline = m_currentRoadSpline;

                    MoveSplineForward(m_RoadSpeed, _currentSplineTangent, time, newRoadSpline, resumeIndex, _currentNormalizeSplinePos, out resumeIndex, out _currentNormalizeSplinePos, out newRoadSpline);
                    
                    m_currentRoadSpline = newRoadSpline;
                    _currentSplineWorldPos = m_currentRoadSpline.GetPoint(resumeIndex, _currentNormalizeSplinePos);
                    _currentSplineTangent = m_currentRoadSpline.GetTangent(resumeIndex, _currentNormalizeSplinePos);

                    _prevWorldPos = _currentSplineWorldPos;

                    _prevSplineWorldPos = _currentSplineWorldPos;
                    
                    _transform.position = _currentSplineWorldPos;
                    _transform.rotation = Quaternion.LookRotation(_currentSplineTangent);
                    _bikeRotationState.m_rotation = _transform.rotation;
                }

                // Comes to rest in STOP unless the search reports the last node index.
                if (m_currentStartIndexOnSpline != m_currentRoadSpline.m_nodeCount - 1)
                {
                    m_movingState = EBikeMoving.STOP;
                }
                
            }
            else
            {
                // Non-snap path: samples 1000 parameter steps from 0 to just below 1 on the found
                // segment and keeps the closest point. The bike's current side distance from that
                // point becomes the new offset, so a body 1.5 to the right gives an offset of 1.5.
                float distance = float.MaxValue;
                float stepCount = 1000.0f;

                Vector3 closePointOnSpline = Vector3.zero;
                
                float t = 0.0f;
                    
                while (t < 1.0f)
                {
                    Vector3 interpolatedPoint = m_currentRoadSpline.GetPoint(resumeIndex, t);

                    float magSqr = (_currentSplineWorldPos - interpolatedPoint).sqrMagnitude; 
                            
                    if (magSqr < distance)   
                    {
                        distance = magSqr;
                        _currentNormalizeSplinePos = t;
                        closePointOnSpline = interpolatedPoint;
                    } 

                    t += 1.0f / stepCount;
                }
                
                Vector3 tangent = m_currentRoadSpline.GetTangent(resumeIndex, _currentNormalizeSplinePos).normalized;

                Vector3 right = Vector3.Cross(Vector3.up, tangent);
                        
                _currentSplineWorldPos = closePointOnSpline;
                _bikeOffsetState.m_OffsetX = Vector3.Dot(right, _rigidBody.position - closePointOnSpline);
            }
        }

        /// <summary>
        /// With following on, the centre point and tangent come from the spline. With it off, the
        /// tangent is kept and the centre point is extrapolated by velocity times the step time. In
        /// both cases the base velocity is road speed along the unit tangent.
        /// </summary>
        private void UpdateTransformAndInAirState(int splineStartIndex, float currentNormalizeSplinePos, float leanMultiply, float maxLeanAngle)
        {
            // Calculate new tangent and new worldPos.
            //

            float tangentMag;
            Vector3 tangentDirection;
            Vector3 velocity;

            if (_splineFollowingEnabled)
            {
                _currentSplineWorldPos = m_currentRoadSpline.GetPoint(splineStartIndex, currentNormalizeSplinePos);
                _currentSplineTangent = m_currentRoadSpline.GetTangent(splineStartIndex, currentNormalizeSplinePos);

                tangentMag = _currentSplineTangent.magnitude;
                tangentDirection = _currentSplineTangent / tangentMag;

                velocity = m_RoadSpeed * tangentDirection;
            }
            else
            {
                tangentMag = _currentSplineTangent.magnitude;
                tangentDirection = _currentSplineTangent / tangentMag;
            
                velocity = m_RoadSpeed * tangentDirection;
            
                _currentSplineWorldPos += velocity * Time.deltaTime;
            }

            Vector3 currentPosition = _rigidBody.position;

            Vector3 currentSplineRight = Vector3.Cross(Vector3.up, tangentDirection);
            
            // Calculate Centrifugal Acc
            //

            float centripetal = Vector3.Dot(currentSplineRight, (velocity - _prevRoadSpeedWithOutOffset)) / Time.deltaTime;
            _currentRoadSplineCentripetal = Mathf.Lerp(_currentRoadSplineCentripetal,
                centripetal, 4.0f * Time.deltaTime);

            _prevRoadSpeedWithOutOffset = velocity;

            Vector3 newlookForward = velocity;

            // The offset state needs the road width at this point and the turn direction to limit
            // and drive the sideways offset.
            _bikeOffsetState.Update(_splineFollowingEnabled, m_currentRoadSpline.GetWidth(splineStartIndex, _currentNormalizeSplinePos), m_RoadSpeed, m_IsTurningRight, m_IsTurningLeft);

            // At the road edge, offset speed adds nothing. While turning it only tilts the facing
            // direction and does not change the velocity used for rotation and bounce damping.
            if (_bikeOffsetState.m_isAtEdge == false)
            {
                if (m_IsTurning == false)
                {
                    newlookForward += _bikeOffsetState.m_currentOffsetSpeed * currentSplineRight;
                    velocity += _bikeOffsetState.m_currentOffsetSpeed * currentSplineRight;
                }
                else
                {
                    newlookForward += _bikeOffsetState.m_currentOffsetSpeed * currentSplineRight;
                }
            }

            // The in-air state is refreshed before placement so that the rotation update below
            // reads current ground contact.
            _bikeInAirState.Update();

            Vector3 newPosition = currentPosition;

            if (m_dontModifyY)
            {
                newPosition.x = _currentSplineWorldPos.x + currentSplineRight.x * _bikeOffsetState.m_OffsetX;
                newPosition.z = _currentSplineWorldPos.z + currentSplineRight.z * _bikeOffsetState.m_OffsetX;
            }
            else
            {
                newPosition = _currentSplineWorldPos + _bikeOffsetState.m_OffsetX * currentSplineRight;
            }

            // Body goes to the centre point plus offset times the horizontal right vector, or only
            // its x and z when m_dontModifyY is set.
            _rigidBody.MovePosition(newPosition);

            _bikeRotationState.Update(newlookForward, _prevBikeSpeed, velocity,
                _bikeInAirState.m_bikeInAirState, _bikeInAirState.m_jumpingState,
                _bikeInAirState.m_takeOffState, _bikeInAirState.m_groundHitInfo);

            _rigidBody.MoveRotation(_bikeRotationState.m_rotation);
            
            // Stored after the rotation update, so that the rotation state sees last step's
            // velocity next to this step's velocity.
            _prevBikeSpeed = velocity;
        }

        /// <summary>
        /// Advances the parameter by rate times time and carries any overshoot past 1 into later
        /// segments. Overshoot is turned back into time, then into a parameter using the next
        /// segment's own rate. For example, parameter 0.9 at rate 0.5/s for 0.4 s reaches 1.1. The
        /// 0.1 overshoot is 0.2 s, and a next segment with tangent magnitude 20 at speed 10 has
        /// rate 0.5, giving 0.1.
        /// </summary>
        private void EvaluateSplineForward(float changeRate, float roadSpeed, float time, RoadSpline currentRoadSpline, int currentIndex, float currentNormalizeSplinePos, out int newIndex, out float newNormalizeSplinePos, out RoadSpline newRoadSpline, out Vector3 newTangent)
        {
            newNormalizeSplinePos = currentNormalizeSplinePos + (changeRate * time);
            
            newRoadSpline = currentRoadSpline;
            newIndex = currentIndex;
            
            while (newNormalizeSplinePos > 1.0f)
            {
                newIndex += 1;
                
                // Reaching the last node with a road queued continues on that road at index 0 and
                // clears _nextRoad as a side effect. Without a queued road, the last node itself
                // is used, and a further overshoot stops the loop with the index equal to
                // nodeCount and parameter 0.
                if (newIndex < newRoadSpline.m_nodeCount) 
                {
                   // Road is refreshed if there is next spline. 
                   if (newIndex == (newRoadSpline.m_nodeCount - 1) &&
                       _nextRoad != null)
                   {
                      // Switch road
                      newIndex = 0;
                      newRoadSpline = _nextRoad;
                      _nextRoad = null;
                   }

                   float leftOver = (newNormalizeSplinePos - 1.0f) / changeRate;
                   
                   Vector3 newMoveDir = newRoadSpline.GetTangent(newIndex, 0);
                   changeRate = roadSpeed / newMoveDir.magnitude;
                   
                   newNormalizeSplinePos = changeRate * leftOver;
                }
                else 
                {
                   // Stop
                   newNormalizeSplinePos = 0.0f;
                   break;
                }
            }
            
            newTangent = newRoadSpline.GetTangent(newIndex, newNormalizeSplinePos); // recalculate curentMoveDir
        }

        /// <summary>
        /// Parameter units per second. For example, speed 10 over a tangent of magnitude 40 gives
        /// 0.25.
        /// </summary>
        private void EvaluateSplineChangeRate(float roadSpeed, Vector3 tangent, out float newChangeRate)
        {
            newChangeRate = roadSpeed / tangent.magnitude;
        }

        /// <summary>
        /// The tangent recomputed by EvaluateSplineForward lands only in the local parameter, so
        /// callers sample GetTangent again themselves.
        /// </summary>
        private void MoveSplineForward(float roadSpeed, Vector3 tangent1, float time, RoadSpline currentRoadSpline, int currentIndex, float currentNormalizeSplinePos, out int newIndex, out float newNormalizeSplinePos, out RoadSpline newRoadSpline)
        {
            float changeRate;
            
            EvaluateSplineChangeRate(roadSpeed, tangent1, out changeRate);

            EvaluateSplineForward(changeRate, roadSpeed, time, currentRoadSpline, currentIndex, currentNormalizeSplinePos, out newIndex, out newNormalizeSplinePos, out newRoadSpline, out tangent1);
            
        }

        #endregion

        #region Monobehaviour methods

        /// <summary>
        /// Adds the straight-line centre-point movement since the previous frame, so distance grows
        /// only while the centre point moves.
        /// </summary>
        public void LateUpdate()
        {
            float distance = (_currentSplineWorldPos - _prevSplineWorldPos).magnitude;

            m_totalRoadDistance += distance;

            _prevSplineWorldPos = _currentSplineWorldPos;
        }

        /// <summary>
        /// Runs every frame. On a downhill stretch in ground contact with no in-air state,
        /// horizontal velocity is pulled toward last step's bike velocity. Vertical velocity is
        /// pulled toward -1.05 × tan(pitch) × horizontal speed, but only when that target points
        /// further down than the current value.
        /// </summary>
        private void UpdatePreventBouncing()
        {
            Vector3 velocity = Vector3.zero;
            
            if (_currentSplineTangent.y < 0.00f &&
                m_HeightFromGround < 0.05f &&
                _bikeInAirState.m_bikeInAirState == Fenrivel.BikePlayer.BikeInAir.EBikeInAirState.NONE &&
                _bikeRotationState.m_roadPitchRad > 0.087264016f)
            {
                float tan = Mathf.Tan(_bikeRotationState.m_roadPitchRad);

                float refreshCoef = -1.05f;
                // For example, tan(pitch) 0.2 and horizontal speed 10 give a target of -2.1.
                float refreshSpeedY = refreshCoef * tan * Mathf.Sqrt((_prevBikeSpeed.x * _prevBikeSpeed.x) + (_prevBikeSpeed.z * _prevBikeSpeed.z));

                // Each lerp minus the current value is the velocity change to apply. With dt 1/60,
                // factor 24 moves 40% of the way per frame.
                velocity.z = Mathf.Lerp(_rigidBody.velocity.z, _prevBikeSpeed.z, 24.0f * Time.deltaTime) - _rigidBody.velocity.z;
                velocity.x = Mathf.Lerp(_rigidBody.velocity.x, _prevBikeSpeed.x, 24.0f * Time.deltaTime) - _rigidBody.velocity.x;

                if (refreshSpeedY < _rigidBody.velocity.y)
                {
                    velocity.y = Mathf.Lerp(_rigidBody.velocity.y, refreshSpeedY, 24.0f * Time.deltaTime) - _rigidBody.velocity.y;
                }
            }
            else
            {
                // Outside that case, horizontal velocity decays toward zero at half that rate, and
                // vertical velocity is left alone.
                velocity.z = Mathf.Lerp(_rigidBody.velocity.z, 0.0f, 12.0f * Time.deltaTime) - _rigidBody.velocity.z;
                velocity.x = Mathf.Lerp(_rigidBody.velocity.x, 0.0f, 12.0f * Time.deltaTime) - _rigidBody.velocity.x;
            }

            _rigidBody.AddForce(velocity, ForceMode.VelocityChange);
        }

        public void Update()
        {
            UpdatePreventBouncing();
        }

        /// <summary>
        /// MOVING advances along the spline. STOP with a different road queued takes that road and
        /// resumes moving. STOP on the ground cancels horizontal and angular motion, leaving
        /// vertical velocity to gravity. Every other case, including FALL, only refreshes the
        /// in-air state.
        /// </summary>
        public void FixedUpdate()
        {
            if (m_movingState == EBikeMoving.MOVING)
            {
                float currentRoadSpeed = m_RoadSpeed;
            
                int splineStartIndex = m_currentStartIndexOnSpline;

                RoadSpline currentRoadSpline = m_currentRoadSpline;
            
                MoveSplineForward(currentRoadSpeed, _currentSplineTangent, Time.deltaTime, currentRoadSpline, splineStartIndex, _currentNormalizeSplinePos, out splineStartIndex, out _currentNormalizeSplinePos, out currentRoadSpline);

                m_currentRoadSpline = currentRoadSpline;
            
                // Once the advance reaches the last node, the bike is placed at that node with
                // parameter 0 and stops.
                if (splineStartIndex < m_currentRoadSpline.m_nodeCount - 1)
                {
                    UpdateTransformAndInAirState(splineStartIndex, _currentNormalizeSplinePos, m_leanMultiply, m_MaxLeanDegree);
                }
                else
                {
                    UpdateTransformAndInAirState(m_currentRoadSpline.m_nodeCount - 1, 0.0f, m_leanMultiply, m_MaxLeanDegree);
                    m_movingState = EBikeMoving.STOP;
                }
            }
            else if (m_movingState == EBikeMoving.STOP &&
                     _nextRoad != null &&
                     m_currentRoadSpline != _nextRoad)
            {
                // Only the centre point and tangent jump to the new road's start. The body is
                // moved there by the next MOVING step.
                m_currentRoadSpline = _nextRoad;
                _nextRoad = null;
                _currentNormalizeSplinePos = 0.0f;
                _currentSplineWorldPos = m_currentRoadSpline.GetPoint(0, 0.0f);
                _currentSplineTangent = m_currentRoadSpline.GetTangent(0, 0.0f);
                m_movingState = EBikeMoving.MOVING;
            }
            else if (m_movingState == EBikeMoving.STOP &&
                     m_IsGrounded == true)
            {
                Vector3 velocity = _rigidBody.velocity;
                
                velocity.x = 0.0f;
                velocity.z = 0.0f;
                
                _rigidBody.velocity = velocity;
                _rigidBody.angularVelocity = Vector3.zero;
            }
            else
            {
                _bikeInAirState.Update();    
            }
            
            m_worldVelocity = (_rigidBody.position - _prevWorldPos) / Time.deltaTime;
            _prevWorldPos = _rigidBody.position;
        }

        /// <summary>
        /// Debug overlay in the lower half of the screen, drawn in green and then reset to white,
        /// showing in-air details, height from ground and jump availability.
        /// </summary>
        public void OnGUI()
        {
            GUILayout.BeginArea(new Rect(0.0f, 0.5f * Screen.height, Screen.width, 0.5f * Screen.height));
            GUI.color = Color.green;
            
            _bikeInAirState.OnGUI();
            
            GUILayout.Label(string.Format("Height From Ground : {0}\nCan Jump : {1}", m_HeightFromGround, m_CanJump));
            
            GUI.color = Color.white;
            GUILayout.EndArea();
        }

        #endregion
    }
}
