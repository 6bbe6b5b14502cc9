/*
 * Keeps a background object trailing the tagged Player horizontally while copying its height
 * exactly. It removes itself when no Player is in the scene.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.BikePlayer;

namespace Fenrivel.Background
{
	public class DonutFollowscript : MonoBehaviour
	{
		private Transform _playerTransform;
		private Transform _thisTransform;
		private Player _player;

		public DonutFollowscript()
		{
		}

		public void Snap()
		{
			_thisTransform.position = _playerTransform.position;
		}

		void Awake()
		{
			_thisTransform = this.transform;

			GameObject playerObject = GameObject.FindWithTag( "Player" );
			
			if ( playerObject != null )
			{
				_playerTransform = playerObject.transform;
				_player = (Player)playerObject.GetComponent( typeof( Player ) );
			}
			else
			{
				// Disabling stops LateUpdate, which reads _player, from running before the
				// deferred Destroy completes.
				Destroy( this.gameObject );
				this.enabled = false;
				Debug.Log( "Donut Background cannot find player in scene. Destroy Donut Background." );
			}
		}

		void Start()
		{
		}

		void LateUpdate()
		{
			if ( !_player.m_isDead )
			{
				Vector3 targetPos = _playerTransform.position;
				// Each frame this closes 2 × deltaTime of the gap, about 3% at 60 fps, while y is
				// copied straight from the player below.
				Vector3 newPos = Vector3.Lerp(_thisTransform.position, targetPos, 2.0f * Time.deltaTime);
				newPos.y = targetPos.y;
				_thisTransform.position = newPos;
			}
		}
	}
}
