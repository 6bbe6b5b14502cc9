/*
 * Places a beast behind the player along the current road tangent, standing on PlayerGround, and
 * picks its behaviour each LateUpdate from the linked MudEffect. At stack 1 it follows at a
 * distance set by the player's speed and the effect's elapsed time. At stack 2 it closes in and
 * kills the player on contact. Once the effect expires it falls back and destroys itself, and it
 * also destroys itself on GAME_RESET.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.Factory;

namespace Fenrivel
{
	public class MudBeast : EventMonoBehavior
	{

		public Player m_player;
		public BikePlayer.GameEffect.MudEffect m_mudEffect;
		
		private float _height;
		private float _size;
		private readonly float _tan60 = 1.7320508f;
		private Transform _playerTransform;
		private Transform _cachTransform;
		
		private int _playerGroundIndex;
		private int _playerGroundMask;
		private float _nearDistance;
		private float _farDistance;

		private float _nearFollowSpeed;
		private float _farFollowSpeed;

		private Vector3 _velocity;
		
		private float _currentDistance;

		private bool _haveBeastAlreadyComeIn;

		private float _disappearSpeed;

		private float _travelDistant;

		void Awake()
		{
			_playerGroundIndex = LayerMask.NameToLayer("PlayerGround");
			_playerGroundMask = 1 << _playerGroundIndex;
			_cachTransform = transform;
			_disappearSpeed = 0f;
		}
		
		void Start ()
		{
			_height = renderer.bounds.extents.y;
			
			Bounds boundSize = renderer.bounds;
			// _size is the half-diagonal of the renderer bounds. It serves as the contact radius
			// and as the base of the near and far follow distances.
			_size = boundSize.extents.magnitude;

			_nearDistance = _size + 1f;
			_farDistance = _size + 2f;

			_nearFollowSpeed = m_player.m_minimumSpeed;
			_farFollowSpeed = 1.5f * m_player.m_minimumSpeed;
			_playerTransform = m_player.transform;
			_haveBeastAlreadyComeIn = false;

			UnityEngine.Camera playerCamera = GameSceneFactory.GetPlayerCamera();
			Vector3 tangent = m_player.m_CurrentRoadTangent.normalized;
			// This is how far the camera sits behind the player along the road. Adding the far
			// distance starts the beast that much farther back than the camera.
			_currentDistance = Vector3.Dot(_playerTransform.position - playerCamera.transform.position, tangent);
			_currentDistance += _farDistance;
			_cachTransform.position = GetBeastTragetPosition(_currentDistance);

			InitializeEventClient();
			RegisterCallBackForEvent(OnGameReset, EMTBEventType.GAME_RESET);
		}

		private void OnGameReset()
		{
			GameObject.Destroy(gameObject);
		}

		private Vector3 GetBeastTragetPosition(float distanceFromPlayer)
		{
			Vector3 beastPosition;
			
			// Adjust height by distance
			float heightModify = Mathf.Min(_height + 4f, _tan60 * distanceFromPlayer);
			beastPosition = _playerTransform.position - distanceFromPlayer * m_player.m_CurrentRoadTangent.normalized;
	
			RaycastHit hit;
			if (Physics.Raycast(beastPosition + new Vector3(0f, heightModify, 0f), 
				Vector3.down, out hit, heightModify * 2, 
				_playerGroundMask))
			{
				// _height is half the bounds height, so this sets the beast's centre half its
				// height above the ground. Without a hit, the beast stays on the tangent line.
				beastPosition = hit.point + new Vector3(0f, _height, 0f);
			}
			
			return beastPosition;
		}

		private void UpdateDisappear()
		{
			UnityEngine.Camera playerCamera = GameSceneFactory.GetPlayerCamera();
			Vector3 tangent = m_player.m_CurrentRoadTangent.normalized;
			float farDistanceFromPlayer = Vector3.Dot(_playerTransform.position - playerCamera.transform.position, tangent);
			farDistanceFromPlayer += _farDistance;
			
			// Constant Acceleration
			float a = 0.5f * Time.deltaTime;
			// Splitting the speed gain around the step means the move uses the speed halfway
			// through the frame. Speed grows by 0.5 per second, so after 2 seconds the beast
			// retreats at about 1 unit per second.
			_disappearSpeed += 0.5f * a;
			
			_currentDistance += Time.deltaTime * _disappearSpeed;

			_disappearSpeed += 0.5f * a;
			
			if(_currentDistance > farDistanceFromPlayer)
			{
				enabled = false;
				GameObject.Destroy(gameObject);
			}
		}

		void UpdateKillPlayer()
		{
			_currentDistance = Mathf.Lerp (_currentDistance, 0, 4f * Time.deltaTime);
			_cachTransform.position = GetBeastTragetPosition(_currentDistance);
			
			if((_cachTransform.position - _playerTransform.position).sqrMagnitude <= _size * _size)
			{
				m_player.Dead(EDeadAnimation.KILL_BY_BEAST);
			}
		}
	
		private void UpdateFollowingPlayer()
		{
			// k is the elapsed fraction of the mud effect: 0 at full duration and 1 when it has
			// run out.
			float k = 1f - (m_mudEffect.m_currentDuration / m_mudEffect.m_duration);
			// A speed at m_minimumSpeed maps to 1, the near distance, and 1.5 times that speed
			// maps to 0, the far distance; k cubed pushes the result back as the effect ages. For
			// example, with minimum 10, speed 12.5 and k 0.5, the value is 0.5 minus 0.125, which
			// gives 0.375.
			float speedModify = Mathf.Clamp01((m_player.m_Speed - _farFollowSpeed) / (_nearFollowSpeed - _farFollowSpeed) - k * k * k);

			if(!_haveBeastAlreadyComeIn)
			{
				// Slowly come in by speeding up speedmodify
				float nextDistance = Mathf.Lerp (_farDistance, _nearDistance, speedModify);
				float distance = Mathf.Lerp (_currentDistance, nextDistance, 4f * Time.deltaTime);
				// If the eased step would be shorter than 4·deltaTime, the beast moves a full
				// 4·deltaTime instead, so it comes in at no less than 4 units per second.
				if (Mathf.Abs(_currentDistance - distance) < 4f * Time.deltaTime)
				{
					_currentDistance -= 4f * Time.deltaTime;
				}
				else
				{
					_currentDistance = distance;
				}

				if(_currentDistance < nextDistance || _currentDistance - nextDistance < 0.01f)
				{
					_currentDistance = nextDistance;
					_haveBeastAlreadyComeIn = true;
				}
			}
			else
			{
				_currentDistance = Mathf.Lerp(_farDistance, _nearDistance, speedModify);
			}
			
			_cachTransform.position = GetBeastTragetPosition(_currentDistance);
		}

		void LateUpdate()
		{
			if(!m_player.m_isDead)
			{
				// Stack numbers other than 1 and 2 leave the beast where it is, and nothing moves
				// once the player is dead.
				if(m_mudEffect.m_IsExpire)
				{
					UpdateDisappear();
				}
				else if (m_mudEffect.m_stackNumber == 1)
				{
					UpdateFollowingPlayer();
				}
				else if (m_mudEffect.m_stackNumber == 2)
				{
					UpdateKillPlayer();
				}
			}
		}

		void OnGUI()
		{
			GUILayout.BeginArea (new Rect(0f, 0.5f * Screen.height, Screen.width, Screen.height));
			GUILayout.Label ( string.Format("Distant From Player : {0}\nMud Stack Number : {1}\n", _currentDistance, m_mudEffect.m_stackNumber) );
			GUILayout.EndArea ();
		}
	}
}
