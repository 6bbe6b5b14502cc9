/*
 * Spawns rolling rocks in bursts while enabled, that is, between the start and end triggers.
 * Update runs two countdowns: each burst spawns m_subSpawnCount rocks spaced m_subSpawnInterval
 * apart, and then it waits m_spawnInterval before the next burst. Each rock gets a starting spin
 * and velocity and is destroyed after m_lifeTime. Rocks are kept in a list so that a bike revival
 * or OnDestroy can remove any still alive. Bike death stops spawning.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using System.Collections.Generic;
using Fenrivel.Factory;
namespace Fenrivel.Events.Trigger
{
	public class MovingObstacleSpawn : TriggerEventBehaviour
	{
		public Transform[] m_SpawnPoints;
		public float m_lifeTime = 10;
		public float m_startSpeed = -7;
		public float m_startAngularSpeed = -10;
		public float m_spawnInterval = 3;
		public float m_subSpawnInterval;
		public int m_subSpawnCount = 1;
		public GameObject m_rockPrefab;
		private float _currentSpawnInterval = 0;
		private float _currentSpawnSubInterval = 0;
		private int _currentSubSpawnCount = 0;
		private int _previousSpawnIndex = -1;
		private IGameDifficultyInfo _gameDifficultyInfo;
		private List<GameObject> _spawnObstacle;
		protected override void Start()
		{
			base.Start();
			// Disabled at start so Update does not run until the start trigger enables it.
			this.enabled = false;
			InitializeEventClient();
			RegisterCallBackForEvent(OnBikeFall, EMTBEventType.BIKE_DEAD);
			RegisterCallBackForEvent(OnBikeResume, EMTBEventType.BIKE_REVIVED);
			_spawnObstacle = new List<GameObject>();
		}
		
		public override void OnTriggerStartEnter()
		{
			if (this.enabled == true)
				return;
			this.enabled = true;
		}
	
		public override void OnTriggerEndEnter()
		{
			if (! this.enabled)
				return;
			this.enabled = false;
		}
		
		private void OnBikeFall()
		{
			this.enabled = false;
		}
		
		/// <summary>
		/// Clears leftover rocks but does not re-enable spawning; only the start trigger does that.
		/// </summary>
		private void OnBikeResume()
		{
			foreach (GameObject obj in _spawnObstacle)
			{
				if (obj != null)
				{
					Destroy(obj);
				}
			}
			_spawnObstacle.Clear();
		}
		
		public override void OnDestroy()
		{			
			base.OnDestroy();
			if (_spawnObstacle != null)
			{
				foreach (GameObject obj in _spawnObstacle)
				{
					if (obj != null)
					{
						Destroy(obj);
					}
				}
				_spawnObstacle.Clear();
				_spawnObstacle = null;
			}
		}
		
		private void Update()
		{
			// Timers keep their values across disable. Defaults trace: interval 0, so the count is
			// set to 1, the sub-timer drops below 0, one rock spawns, the count reaches 0 and the
			// interval goes up by 3, which gives one rock about every 3 seconds.
			if (_currentSpawnInterval <= 0)
			{
				if (_currentSubSpawnCount == 0)
				{
					_currentSubSpawnCount = m_subSpawnCount;
				}
				
				_currentSpawnSubInterval -= Time.deltaTime;
				
				if (_currentSubSpawnCount > 0 && _currentSpawnSubInterval <= 0)
				{
					_currentSpawnSubInterval += m_subSpawnInterval;
					--_currentSubSpawnCount;
					
					// Avoids repeating the previous point by moving to a neighbour with
					// wraparound. With 3 points and a repeat at 0, the result is 1 or (3+0-1)%3 =
					// 2. With a single point, both shifts give 0 again.
					int index = Random.Range(0, m_SpawnPoints.Length);
					
					if (index == _previousSpawnIndex)
					{
						if (Random.value > 0.5f)
						{
							index = (index + 1) % m_SpawnPoints.Length;
						}
						else
						{
							index = (m_SpawnPoints.Length + index - 1) % m_SpawnPoints.Length;
						}
					}
					
					GameObject rock = Instantiate( m_rockPrefab, m_SpawnPoints[index].position, m_SpawnPoints[index].rotation ) as GameObject;
					// VelocityChange ignores mass. Both use the rock's local axes, which match the
					// spawn point's rotation, so negative defaults push and spin it backward.
					rock.rigidbody.AddRelativeTorque( new Vector3( m_startAngularSpeed, 0, 0), ForceMode.VelocityChange );
					rock.rigidbody.AddRelativeForce( new Vector3( 0, 0, m_startSpeed), ForceMode.VelocityChange );
					
					_spawnObstacle.Add(rock);
					
					// Timed destroy leaves dead references in the list, so the cleanup loops check
					// for null, since Unity's == reports a destroyed object as null.
					Destroy(rock, m_lifeTime);
					
					_previousSpawnIndex = index;
				}
				
				if (_currentSubSpawnCount == 0)
				{
					_currentSpawnInterval += m_spawnInterval;
					_currentSpawnSubInterval = 0;
				}
			}
			else
			{
				_currentSpawnInterval -= Time.deltaTime;
		}
		}
	}
}
