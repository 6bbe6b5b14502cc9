/*
 * Runs one elephant obstacle. Awake caches components, applies the sound-effect settings and
 * subscribes to their changes, and turns on run smoke only at medium graphics or above. Start
 * drops the elephant onto the ground, gives it its first push, finds the player and registers for
 * game reset. FixedUpdate then keeps it upright at a constant horizontal velocity, while Update
 * plays one scream when the player comes near and destroys it once it has run well past the
 * player.
 */
using UnityEngine;
using Fenrivel.Level;
using Fenrivel.Events;
using Fenrivel.BikePlayer;
using Fenrivel.Setting;
using Fenrivel.Factory;

namespace Fenrivel
{
	public class ElephentBehaviour : EventMonoBehavior
	{
		public Vector3 m_moveDirection;
		public float m_speed;
		public ObstacleInfo m_obstacleInfo;
		public AudioClip[] m_screamClips;
		public AudioSource m_screamingAudioSource;

		private Collider _cachCollider;
		private Transform _cachTransform;
		private Rigidbody _cachRigidBody;
		private int _groundLayerIndex;
		private Transform _playerTransform;
		private Player _player;
		private float _distanceToScreamSquare;
		private MTBAudioSettingContainer _audioSetting;

		[SerializeField]
		private ParticleSystem _runSmoke;

		/// <summary>
		/// Horizontal radius of the collider bounds with the y extent dropped. The setter scales
		/// uniformly so the current horizontal extent maps to the value: extents (1,2,1) give about
		/// 1.41, so setting 1 gives a scale of about 0.71.
		/// </summary>
		public float m_size
		{
			get
			{
				Vector3 ext = _cachCollider.bounds.extents;
				ext.y = 0;
				return ext.magnitude * _cachTransform.localScale.x;
			}
			set
			{
				Vector3 ext = _cachCollider.bounds.extents;
				ext.y = 0;
				float scaleVal = value / ext.magnitude;
				_cachTransform.localScale = new Vector3(scaleVal,scaleVal,scaleVal);
			}
		}

		void Awake()
		{
			_cachCollider = GetComponent(typeof(Collider)) as Collider;
			_cachTransform = transform;
			_cachRigidBody = rigidbody;
			_groundLayerIndex = 1 << LayerMask.NameToLayer("PlayerGround");
			_audioSetting = ApplicationFactory.GetAudioSetting();
			m_screamingAudioSource.mute = _audioSetting.m_muteSoundEffect;
			m_screamingAudioSource.volume = _audioSetting.m_soundEffectVolume;
			_audioSetting.me_onSoundEffectVolumeChange += OnSoundEffectVolumeChange;
			_audioSetting.me_onMuteSoundEffectChange += OnMuteSoundEffect;

			GraphicsSetting graphicSetting = ApplicationFactory.GetGraphicSetting();				
			if(_runSmoke != null)
			{
				_runSmoke.enableEmission = (graphicSetting.m_currentGraphicLevel >= EGraphicLevel.MEDIUM);
			}
		}

		void Start()
		{
			//adjust elephant position on the road
			float halfHeight = _cachCollider.bounds.extents.y;
			RaycastHit hit;
			// Casts down from 2 units above over 5*(1+halfHeight), which is 10 units for a
			// halfHeight of 1. On a hit it moves the object so its bounds centre sits halfHeight
			// above the hit point.
			if(Physics.Raycast(_cachTransform.position + 2*Vector3.up,Vector3.down,out hit, 5*(1+halfHeight),_groundLayerIndex))
			{
				_cachTransform.position = _cachTransform.position - _cachCollider.bounds.center + hit.point + Vector3.up*halfHeight;
			}

			_cachRigidBody.AddForce(m_speed*m_moveDirection,ForceMode.VelocityChange);
			GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
			_player = playerGO.GetComponent(typeof(Player)) as Player;
			_playerTransform = playerGO.transform;
			InitializeEventClient();
			RegisterCallBackForEvent(OnGameReset,EMTBEventType.GAME_RESET);
			// Squared so Update can compare it with sqrMagnitude: a maxDistance of 10 gives 25,
			// stored as 625. Zero later marks the scream as played.
			_distanceToScreamSquare = m_screamingAudioSource.maxDistance * 2.5f;
			_distanceToScreamSquare *= _distanceToScreamSquare;
			_cachRigidBody.centerOfMass = Vector3.zero;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			_audioSetting.me_onSoundEffectVolumeChange -= OnSoundEffectVolumeChange;
			_audioSetting.me_onMuteSoundEffectChange -= OnMuteSoundEffect;
		}

		void OnSoundEffectVolumeChange(float volume)
		{
			m_screamingAudioSource.volume = volume;
		}

		void OnMuteSoundEffect(bool mute)
		{
			m_screamingAudioSource.mute = mute;
		}

		void OnGameReset()
		{
			Destroy(gameObject);
		}

		void OnCollisionEnter(Collision collision)
		{
			if(collision.gameObject.CompareTag("Player"))
			{
				// Lingers after hitting the player for a time that grows with size and wheel
				// radius and shrinks with player speed: size 1, radius 0.5 and speed 10 give 0.9
				// seconds.
				Destroy(gameObject,(4.0f*m_size*m_size + 10.0f*_player.m_wheelRadius)/_player.m_Speed);
			}
		}

		void Update()
		{
			Vector3 distance = _cachTransform.position - _playerTransform.position;
			float parallelDistance = Vector3.Dot(distance,m_moveDirection);
			parallelDistance *= parallelDistance;
			// Destroys the elephant once it lies more than five sizes beyond the player along its
			// own heading; both sides are squared, hence 25*size*size.
			if(Vector3.Dot(distance,m_moveDirection) > 0 && parallelDistance > 25*m_size*m_size)
			{
				enabled = false;
				Destroy(gameObject);
			}

			//play sound when player nears the elephant
			if(_distanceToScreamSquare > 0.0f)
			{
				if((_playerTransform.position - _cachTransform.position).sqrMagnitude < _distanceToScreamSquare)
				{
					// Cleared so each elephant screams only once.
					_distanceToScreamSquare = 0.0f;
					int clipIndex = Random.Range(0,m_screamClips.Length);
					m_screamingAudioSource.clip = m_screamClips[clipIndex];
					m_screamingAudioSource.Play();
				}
			}

		}

		void FixedUpdate()
		{
			//balance the elephant on the ground
			Vector3 projectedVelocity = _cachRigidBody.velocity;
			projectedVelocity.y = 0;
			Vector3 eulerAngle = _cachRigidBody.rotation.eulerAngles;
			eulerAngle.x = 0;
			_cachRigidBody.MoveRotation(Quaternion.Euler(eulerAngle));
			// Adds the gap between target and current horizontal velocity, so each step the
			// horizontal velocity lands on m_speed*m_moveDirection while vertical velocity is
			// kept.
			_cachRigidBody.AddForce(m_speed*m_moveDirection - projectedVelocity,ForceMode.VelocityChange);
		}
	}

}
