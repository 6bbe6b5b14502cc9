/*
 * Marks a scene object as an obstacle and holds the settings that other code reads when the bike
 * hits it. Start tags the object and picks its physics layer from the level info. OnSmash hides
 * the object, spawns an optional particle effect and sends two events.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.Factory;

namespace Fenrivel.Level
{
	public class ObstacleInfo : EventMonoBehavior
	{

		public enum ECollideResult : int
		{
			ECR_DEAD,
			ECR_HURT
		}

		public bool m_spawnedByObstaclePlacementManager { get; set;	}

		public bool m_isMoving;
		public GameObject m_smashParticleEffectPrefab;		
		public bool m_allowCollideOnTheSide;
		public bool m_allowPassThrough = true;
		public ECollideResult m_collideResult = ECollideResult.ECR_HURT;		
		public bool m_allowStepOnTop = true;		
		public bool m_destroyable;	
		public bool m_playAttackPosWhenInLineOfSign = true;
		public EDieReason m_dieReason;
		public float m_sqrPlayAttackPosRange = 225f;
		public BikePlayer.EDeadAnimation m_DeadAnimationWhenCollide = EDeadAnimation.DIE_NORMAL;

		public Vector3 m_position
		{
			get { return m_cachTransform.position; }
		}

		public Transform m_cachTransform
		{
			get;
			private set;
		}

		/// <summary>
		/// Caches the transform here so that m_position works from Awake onward. Reading m_position
		/// before Awake has run finds no cached transform.
		/// </summary>
		void Awake()
		{
			m_cachTransform = transform;
		}

		void Start()
		{						
			InitializeEventClient();
						
			// For an object that PlaceObstacle has just instantiated, this runs later. The tag and
			// root layer set here replace the ones it assigned, while the children keep its layer.
			gameObject.tag = "Obstacle";

			// Pass-through obstacles use the level's ordinary obstacle layer. All others go on the
			// unpassable obstacle layer.
			if (m_allowPassThrough)
			{
				gameObject.layer = GameSceneFactory.GetLevelInfo().m_obstacleLayerIndex;
			}
			else
			{
				gameObject.layer = GameSceneFactory.GetLevelInfo().m_unpassableObstacleLayerIndex;
			}
		}

		public void OnSmash()
		{			
			gameObject.SetActive(false);
		
			if (m_smashParticleEffectPrefab != null)
			{
				GameObject obj = Instantiate(m_smashParticleEffectPrefab) as GameObject;
				Vector3 pos = gameObject.transform.position;
				// Raises the effect 0.25 units above the obstacle's pivot.
				pos.y += 0.25f;
				obj.transform.position = pos;
	
				ParticleSystem particleSystem = obj.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
	
				// Keeps the effect alive for its particle system's duration, or for 1 second if it
				// has none.
				if (particleSystem)
				{
					Destroy(obj, particleSystem.duration);
				}
				else
				{
					Destroy(obj, 1.0f);
				}
			}
			
			// The transform stays readable after SetActive(false), so the smash position is still
			// valid here.
			SendEvent(EMTBEventType.GENERATE_ITEMS_ON_SMASHED, transform.position);
			SendEvent(EMTBEventType.CAMERA_LIGHT_SHAKE_REQUEST);
		}
	}
}
