/*
 * While the Player moves, this puts the camera on a target transform and turns it toward the
 * target's facing. After the player stops, the camera eases toward the target for another half
 * second and then holds still.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Customization;

namespace Fenrivel.Camera
{
	public class CameraFollow : MonoBehaviour 
	{
		public Transform 	TargetTransform = null;

		private Transform 	_thisTransform;
		private Player 	_player;
		private Quaternion 	_prevQuaternion;
		private float 		_bikeFallFollowTime;
		
		// Use this for initialization
		void Start ()
		{
			_thisTransform = transform;
			
			_player = (Player)GameObject.FindWithTag("Player").GetComponent(typeof(Player));
			
			_bikeFallFollowTime = 0.5f;
		}
		
		// Update is called once per frame
		void LateUpdate ()
		{
			// Each moving frame refills the half-second budget, so the eased follow below starts
			// fresh every time the player stops.
			if ( _player.m_isMoving )
			{
				_thisTransform.position = TargetTransform.position;
				_bikeFallFollowTime = 0.5f;
				// The rotation blends by 3 × deltaTime per frame, about 5% of the remaining angle
				// at 60 fps.
				_thisTransform.rotation = Quaternion.Slerp( _thisTransform.rotation, Quaternion.LookRotation( TargetTransform.forward ), 3.0f * Time.deltaTime );
			}
			else if ( _bikeFallFollowTime > 0 )
			{
				_bikeFallFollowTime -= Time.deltaTime;
				_thisTransform.position = Vector3.Lerp( _thisTransform.position, TargetTransform.position, 4.0f * Time.deltaTime );
				_thisTransform.rotation = Quaternion.Slerp( _thisTransform.rotation, Quaternion.LookRotation( TargetTransform.forward ), 3.0f * Time.deltaTime );
			}
		}
	}
}
