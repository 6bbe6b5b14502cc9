/*
 * Drives the in-game chase camera from the Player's state on each physics step. FixedUpdate sets a
 * look-at point ahead of the target and a base position behind and above it. It smooths the base
 * toward that goal, or calls SnapCamera when the goal is over 20 units away. It then adds side and
 * forward offsets whose targets depend on the ECameraMode set through ChangeCameraMode. Rotation
 * eases toward the look-at point. After death the camera briefly eases onto the target, and shake
 * jitter is added last on every step.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Customization;
using Fenrivel.UI;
using Fenrivel.Level;
using Fenrivel.Utility;
using Fenrivel.Factory;

namespace Fenrivel.Camera
{
	public class DynamicCamera : MonoBehaviour 
	{
		private float RIGHT_OFFSET_MAX_VALUE = 0.5f;
		private const float LEFT_OFFSET_MAX_VALUE = 1.5f;
		private const float OFFSET_SPEED = 0.75f;
		private const float DISTANCE_TO_SNAPPED = 20.0f;
		private const float CAMERA_DISTANCE_FROM_LOOK_AT_POS = 4.0f;
		private const float PLAYER_DISTANCE_TO_LOOK_AT_POS = 2.5f;
		private const float DISTANCE_FROM_ROAD_IN_SIDE_MODE = 4.0f;
		private const float SNAP_DISTANCE = 4.0f;
		
		private const float CAM_HEIGHT_FROM_GROUND = 3.0f;
		private const float CAM_HEIGHT_FROM_GROUND_DOWNHILL = 3.5f;
		private const float CAM_HEIGHT_FROM_GROUND_UPHILL = 1.0f;
		private const float CAM_HEIGHT_FROM_GROUND_TRICK = 1.0f;

		private const float LIGHT_SHAKE_DURATION = 0.5f;
		private const float HEAVY_SHAKE_DURATION = 1.0f;

		private enum EShakeType
		{
			EST_INVALID = 0,
			EST_HEAVY,
			EST_LIGHT
		}

		private Vector3 	_camLookAtPos;
		private Transform	_thisTransform;
		/// <summary>
		/// This is the current side offset along the target's flattened right vector, stepped
		/// toward GetFinalOffset's result on each physics step.
		/// </summary>
		private float 		_currentRightOffset = 2.0f;
		private float 		_bikeFallFollowTime;
		private Player	_player;
		private float 		_currentForwardOffset;
		/// <summary>
		/// This is the smoothed position before side and forward offsets are added. Keeping it
		/// separate stops offsets and shake from feeding back into the smoothing.
		/// </summary>
		private Vector3 	_positionWithNoRightOffset;
		private Vector3 	_camLookAtVector;
		private float 		_offsetLookAt;
		private float 		_offsetOutsideRoadInSideMode;
		private float 		_offsetFormBikeInSideMode;
		private EShakeType	_camShakeType;
		private float _shakeElapsed;

		public Transform TargetTransform;
		public ECameraMode m_cameraMode { get; private set; }

		private IPhoneRotation _iphoneRotation;
		
		public void ChangeCameraMode( ECameraMode cameraMode )
		{
			ChangeCameraMode( cameraMode, 0, 0, 0 );
		}
		
		/// <summary>
		/// This only stores values; the camera reaches the new mode gradually as FixedUpdate steps
		/// the offsets toward their new targets.
		/// </summary>
		public void ChangeCameraMode( ECameraMode cameraMode, float offsetLookAt, float offsetOutsideRoadInSideMode, float offsetFormBikeInSideMode )
		{
			m_cameraMode = cameraMode;
			_offsetLookAt = offsetLookAt;
			_offsetOutsideRoadInSideMode = offsetOutsideRoadInSideMode;
			_offsetFormBikeInSideMode = offsetFormBikeInSideMode;
		}
		
		/// <summary>
		/// Puts the camera on its goal position and rotation at once and zeroes both offsets.
		/// Unlike FixedUpdate, it aims along the flattened road tangent rather than the player's
		/// look-at rotation.
		/// </summary>
		public void SnapCamera()
		{
			// do nothing when self disabled
			if ( !this.gameObject.activeInHierarchy )
			{
				return;
			}
			
			if ( !this.enabled )
			{
				return;
			}
			
			Vector3 roadTangent = _player.m_CurrentRoadTangent;
							roadTangent.y = 0;
							roadTangent.Normalize();
						
			//update the look at position
			_camLookAtPos = TargetTransform.position + roadTangent * ( PLAYER_DISTANCE_TO_LOOK_AT_POS + _offsetLookAt );

			Vector3 camPos = _camLookAtPos - TargetTransform.forward * CAMERA_DISTANCE_FROM_LOOK_AT_POS;
			// This always uses the 3-unit height, even on trick blocks, where FixedUpdate uses 1.
			camPos.y += CAM_HEIGHT_FROM_GROUND;
			
			_thisTransform.position = camPos + TargetTransform.forward * 0;
			
			_positionWithNoRightOffset = _thisTransform.position;
			_currentRightOffset = 0;
			_currentForwardOffset = 0;
		
			Vector3 direction = _camLookAtPos - _thisTransform.position;
			direction.Normalize();
			_thisTransform.rotation = Quaternion.LookRotation( direction );
		}

		/// <summary>
		/// The Conditional attributes remove calls to this method in builds that define neither
		/// symbol, so _iphoneRotation then stays null.
		/// </summary>
		[System.Diagnostics.Conditional( "UNITY_IPHONE" )]
		[System.Diagnostics.Conditional( "UNITY_ANDROID" )]
		public void SetIPhoneRotation( IPhoneRotation phoneRotation )
		{
			_iphoneRotation = phoneRotation;
		}

		void Awake()
		{
			m_cameraMode = ECameraMode.DEFAULT;
			
			_thisTransform = this.transform;
			
			_player = GameSceneFactory.GetPlayer();

			_bikeFallFollowTime = 0.5f;
			
			_positionWithNoRightOffset = _thisTransform.position;
			
			_camLookAtVector = _player.m_CurrentRoadTangent;
			_camLookAtVector.y = 0.0f;
			_camLookAtVector.Normalize();
		}

		void Start()
		{
		}

		/// <summary>
		/// Both offsets move at this speed in units per second. Side modes use 0.75 × 3.5 = 2.625.
		/// Other modes add the remaining gap, so a target of 2.0 from 0.5 gives 0.75 + 1.5 = 2.25.
		/// </summary>
		void GetOffsetSpeed( float finalOffsetX, out float offsetSpeed )
		{
			offsetSpeed = OFFSET_SPEED;
			
			if (m_cameraMode == ECameraMode.LEFT || m_cameraMode == ECameraMode.RIGHT )
			{
				offsetSpeed *= CAM_HEIGHT_FROM_GROUND_DOWNHILL;
			}
			else
			{
				offsetSpeed += Mathf.Abs( finalOffsetX - _currentRightOffset );
			}

		}

		public void LightShake()
		{
			_camShakeType = EShakeType.EST_LIGHT;
			_shakeElapsed = 0.0f;
		}

		public void HeavyShake()
		{
			_camShakeType = EShakeType.EST_HEAVY;
			_shakeElapsed = 0.0f;
		}

		/// <summary>
		/// Picks the target side offset by mode, then a forward offset for side modes. DEFAULT maps
		/// the player's ratio r to 1.5 × (1 − (r + 1) / 2) + 0.5, so r = −1 gives 2.0, r = 0 gives
		/// 1.25 and r = 1 gives 0.5.
		/// </summary>
		void GetFinalOffset( out float offsetX, out float offsetZ )
		{
			offsetX = 0;
			offsetZ = 0;
			
			if ( m_cameraMode == ECameraMode.DEFAULT )
			{
				float offsetSplineXRatio = ( _player.m_OffsetSplineXRatio + 1.0f ) / 2.0f;
				offsetX = LEFT_OFFSET_MAX_VALUE * ( 1.0f - offsetSplineXRatio ) + RIGHT_OFFSET_MAX_VALUE;
			}
			else if ( m_cameraMode == ECameraMode.BEHIND )
			{
				offsetX = 0.0f;
			}
			else if ( m_cameraMode == ECameraMode.LEFT )
			{
				// With offset 1 and max 3 this is 1 − 3 − 4 − extra = −6 − extra; RIGHT mirrors it
				// to +6 + extra.
				offsetX = _player.m_OffsetSplineX - _player.m_MaxOffsetSplineX - DISTANCE_FROM_ROAD_IN_SIDE_MODE - _offsetOutsideRoadInSideMode;
			}
			else if ( m_cameraMode == ECameraMode.RIGHT )
			{
				offsetX = _player.m_MaxOffsetSplineX - _player.m_OffsetSplineX + DISTANCE_FROM_ROAD_IN_SIDE_MODE + _offsetOutsideRoadInSideMode;
			}
			
			if ( m_cameraMode == ECameraMode.DEFAULT || m_cameraMode == ECameraMode.BEHIND )
			{
				offsetZ = 0;
			}
			else if ( m_cameraMode == ECameraMode.LEFT || m_cameraMode == ECameraMode.RIGHT )
			{
				float offsetXRatio = _currentRightOffset / offsetX;
				// This traces a quarter circle: zero while the side offset is zero, rising to the
				// full 1.5 − _offsetFormBikeInSideMode as it reaches offsetX. At a ratio of 0.6
				// the result is 1 − √0.64 = 0.2 of that span.
				offsetZ = ( LEFT_OFFSET_MAX_VALUE - _offsetFormBikeInSideMode ) * ( 1 - Mathf.Sqrt( 1 - offsetXRatio * offsetXRatio ) );
			}
			
			// This runs after offsetZ, so the forward arc still uses the mode's own side target
			// while the side offset heads to −2.5.
			if ( _player.m_stillInTurningLeftEvent )
			{
				offsetX = -2.5f;
			}
		}

		/// <summary>
		/// The defaults are 3.0 height, 2.5 look-ahead, 4.0 camera distance and zero look-at
		/// height; only TRICK blocks lower the height to 1.0.
		/// </summary>
		void GetCameraHeightFromGround( Vector3 playerPos, out float playerToLookAtPosDistance, out float camToLookAtPosDistance, out float camHeight, out float lookAtPosHeight )
		{
			camHeight = CAM_HEIGHT_FROM_GROUND;
			playerToLookAtPosDistance = PLAYER_DISTANCE_TO_LOOK_AT_POS;
			camToLookAtPosDistance = CAMERA_DISTANCE_FROM_LOOK_AT_POS;
			lookAtPosHeight = 0.0f;

			if ( _player.m_currentBlockType == BlockInfo.EBlockType.TRICK )
			{
				camHeight = CAM_HEIGHT_FROM_GROUND_TRICK;
			}
		}
		
		void FixedUpdate ()
		{
			// in normal running state
			if ( !_player.m_isDead )
			{
				// calculate the look at position
				float playerToLookAtPosDistance;
				float camToLookAtPosDistance;
				float camHeight;
				float lookAtPosHeight;
				Vector3 fromDir = _player.m_lookAtRoation * Vector3.forward;
				Vector3 playerPos = TargetTransform.position;
				GetCameraHeightFromGround( playerPos, out playerToLookAtPosDistance, out camToLookAtPosDistance, out camHeight, out lookAtPosHeight );
				
				_camLookAtPos = playerPos + fromDir * ( playerToLookAtPosDistance + _offsetLookAt );
				_camLookAtPos.y += lookAtPosHeight;

				// _offsetLookAt is added to both distances, so when fromDir matches the target's
				// forward the camera stays about 1.5 units behind the player; only the look-at
				// point moves.
				Vector3 camPos = _camLookAtPos - TargetTransform.forward * ( camToLookAtPosDistance + _offsetLookAt );
				camPos.y += camHeight;
			
				// calculate the distance between target position and current position
				float distance = ( _positionWithNoRightOffset - camPos ).magnitude;
				
				// if the distance is so far, snap the camera to destination
				if ( distance > DISTANCE_TO_SNAPPED )
				{
					SnapCamera();
				}
				else
				{
					// if the distance is small, lerp the camera position to destination
					float lerpFactor = distance * 4.0f;
					float yPos = _positionWithNoRightOffset.y;
					_positionWithNoRightOffset = Vector3.Lerp( _positionWithNoRightOffset, camPos, Time.fixedDeltaTime * lerpFactor );
					yPos = Mathf.Lerp( yPos, camPos.y, Time.fixedDeltaTime * lerpFactor * 0.5f );
					_positionWithNoRightOffset.y = yPos;
				
					_thisTransform.position = _positionWithNoRightOffset;
					
					float finalOffsetX;
					float finalOffsetZ;
					GetFinalOffset( out finalOffsetX, out finalOffsetZ );
					
					float offsetSpeed;
					GetOffsetSpeed( finalOffsetX, out offsetSpeed );
						
					// Each offset moves toward its target and is clamped on arrival, so it never
					// overshoots and oscillates.
					if ( _currentRightOffset > finalOffsetX )
					{
						_currentRightOffset -= offsetSpeed * Time.fixedDeltaTime;
						if ( _currentRightOffset < finalOffsetX )
						{
							_currentRightOffset = finalOffsetX;
						}
					}
					else if ( _currentRightOffset < finalOffsetX )
					{
						_currentRightOffset += offsetSpeed * Time.fixedDeltaTime;
						if ( _currentRightOffset > finalOffsetX )
						{
							_currentRightOffset = finalOffsetX;
						}
					}
					
					if ( _currentForwardOffset > finalOffsetZ  )
					{
						_currentForwardOffset -= offsetSpeed * Time.fixedDeltaTime;
						if ( _currentForwardOffset < finalOffsetZ )
						{
							_currentForwardOffset = finalOffsetZ;
						}
					}
					else if ( _currentForwardOffset < finalOffsetZ )
					{
						_currentForwardOffset += offsetSpeed * Time.fixedDeltaTime;
						if ( _currentForwardOffset > finalOffsetZ )
						{
							_currentForwardOffset = finalOffsetZ;
						}
					}
					
					// Flattening the target's axes stops a pitched bike from lifting or lowering
					// the offsets; a zero vector is left unnormalized.
					Vector3 rightVector = TargetTransform.right;
					rightVector.y = 0;
					if ( rightVector != Vector3.zero )
					{
						rightVector.Normalize();
					}
					
					Vector3 forwardVector = TargetTransform.forward;
					forwardVector.y = 0;
					if ( forwardVector != Vector3.zero )
					{
						forwardVector.Normalize();
					}
					
					_thisTransform.position += ( rightVector * _currentRightOffset );
					_thisTransform.position += ( forwardVector * _currentForwardOffset );
				}

				// calculate camera rotation
				Vector3 lookAtForward;
				Vector3 up = Vector3.up;

				// When turning in DEFAULT mode, the direction comes from the base position so the
				// side offset does not swing the view. The up vector is also rolled toward the
				// sideways axis by the device angle.
				if ( _player.m_IsTurning && m_cameraMode == ECameraMode.DEFAULT )
				{
					lookAtForward = ( _camLookAtPos - _positionWithNoRightOffset );
					lookAtForward.Normalize();

					// Only set on mobile builds; elsewhere no tilt is applied.
					float zRotation = ( _iphoneRotation != null ) ? -_iphoneRotation.m_ZRotationRadian : 0.0f;

					// The roll is limited to ±0.087 rad, about 5 degrees.
					zRotation = Mathf.Clamp( zRotation, -0.087f, 0.087f );

					Vector3 forwardNormal = Vector3.Cross( up, lookAtForward );
					up = Mathf.Sin( zRotation ) * forwardNormal + Mathf.Cos( zRotation ) * up;
				}
				else
				{
					lookAtForward = ( _camLookAtPos - _thisTransform.position );
					lookAtForward.Normalize();
				}
				
				_thisTransform.rotation = Quaternion.Slerp( _thisTransform.rotation, Quaternion.LookRotation( lookAtForward, up ), 3.0f * Time.fixedDeltaTime );
			}
			// bike is fall done
			else if ( _bikeFallFollowTime > 0 )
			{
				// The half-second budget is set in Awake and only counts down here. It keeps
				// counting while the death animation holds the camera still.
				_bikeFallFollowTime -= Time.fixedDeltaTime;

				if ( !_player.m_IsPlayingDeadAnim )
				{
					_thisTransform.position = Vector3.Lerp( _thisTransform.position, TargetTransform.position, 4.0f * Time.fixedDeltaTime );
					_thisTransform.rotation = Quaternion.Slerp( _thisTransform.rotation, Quaternion.LookRotation( TargetTransform.forward ), 3.0f * Time.fixedDeltaTime );
				}
			}

			UpdateCameraShake();
		}

		/// <summary>
		/// Adds random x/y jitter of up to 0.1 units; inside FixedUpdate, Time.deltaTime returns
		/// the fixed step. percentComplete reaches 1 at half the duration. The damper stays 1 until
		/// 0.75, then fades to 0 at 1. So a heavy 1 s shake jitters fully for 0.375 s, fades out by
		/// 0.5 s and stays still until it ends at 1 s.
		/// </summary>
		void UpdateCameraShake()
		{
			if ( _camShakeType != EShakeType.EST_INVALID )
			{
				_shakeElapsed += Time.deltaTime;

				// Halve the time in and out.
				float percentComplete = 0.0f;
				float duration = ( _camShakeType == EShakeType.EST_HEAVY ) ? HEAVY_SHAKE_DURATION : LIGHT_SHAKE_DURATION;

				if ( _camShakeType == EShakeType.EST_HEAVY )
				{
					percentComplete = _shakeElapsed / ( duration / 2 );
				}
				else if ( _camShakeType == EShakeType.EST_LIGHT )
				{
					percentComplete = _shakeElapsed / ( duration / 2 );
				}
				
				// We want to smooth the transition between shake and not shaking.
				// Clamp the damping so that it does not go below 0.
				float damper = 1.0f - Mathf.Clamp( 4.0f * percentComplete - 3.0f, 0.0f, 1.0f );
				
				float alpha = Random.value * 2.0f - 1.0f;
				
				// Map noise to [-1, 1]
				float beta = Random.value * 2.0f - 1.0f;

				alpha *= 0.1f * damper;
				beta *= 0.1f * damper;
				
				Vector3 v = transform.position;
				// In the running path, the position is rebuilt from _positionWithNoRightOffset on
				// the next step, so jitter does not build up.
				transform.position = new Vector3( v.x + alpha, v.y + beta, transform.position.z );
				
				if ( _shakeElapsed >= duration)
				{
					_camShakeType = EShakeType.EST_INVALID;
				}
			}
		}

		/// <summary>
		/// Keys 7, 8, 9 and 0 choose DEFAULT, BEHIND, LEFT and RIGHT. The side modes pass 3.0 as
		/// the look-at offset and 0.5 from the bike, so the forward arc spans 1.0.
		/// </summary>
		void Update()
		{ 
			if ( Input.GetKeyDown( KeyCode.Alpha7 ) )
			{
				ChangeCameraMode( ECameraMode.DEFAULT );
			}
			if ( Input.GetKeyDown( KeyCode.Alpha8 ) )
			{
				ChangeCameraMode( ECameraMode.BEHIND );
			}
			
			if ( Input.GetKeyDown( KeyCode.Alpha9 ) )
			{
				ChangeCameraMode( ECameraMode.LEFT, CAM_HEIGHT_FROM_GROUND, 0.0f, 0.5f );
			}
			
			if ( Input.GetKeyDown( KeyCode.Alpha0 ) )
			{
				ChangeCameraMode( ECameraMode.RIGHT, CAM_HEIGHT_FROM_GROUND, 0.0f, 0.5f );
			}
		}

		void OnDrawGizmos()
		{
			// Nothing is drawn until Awake has set _thisTransform. The blue sphere is the look-at
			// point and the red one is the camera.
			if ( _thisTransform != null )
			{
				Gizmos.color = Color.blue;
				Gizmos.DrawSphere( _camLookAtPos, 0.25f);
				Gizmos.color = Color.red;
				Gizmos.DrawSphere( _thisTransform.position, 0.25f);
				Gizmos.color = Color.white;
			}
		}
	}
}
