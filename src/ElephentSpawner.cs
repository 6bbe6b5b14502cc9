using UnityEngine;
using Fenrivel.Level;
using Fenrivel.BikePlayer;
using PathologicalGames;

namespace Fenrivel
{
	/// <summary>
	/// Spawns elephants running toward the player along the road ahead while the newest block is an
	/// elephant grass field.
	/// </summary>
	public class ElephentSpawner
	{
		public bool m_isSpawning{
			get{return _isSpawning;}
		}

		private LevelConstructor _levelConstructor;
		private Transform _playerTransform;
		private Player _player;
		private ElephentBehaviour _elephentPrefab;
		private float _spawnWidth;
		private bool _isSpawning = false;
		private SpawnPool _spawnPool;
		
		private Vector3 _spawnCenter;
		private Vector3 _spawnRight;
		private Vector3 _spawnDirection;
		private float _spawnerMoveBackSpeed = 0;
		private float _width;
		private float _elephentSpeed;
		private float _spawnDelay;
		private int _lastSpawnIndex;
		private InstanceBlockInfo _lastInstanceBlock;
		private float _playerResponseTime;
		/// <summary>
		/// Per-lane spawn counts, starting at 1 so the inverse weights in RandomPickSlotIndex never
		/// divide by zero.
		/// </summary>
		private float[] _slotCount = new float[]{1,1,1};
		private float _cachFixedDeltaTime;
		private float _scaleDelay;
		private float _waitTime = 0;

		public ElephentSpawner(LevelConstructor levelConstructor, Player
		                       player,ElephentBehaviour elephentPrefab)
		{
			_levelConstructor = levelConstructor;
			_player = player;
			_playerTransform = player.transform;
			_elephentPrefab = elephentPrefab;
			// Creates a named pool, so building a second spawner with the same name may clash in
			// PoolManager.
			_spawnPool = PoolManager.Pools.Create("ElephantPool");
			Transform prefab = _elephentPrefab.transform;
			PrefabPool thePool = new PrefabPool(prefab);
			thePool.preloadAmount = 1 ;//preload total number of initial prefabs to create in the pool
			_spawnPool.CreatePrefabPool(thePool);
		}

		public void SetSpawnInfo(float elephantSpeed,
		                         float playerResponseTime)
		{
			_playerResponseTime = playerResponseTime;
			_elephentSpeed = elephantSpeed;
		}
		
		public void StartSpawn()
		{
			BlockPath blockPath = _levelConstructor.GetMainBlockPath();
			RoadSpline spline = blockPath.m_roadSpline;
			Vector3 currentTangent = spline.GetTangent(_levelConstructor.m_currentPointIndex,0);
			currentTangent.y = 0;
			currentTangent.Normalize();
			int cuttingPoint = 0;
			// Cuts at the first node at or after the current point whose tangent turns more than
			// about 37 degrees from the current heading, or at the final node.
			for(int i = _levelConstructor.m_currentPointIndex ; i < spline.m_nodeCount ; ++i)
			{
				if(i == spline.m_nodeCount-1 || 
					(Vector3.Dot(spline.GetTangent(i,0).normalized,currentTangent) < 0.8f && i > 0))
				{
					cuttingPoint = i;
					break;
				}
			}
			Vector3 spawnCenter,spawnRight,spawnDirection;
			if(cuttingPoint == spline.m_nodeCount - 1)
			{
				spawnDirection = spline.GetPoint(cuttingPoint,0);
			}
			else
			{
				spawnDirection = spline.GetPoint(cuttingPoint - 1,0);
			}
			spawnCenter = spline.GetTangent(cuttingPoint,0);
			spawnCenter.y = 0;
			spawnCenter.Normalize();
			spawnRight = Vector3.Cross(Vector3.up,spawnCenter);
			_isSpawning = true;
			_spawnCenter = spawnDirection;
			_spawnRight = spawnRight;
			// Elephants run opposite the road tangent, toward the player.
			_spawnDirection = -spawnCenter;
			_width = blockPath.GetSplinePoint(cuttingPoint).m_width;
			_spawnerMoveBackSpeed = 0;
			_lastSpawnIndex = -1;
			_spawnDelay = 0;
			_lastInstanceBlock = blockPath.m_lastInstanceBlock;
			_cachFixedDeltaTime = Time.fixedDeltaTime;
			
			//more elephants spawn at one time which overload the simulation,
			//so the fixed time step is changed
			Time.fixedDeltaTime = 0.04f;
		}

		public void StopSpawn()
		{
			Debug.Log("Stop Spawn");
			_isSpawning = false;
			_lastInstanceBlock = null;
			_spawnerMoveBackSpeed = 0;
			_spawnDelay = 0;
			for(int i = 0 ; i < _slotCount.Length ; ++i)
				_slotCount[i] = 1;
			Time.fixedDeltaTime = _cachFixedDeltaTime;
		}

		float GetElephentSize()
		{
			return 1f;
		}

		private float GetDistanceBetweenElephent(float elephentSize)
		{
			// Gap is the closing distance covered in half an elephant's crossing time plus
			// reaction time, e.g. speeds 10 and 20, size 1, response 0.5: 30 × (0.025 + 0.5) =
			// 15.75.
			return (_elephentSpeed + _player.m_Speed) *
				(0.5f*elephentSize/_player.m_Speed + _playerResponseTime);
		}

		private bool CanSpawnElephant()
		{
			BlockPath mainBlockPath = _levelConstructor.GetMainBlockPath();
			return BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT == mainBlockPath.m_lastInstanceBlock.m_blockCategory;
		}

		private void UpdateSpawnCenterAndDirection()
		{
			BlockPath mainBlockPath = _levelConstructor.GetMainBlockPath();
			// Only moves while a new block has been added; it then glides toward the last spline
			// node before switching direction.
			if(_lastInstanceBlock != mainBlockPath.m_lastInstanceBlock)
			{
				RoadSpline spline = mainBlockPath.m_roadSpline;
				if(Vector3.Dot(spline.GetTangent(spline.m_nodeCount-1,0),_spawnDirection) < 0.8f)
				{
					
					//smoothly move to the next spawn center
					Vector3 destinationSpawnCenter = spline.GetPoint(spline.m_nodeCount-1,0);
					Vector3 lastSpawnCenter = _spawnCenter;
					float speed = 4.0f * Time.deltaTime;
					_spawnCenter = Vector3.Lerp(_spawnCenter,destinationSpawnCenter,speed);
					
					//update momentarily speed
					float distance = (_spawnCenter - lastSpawnCenter).sqrMagnitude;
					// Once a frame's step is under 0.1 units it snaps to the destination and
					// adopts the new block, ending the glide.
					if(distance < 0.01f)
					{
						_lastInstanceBlock = mainBlockPath.m_lastInstanceBlock;
						_spawnCenter = destinationSpawnCenter;
						Vector3 spawnDirection = spline.GetTangent(spline.m_nodeCount-1,0);
						spawnDirection.y = 0;
						spawnDirection.Normalize();
						Vector3 spawnRight = Vector3.Cross(Vector3.up,spawnDirection);
						_spawnRight = spawnRight;
						_spawnDirection = -spawnDirection;
					}
					
					if(speed != 0)
					{
						// Uses squared distance over the lerp factor, so this is a rough rate that
						// later lengthens the spawn delay.
						_spawnerMoveBackSpeed = distance / speed;
					}
				}
				else
				{
					_spawnerMoveBackSpeed = 0;
				}
			}
		}

		/// <summary>
		/// Picks a lane with weight inversely proportional to its spawn count, e.g. counts 1, 2, 1
		/// give probabilities 0.4, 0.2, 0.4.
		/// </summary>
		private int RandomPickSlotIndex()
		{
			float totalProb = 0;
			float pickRange = 0;
			float pickValue = Random.value;
			
			for(int i = _slotCount.Length-1 ; i >= 0 ; --i)
			{
				totalProb += 1/_slotCount[i];
			}
			for(int i = _slotCount.Length-1 ; i >= 0 ; --i)
			{
				pickRange += 1/(_slotCount[i] * totalProb);
				if(pickValue <= pickRange)
					return i;
			}
			
			// Reached only if float rounding leaves the summed range just below pickValue.
			return 0;
		}

		public void Update()
		{
			if(_isSpawning && CanSpawnElephant())
			{
				//if player already died then stop spawning
				if(_player.m_isDead)
				{
					StopSpawn();
					return;
				}

				UpdateSpawnCenterAndDirection();

				//get information of appropriate elephant
				float elephentSize = GetElephentSize();

				//get distance between two elephents for this specific speed
				float distanceBetweenElephent = GetDistanceBetweenElephent(elephentSize);
				
				//player is too near to spawn center
				if((_playerTransform.position - _spawnCenter).sqrMagnitude < distanceBetweenElephent * distanceBetweenElephent)
				{
					return;
				}

				//calculate time elapsed after last spawn
				_waitTime += Time.deltaTime;
				//calculate the delay for next spawn   
				_spawnDelay = _scaleDelay*distanceBetweenElephent/(_elephentSpeed + _spawnerMoveBackSpeed);
				
				//reduce spawning frequency, the delay value should be
				//determined by the elephent size and current speed
				if(_spawnDelay <= _waitTime)
				{		
					_waitTime = 0;

					//randomly pick spawn target and prevent for getting the
					//same spawning position twice
					int spawnIndex = RandomPickSlotIndex();
					if(spawnIndex == _lastSpawnIndex)
					{
						// Moves to the next lane, wrapping, so consecutive elephants never share a
						// lane.
						spawnIndex = (spawnIndex + 1)%_slotCount.Length;
					}
					_slotCount[spawnIndex] ++;
					_lastSpawnIndex = spawnIndex;
					
					//prevent the situation that elephants are too close
					if(Random.value > 0.5f)
					{
						_scaleDelay = 0.65f;
					}
					else
					{
						_scaleDelay = 1.0f;
					}

					// Lanes 0, 1, 2 sit at -1/3, 0 and +1/3 of the road width from the center, one
					// unit up so Start's downward ray finds the road.
					Vector3 spawnPosition = _spawnCenter + ((spawnIndex - 1) * _width/3) * _spawnRight + Vector3.up;
					//instantiate elephent at the spawn point
					ElephentBehaviour eb = Object.Instantiate(_elephentPrefab, spawnPosition, 
					                                          Quaternion.LookRotation(_spawnDirection)) as ElephentBehaviour;
					
					//pass the information to the elephant instance
					eb.m_size = elephentSize;
					eb.m_speed = _elephentSpeed;
					eb.m_moveDirection = _spawnDirection;
					// Range is squared because the obstacle info stores a squared distance.
					float sqrAttackRange = 1.5f * (distanceBetweenElephent + _width);
					eb.m_obstacleInfo.m_sqrPlayAttackPosRange = sqrAttackRange*sqrAttackRange;
				}
			}
		}
	}
}
