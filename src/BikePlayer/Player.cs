/*
 * Drives the player's bike character in a Unity scene. Movement along a road spline, tricks,
 * energy, death, timed game effects, animation, focus, bending and side-stepping are each handled
 * by a helper object, and most of this class's public members read through to those helpers. Awake
 * builds the bike controller and the effect manager. Start finds the GameManager, reads the bike
 * level and builds the remaining helpers and event callbacks. SetLevelInfo and
 * SetGameDifficultyInfo have to be called before frames run, because Update uses the bend state
 * and the difficulty info without null checks. Each frame updates speed and energy, moves the
 * bike, raises turn events and refreshes smoke and effects, while obstacle collisions are sorted
 * into hurt or death by contact direction.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Fenrivel.Utility;
using Fenrivel.Trick;
using Fenrivel.Events;
using Fenrivel.Items;
using Fenrivel.Setting;
using Fenrivel.Factory;
using Fenrivel.Customization;
using Fenrivel.Events.Trigger;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// The class passes itself as IPlayerGameEffect and ITrickInformation to its helpers. The
	/// properties that read through _bikeController only work once Awake has run, and the Rigidbody
	/// is needed because the physics code uses rigidbody directly.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class Player : EventMonoBehavior, IPlayerGameEffect, ITrickInformation
	{		
		/// <summary>
		/// UpdateSpeed caps the base speed at this multiple of the difficulty speed. A difficulty
		/// speed of 20 gives a hard cap of 22.
		/// </summary>
		private const float	MAX_SPEED_RATIO             = 1.1f;
		private const float NORMAL_ACCELATOR            = 1.0f;
		/// <summary>
		/// UpdateSpeed starts from this value and scales it by slope. It is only applied while the
		/// base speed is above the ceiling.
		/// </summary>
		private const float DRAG_ACCELATOR              = -1.0f;
		private const float SPEED_UP_STEP               = 0.25f;
		/// <summary>
		/// This is the per-second decay of _speedUpAccelator. An accelerator of 3 fades to 0 in 3
		/// seconds.
		/// </summary>
		private const float SPEED_UP_DRAG               = -1.0f;
		/// <summary>
		/// This scales the drag by the slope's y component going uphill. A y of 0.2 gives an
		/// acceleration of -0.2.
		/// </summary>
		private const float SLOPE_UP_DRAG_MAX           =  1.0f;
		/// <summary>
		/// This scales the acceleration going downhill. A y of -0.3 gives -1 × (-0.3 × 10) = +3.
		/// </summary>
		private const float SLOPE_DOWN_DRAG_MAX         = 10.0f;
		
		private const float MAX_SPEED_UP_ACCELATOR      =  3.0f;

		/// <summary>
		/// A landing keeps the dirt smoke on for this many seconds.
		/// </summary>
		private const float SMOKE_DIRT_JUMP_DURATION    = 0.25f;
		/// <summary>
		/// A lean turn on dirt resets the smoke timer to this value every frame, so the smoke stops
		/// this long after the turn ends.
		/// </summary>
		private const float SMOKE_DIRT_TURN_DURATION    = 0.125f;

		/// <summary>
		/// This is the base energy drain ratio. _energyConsumeRate lowers it for the tireless
		/// skill.
		/// </summary>
		private const float ENERGY_CONSUME_RATE         = 1.0f;
		/// <summary>
		/// Hurt subtracts this much energy for each harmful collision.
		/// </summary>
		private const float HURT_ENERGY_CONSUME         = 25.0f;

		private const float MINIMUM_SPEED_FOR_CAUSING_TURNING_SMOKE = 4.0f;
		/// <summary>
		/// The same ratio is used twice. Lateral offset speed is a quarter of road speed, and the
		/// uphill ceiling loss is a quarter of the slope's y.
		/// </summary>
		private const float OFFSET_SPEED_RATIO_TO_FORWARD_SPEED = 1.0f/4.0f;

		private const string PLAYER_COLLIDER_LAYER_STR  = "PlayerCollider";
		private const string PLAYER_WHEEL_LAYER_STR     = "WheelMeshCollider";
		private const string PLAYER_INVINCIBLE_STR      = "InvinciblePlayer";
		
		/// <summary>
		/// Created in Start from the GameManager's extra energy plus GetBaseEnergy. It stays null
		/// before Start runs.
		/// </summary>
		private PlayerEnergy	_playerEnergy;
		public PlayerEnergy		m_playerEnergy 
		{ 
			get { return _playerEnergy; } 
		}

		/// <summary>
		/// While this is positive, UpdateSpeed adds it to the base speed every second, decays it by
		/// SPEED_UP_DRAG, and skips the uphill drag scaling.
		/// </summary>
		private float			_speedUpAccelator        = 0.0f;
		public float			m_speedUpAccelator
		{ 
			get{ return _speedUpAccelator; } 
		}
		/// <summary>
		/// This reads the difficulty info, so SetGameDifficultyInfo must have been called first.
		/// </summary>
		public float			m_minimumSpeed
		{
			get { return _difficultyInfo.m_currentBikeSpeed; }
		}
				
		// config
		public bool				m_dontModifyY            = true;
		public Animator			m_PlayerAnimator;
		public AnimationClip	m_DriveTrainAnimation;
		/// <summary>
		/// Awake takes the wheel radius from this wheel's renderer bounds.
		/// </summary>
		public Transform		m_FrontWheel;
		public Transform		m_RearWheel;
			
		public PhysicMaterial   m_bikeFallPhysicMaterial;
		public PhysicMaterial   m_bikeRuningPhysicMaterial;
		
		/// <summary>
		/// Jump() uses this height, multiplied by _jumpMultiply.
		/// </summary>
		public const float		JUMP_HEIGHT              = 1.25f;

		/// <summary>
		/// The radius goes to the input response tracker. The collider itself goes to the bend
		/// state and to the pass-through effect created on hurt.
		/// </summary>
		public CapsuleCollider	m_PlayerCollider;
		public MeshCollider		m_FrontWheelCollider;
		public MeshCollider		m_RearWheelCollider;

		public TrickInfo		m_TrickInfoPrefab;

		// dead animation.
		public float            m_invincibleDurationAfterDeath = 6.0f;

		/// <summary>
		/// These transforms, renderers, the animator and the ragdoll are handed to PlayerAnimation
		/// and PlayerDeadManager in Start.
		/// </summary>
		public Transform		m_AliveRootTransform;
		public Transform		m_DeadRootTransform;
		public SkinnedMeshRenderer[] m_characterAliveSkinedMeshRenderers;
		public Transform		m_DeadBodyTransform;
		public Animator			m_DeadAnimator;
		public PlayerRagdoll	m_playerRagDoll;
		
		// dirt path smoke config.
		public ParticleSystem	m_frontWheelDirtSmoke;
		/// <summary>
		/// SetSmokeEffectTurnOn always starts and stops both wheel smoke systems together.
		/// </summary>
		public ParticleSystem	m_rearWheelDirtSmoke;

		public PlayerInvincibleRenderer m_invincibleRenderer;
		public PlayerMagnetRenderer m_magnetRenderer;
		public PlayerFastForwardRenderer m_fastForwardRenderer;
		
		public PlayerEnergyRenderer m_energyRenderer;

		/// <summary>
		/// The smashed prefabs are spawned per collision and destroyed later by
		/// PlayCollideParticleEffect. The wheel-hit prefabs are instantiated only once.
		/// </summary>
		public GameObject m_smashedDeadParticleEffectPrefab;
		public GameObject m_smashedHurtParticleEffectPrefab;
		public GameObject m_frontWheelHitParticleFXPrefab;
		public GameObject m_rearWheelHitParticleFXPrefab;
		/// <summary>
		/// These stay null until the first Land. After that the same instances are reused, parented
		/// to the wheel colliders.
		/// </summary>
		ParticleSystem _frontWheelHitParticleFX = null;
		ParticleSystem _rearWheelHitParticleFX = null;
		BikeCustomization						_bikeCustomization;
		/// <summary>
		/// Read from the local player profile in Start. It indexes the upgrade info list in
		/// GetBaseEnergy and GetBikeSpecialSkill.
		/// </summary>
		public int m_bikeLevel                  { get; private set; }
		public BikeCustomization m_bikeCustomization
		{
			get { return _bikeCustomization; }
		}
		/// <summary>
		/// This multiplies every Jump height. It is set to 1 in Awake and reset to 1 by both Dead
		/// overloads.
		/// </summary>
		private float							_jumpMultiply = 1.0f;
		
		/// <summary>
		/// Returns the value of the first EUK_ENERGY element in the upgrade row for m_bikeLevel. It
		/// falls back to PlayerEnergy.INITIAL_ENERGY when the list is null, the level is past its
		/// end, or the row has no energy element. It looks up the customization itself if it is not
		/// cached yet.
		/// </summary>
		public float GetBaseEnergy()
		{
			float baseEnergy = PlayerEnergy.INITIAL_ENERGY;
			if(_bikeCustomization==null)
			{
				_bikeCustomization = gameObject.GetComponentInChildren(typeof(BikeCustomization)) as BikeCustomization;
			}
			ObjectUpgradeInfo[] allObjectUpgradeInfo = _bikeCustomization.GetObjectUpgradeInfoList();
			if (allObjectUpgradeInfo!=null && allObjectUpgradeInfo.Length > m_bikeLevel)
			{
				ObjectUpgradeElement[] allUpgradeElements = allObjectUpgradeInfo[m_bikeLevel].m_objectUpgradeElements;
				for(int upgradeElementIndex = 0; upgradeElementIndex < allUpgradeElements.Length; upgradeElementIndex++)
				{
					if (allUpgradeElements[upgradeElementIndex].m_key==EUpgradeType.EUK_ENERGY)
					{
						baseEnergy = allUpgradeElements[upgradeElementIndex].m_value;
						break;
					}
				}
			}
			return baseEnergy;
		}
		/// <summary>
		/// The special skill is the first element of the bike-level row whose key is not
		/// EUK_ENERGY. When there is none, the outputs stay EUK_INVALID and 0. The row is scanned
		/// again on every call, and _energyConsumeRate and m_trickDurationMax each call this on
		/// every read.
		/// </summary>
		public void GetBikeSpecialSkill(out EUpgradeType upgradeType, out float value)
		{
			upgradeType = EUpgradeType.EUK_INVALID;
			value = 0.0f;
			ObjectUpgradeInfo[] allObjectUpgradeInfo = _bikeCustomization.GetObjectUpgradeInfoList();
			if (allObjectUpgradeInfo!=null && allObjectUpgradeInfo.Length > m_bikeLevel)
			{
				ObjectUpgradeElement[] allUpgradeElements = allObjectUpgradeInfo[m_bikeLevel].m_objectUpgradeElements;
				for(int upgradeElementIndex = 0; upgradeElementIndex < allUpgradeElements.Length; upgradeElementIndex++)
				{
					if (allUpgradeElements[upgradeElementIndex].m_key!=EUpgradeType.EUK_ENERGY)
					{
						upgradeType = allUpgradeElements[upgradeElementIndex].m_key;
						value = allUpgradeElements[upgradeElementIndex].m_value;
						break;
					}
				}
			}			
		}
		/// <summary>
		/// Created in Awake with this player. It holds the movement state that most properties
		/// below expose.
		/// </summary>
		private BikeController					_bikeController;
		private float							_wheelRadius;
		/// <summary>
		/// Set in Awake to half the front wheel renderer's bounds height.
		/// </summary>
		public float							m_wheelRadius       { get; private set; }
		public float							m_CentripetalAccelation
		{
			get { return _bikeController.m_CentripetalAccelation; }
		}
		public bool								m_IsTurning
		{
			get { return _bikeController.m_IsTurning; }
		}
		public bool								m_IsTurningLeft
		{
			get { return _bikeController.m_IsTurningLeft; }
		}
		public bool								m_IsTurningRight
		{
			get { return _bikeController.m_IsTurningRight; }
		}
		public float							m_CurrentLeanDegree
		{
			get { return _bikeController.m_CurrentLeanDegree; }
		}
		public float							m_MaxLeanDegree
		{
			get { return _bikeController.m_MaxLeanDegree; }
		}
		PlayerAnimation							_playerAnimation;
		TrickManager							_trickManager;

		/// <summary>
		/// Holds the grounded state seen on the previous FixedUpdate, so UpdateHeightFromGround can
		/// catch the frame where it changes from false to true.
		/// </summary>
		bool									_prevIsGrounded;
		Transform								_thisTransform; 
		/// <summary>
		/// UpdateSpeed counts this down by deltaTime only while grounded on a segment with zero
		/// slope and not jumping.
		/// </summary>
		float									_afterJumpDuration = 0.0f;
		GameManager								_gameManager;
		PlayerDeadManager						_deadManager;

		/// <summary>
		/// The tireless skill's value is a percentage cut. A value of 20 gives 1.0 × (1 - 0.2) =
		/// 0.8.
		/// </summary>
		private float	_energyConsumeRate
		{
			get 
			{ 
				EUpgradeType upgradeType;
				float value;
				GetBikeSpecialSkill(out upgradeType, out value);
				if (upgradeType==EUpgradeType.EUK_TIRELESS)
				{
					return ENERGY_CONSUME_RATE* (1.0f-value*0.01f);
				}
				return ENERGY_CONSUME_RATE;            
			}
		}
		/// <summary>
		/// Gets a value indicating whether this instance is at road edge.
		/// </summary>
		/// <value><c>true</c> if this instance is at road edge; otherwise, <c>false</c>.</value>
		public bool								m_isAtRoadEdge
		{
			// True within 0.1 of either lateral limit. With a max offset of 3, this means offset ≥
			// 2.9 or ≤ -2.9.
			get { return _bikeController.m_OffsetX >= _bikeController.m_MaxOffSetX - 0.1f || _bikeController.m_OffsetX <= 0.1f - _bikeController.m_MaxOffSetX; }
		}
		        

		/// <summary>
		/// Seconds left before the dirt smoke is stopped. Zero means the smoke timer is idle.
		/// </summary>
		float									_smokeExpireTime = 0.0f;
		Rigidbody								_rigidBody;
		/// <summary>
		/// OnEnterTrickArea sets this and OnEndTrickEvent clears it. While it is set, m_CanJump is
		/// false.
		/// </summary>
		bool									_disableJump;

		Fenrivel.BikePlayer.GameEffect.GameEffectManager	_gameEffectManager; 
		
		public bool	m_IsPlayingDeadAnim
		{
			get { return _deadManager.m_IsPlayingDeadAnim; }
		}
		public bool	m_enableResumeOnSpline
		{
			get { return _bikeController.m_enableResumeOnSpline; }
			set 
			{
				_bikeController.m_enableResumeOnSpline = value;
			}
		}

		public int	m_currentStartIndexOnSpline
		{
			get { return _bikeController.m_currentStartIndexOnSpline; }
		}

		/// <summary>
		/// This is one past the segment start index, which is the index of the segment's end point.
		/// </summary>
		public int	m_currentIndexOnSpline
		{
			get { return _bikeController.m_currentStartIndexOnSpline + 1; }
		}

		public RoadSpline	m_playerRoadSpline
		{
			get { return _bikeController.m_currentRoadSpline; }
		}
		
		public Vector3		m_worldVelocity
		{
			get { return _bikeController.m_worldVelocity; }
		}
		public float	m_Speed
		{
			get { return _bikeController.m_RoadSpeed; }
		}

		float _baseSpeed;
		/// <summary>
		/// Both this setter and the m_SpeedModifier setter keep road speed equal to modifier ×
		/// base. A base of 10 with a modifier of 1.5 gives a road speed of 15.
		/// </summary>
		public float	m_BaseSpeed
		{
			get 
			{ 
				return _baseSpeed; 
			}
			set 
			{
				_baseSpeed = value;
				_bikeController.m_RoadSpeed = m_SpeedModifier*_baseSpeed;
			}
		}

		/// <summary>
		/// This follows the controller's FALL state. The Dead methods instead guard on
		/// _deadManager.m_IsDead.
		/// </summary>
		public bool		m_isDead
		{
			get
			{
				return (_bikeController.m_movingState == EBikeMoving.FALL);
			}
		}
		public bool		m_isMoving
		{
			get
			{
				return _bikeController.m_movingState == EBikeMoving.MOVING;
			}
		}				
		/// <summary>
		/// These three read only the sign of the target offset speed, which UpdateOffSetEvent
		/// clears each frame unless side-stepping.
		/// </summary>
		public bool		m_isMovingOffset
		{
			get { return _bikeController.m_TargetOffSetSpeed != 0; }
		}
		public bool		m_isMovingOffsetLeft
		{
			get { return _bikeController.m_TargetOffSetSpeed < 0; }
		}
		public bool		m_isMovingOffsetRight
		{
			get { return _bikeController.m_TargetOffSetSpeed > 0; }
		}

		/// <summary>
		/// The value is copied into PlayerEnergy once in Start, so later changes here do not reach
		/// the energy object.
		/// </summary>
		public bool		m_godMode               = false;

		/// <summary>
		/// Gets the type of the current block.
		/// </summary>
		/// <value>The type of the current block.</value>
		public Fenrivel.Level.BlockInfo.EBlockType	m_currentBlockType
		{
			get { return _bikeController.m_currentBlockType; }
		}

		/// <summary>
		/// Gets the current block difficulty score. To estimate whether this block 
		/// should include any obstacle or not
		/// </summary>
		/// <value>The current block difficulty score.</value>
		public EDifficultyScore		m_currentBlockDifficultyScore
		{
			get { return _bikeController.m_currentBlockDifficultyScore; }
		}

		float _speedModifier;
		public float				m_SpeedModifier
		{
			get { return _speedModifier; }
			set 
			{
				_speedModifier = value;
				_bikeController.m_RoadSpeed = _speedModifier*_baseSpeed;
			}
		}

		Fenrivel.Level.ILevelInfo                             _levelInfo;

		/// <summary>
		/// Stays null until SetGameDifficultyInfo is called. UpdateSpeed and m_minimumSpeed
		/// dereference it.
		/// </summary>
		IGameDifficultyInfo									_difficultyInfo = null;
		
		public float					m_HeightFromGround
		{
			get { return _bikeController.m_HeightFromGround; }
		}

		public bool						m_IsGrounded
		{
			get { return _bikeController.m_IsGrounded; }
		}
		public bool						m_CanJump
		{
			get { return _bikeController.m_CanJump && !_disableJump; }
		}

		/// <summary>
		/// Created in SetLevelInfo, not in Start. Update and Bend use it.
		/// </summary>
		PlayerBendState					_playerBendingState;
		public bool						m_IsBending
		{
			get { return _playerBendingState.m_IsBending; }
		}

		PlayerSideSteppingState			_playerSideSteppingState;

		/// <summary>
		/// UpdateUpHillDownHill recomputes both flags every Update from the road pitch.
		/// </summary>
		public bool						m_climbHill             { get; private set; }
		public bool						m_goingDownHill         { get; private set; }

		TutorialManager					_tutorialManager;
		
		PlayerFocus						_playerFocus;
		PlayerInputResponseTracker		_playerInputResponseTracker;

		/// <summary>
		/// Added on top of road distance in m_totalDistance. Reset clears it.
		/// </summary>
		float 							_bonusDistance = 0.0f;
		/// <summary>
		/// LateUpdate copies the road distance into this while a tutorial plays. The value then
		/// stays fixed, so later distance can exclude it.
		/// </summary>
		float							_tutorialDistance = 0.0f;

		public float 					m_OffsetSplineXRatio
		{
			get { return _bikeController.m_OffsetXRatio; }
		}

		public float					m_MaxOffsetSplineX
		{
			get { return _bikeController.m_MaxOffSetX; }
		}

		public float					m_OffsetSplineX
		{
			get { return _bikeController.m_OffsetX; }
		}

		public Quaternion				m_lookAtRoation
		{
			get { return _rigidBody.rotation; }
		}
		
		public Vector3					m_CurrentRoadTangent
		{
			get { return _bikeController.m_CurrentSplineTangent; }
		}

		public Vector3					m_roadCenterPos
		{
			get { return _bikeController.m_roadCenterPos; }
		}
		
		/// <summary>
		/// Set from outside this class. The smoke code reads it to decide whether the surface makes
		/// dirt smoke.
		/// </summary>
		public Fenrivel.Level.ColliderInfo.ESurfaceType m_currentSurface 
		{ get; set; }

		public Vector3					m_position
		{
			get { return _bikeController.m_position; }
		}

	    public Transform				m_cachTransform
		{
			get { return _thisTransform; }
		}
		
		/// <summary>
		/// Trick queue filled by PlayTrickSequence and consumed from the front by
		/// PlayNextTrickInList.
		/// </summary>
		List<ETrick>			_trickLeftToPlay = new List<ETrick>();
		
		
		/// <summary>
		/// The trick-time skill's value is a percentage bonus. A value of 50 gives TRICK_TIME_BASE
		/// × 1.5.
		/// </summary>
		public float					m_trickDurationMax
		{
			get 
			{
				EUpgradeType upgradeType;
				float value;
				GetBikeSpecialSkill(out upgradeType, out value);
				if (upgradeType==EUpgradeType.EUK_TRICK_TIME)
				{
					return PlayerProgressionInfo.TRICK_TIME_BASE * (1.0f+value*0.01f);
				}		
				return PlayerProgressionInfo.TRICK_TIME_BASE;
			}		
		}

		/// <summary>
		/// The declaration order matters, because EnableSplineFollowingMode compares these values
		/// with &gt;=.
		/// </summary>
		public enum ESafetyType
		{
			EST_NONE,
			EST_TURN_OBSTACLES,
			EST_ALL
		}

		/// <summary>
		/// Fast forward or fast start outrank pass-through. Having both still yields EST_ALL.
		/// </summary>
		public ESafetyType				m_safetyType
		{
			get
			{
				if (m_IsFastForward || m_IsFastStart)
				{
					return ESafetyType.EST_ALL;
				}		
				else if (m_IsPassThrough)
				{
					return ESafetyType.EST_TURN_OBSTACLES;
				}
				return  ESafetyType.EST_NONE;
			}
		}

		//Give the player energy for finishing something in game.
		public void	AddEnergy(float energyValue)
		{
			_playerEnergy.AddEnergy(energyValue);
		}

		public bool	ShouldEnableHelperBox()
		{
			// The same two effects that give EST_ALL safety also enable the helper box.
			return m_IsFastStart || m_IsFastForward;
		}

		///////////////////////////////////////
		/// Game Effect Methods
		///////////////////////////////////////
		public  bool						m_IsFastForward
		{
			get
			{
				// Each flag in this block asks the effect manager whether an effect of that type
				// is currently held, so the answer can change from frame to frame.
				return _gameEffectManager.HaveGameEffect(Fenrivel.BikePlayer.GameEffect.EGameEffectType.FAST_FORWARD);
			}
		}

		public  bool						m_IsPassThrough
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(Fenrivel.BikePlayer.GameEffect.EGameEffectType.PASS_THROUGH);
			}
		}

		public bool							m_IsInvincible
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(Fenrivel.BikePlayer.GameEffect.EGameEffectType.INVINCIBLE);
			} 
		}

		public bool							m_IsFastStart
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(Fenrivel.BikePlayer.GameEffect.EGameEffectType.FAST_START);
			}
		}

		public bool							m_HasCoinMagnet
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(Fenrivel.BikePlayer.GameEffect.EGameEffectType.COIN_MAGNET);
			}
		}
		///////////////////////////////////////
		/// End Game Effect Methods
		///////////////////////////////////////

		public int	m_coinCollectedMultiply
		{
			get
			{
				// Only the overall multiplier from the skill manager is used here. The result is
				// the larger of that and the highest consumable multiplier, so a skill of 2 and a
				// consumable of 3 give 3.
				int coinMultiply = 1;
				ISkillManager skillManager = _gameManager.m_skillManager;
				Dictionary<Items.ItemCoin.ENutCoinType, int> extractCoinMultipleMap = new Dictionary<Fenrivel.Items.ItemCoin.ENutCoinType, int>();
				skillManager.GetCoinSkillInfo(out coinMultiply, extractCoinMultipleMap);
				int multiplyFromConsumable = _gameEffectManager.GetMaxCoinCollectedMultiply();
				if (multiplyFromConsumable>coinMultiply)
				{
					coinMultiply = multiplyFromConsumable;
				}
				return coinMultiply;
			}
		}
		public Fenrivel.Level.ILevelInfo GetLevelInfo()
		{
			return _levelInfo;
		}

		public void SetGameDifficultyInfo(IGameDifficultyInfo difficultyInfo)
		{
			_difficultyInfo = difficultyInfo;
		}

		/// <summary>
		/// Under pass-through or stronger safety, requests to turn spline following off are
		/// ignored, while turning it on always goes through. The turning-left flag is set only for
		/// LEFT and cleared for any other type, including INVALID.
		/// </summary>
		public void EnableSplineFollowingMode(bool enabled, InputTurnSplineDisabledEvent.ETurnType turningType)
		{
			if (m_safetyType>=ESafetyType.EST_TURN_OBSTACLES && !enabled)
				return;
			if (turningType == InputTurnSplineDisabledEvent.ETurnType.LEFT)
			{
				_stillInTurningLeftEvent = true;
			}
			else
			{
				_stillInTurningLeftEvent = false;
			}
			_bikeController.EnableSplineFollowingMode(enabled);
		}


		/// <summary>
		/// A downward velocity is zeroed so the trick starts without already falling. Energy drain
		/// is paused until a resume call from the success, try-to-end or end handler.
		/// </summary>
		void OnBeginTrickEvent()
		{
			_trickManager.OnBeginTrickEvent();
			Vector3 velocity = rigidbody.velocity;
			if (velocity.y<0.0f)
				velocity.y = 0.0f;
			rigidbody.useGravity = true;
			rigidbody.velocity = velocity;
			_playerEnergy.Pause();
			
		}
		
		/// <summary>
		/// This also re-enables jumping after OnEnterTrickArea blocked it.
		/// </summary>
		public void OnEndTrickEvent()
		{
			_trickManager.OnEndTrickEvent();
			rigidbody.useGravity = true;
			_playerEnergy.Resume();
			_disableJump = false;
		}
		
		public bool IsDuringTrick()
		{
			return _trickManager.IsDuringTrick();
		}

		void OnTrickSuccess()
		{
			rigidbody.useGravity = true;
			_playerEnergy.Resume();
		}

		void OnToTryEndTrickEvent()
		{
			rigidbody.useGravity = true;
			_playerEnergy.Resume();
		}
		
		/// <summary>
		/// Unlike the success and try-to-end handlers, a failed trick does not resume energy here.
		/// </summary>
		void OnFailedTrickEvent()
		{
			rigidbody.useGravity = true;
		}
		
		/// <summary>
		/// Runs only above a speed of 1. It notifies the trick manager, raises BIKE_LAND and starts
		/// landing smoke. The first landing instantiates each wheel's hit effect at its collider
		/// and parents it so it follows the wheel, and later landings restart it with Stop then
		/// Play.
		/// </summary>
		void Land()
		{
			if(m_Speed>1.0f)
			{
				_trickManager.OnPlayerLand();
				SendEvent(EMTBEventType.BIKE_LAND);
				_smokeExpireTime = SMOKE_DIRT_JUMP_DURATION;
				SetSmokeEffectTurnOn(true);
				// Spawn small hit particle effect.
				if(_frontWheelHitParticleFX==null)
				{
					GameObject smashedPrefab = Instantiate(m_frontWheelHitParticleFXPrefab) as GameObject;
					_frontWheelHitParticleFX = smashedPrefab.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
					_frontWheelHitParticleFX.transform.position = m_FrontWheelCollider.transform.position;
					_frontWheelHitParticleFX.transform.parent = m_FrontWheelCollider.transform;
				}
				else
				{
					_frontWheelHitParticleFX.Stop();
					_frontWheelHitParticleFX.Play();
				}

				if(_rearWheelHitParticleFX==null)
				{
					GameObject smashedPrefab = Instantiate(m_rearWheelHitParticleFXPrefab) as GameObject;
					_rearWheelHitParticleFX = smashedPrefab.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
					_rearWheelHitParticleFX.transform.position = m_RearWheelCollider.transform.position;
					_rearWheelHitParticleFX.transform.parent = m_RearWheelCollider.transform;
				}
				else
				{
					_rearWheelHitParticleFX.Stop();
					_rearWheelHitParticleFX.Play();
				}
			}
		}
		/// <summary>
		/// The controller and the effect manager are created here rather than in Start, so members
		/// that read through them are usable before Start. A trick needs a height of 3 by default.
		/// </summary>
		void Awake()
		{
			_stillInTurningLeftEvent = false;
			_thisTransform = transform;
			_baseSpeed = 0.0f;
			m_HeightCanPlayTrick = 3.0f;
			_tutorialDistance = 0.0f;
			_jumpMultiply = 1.0f;
			m_wheelRadius = m_FrontWheel.renderer.bounds.extents.y;
			
			_gameEffectManager = new Fenrivel.BikePlayer.GameEffect.GameEffectManager(this);
			_bikeController = new BikeController(this);
		}
		/// <summary>
		/// Order matters here. The event client is initialized before callbacks are registered.
		/// PlayerAnimation exists before TrickManager and the dead manager that take it. The
		/// customization and bike level are known before GetBaseEnergy reads them. Setting
		/// m_SpeedModifier to 1 writes a road speed of 0, because the base speed is still 0.
		/// </summary>
		void Start()
		{		
			_smokeExpireTime = 0.0f;
			_rigidBody = rigidbody;
			InitializeEventClient();
			_playerFocus = new PlayerFocus(_thisTransform);
			_playerAnimation = new PlayerAnimation(this, m_AliveRootTransform, m_DeadRootTransform, m_characterAliveSkinedMeshRenderers, this, _playerFocus);
			_bikeController.m_dontModifyY = m_dontModifyY;

			// Needs an object tagged GameManager in the scene, otherwise the next line
			// dereferences null.
			GameObject gameManagerObj = GameObject.FindWithTag("GameManager");
			_gameManager = gameManagerObj.GetComponent(typeof(GameManager)) as GameManager;

			_bikeCustomization = gameObject.GetComponentInChildren(typeof(BikeCustomization)) as BikeCustomization;
			Profile.PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			m_bikeLevel = playerProfile.GetBikeLevel(_bikeCustomization.GetBikeLevelKey());
			
		
			
			// For example, an extra energy of 10 and a base energy of 100 give the player 110.
			_playerEnergy = new PlayerEnergy(_gameManager.m_extraEnergy + GetBaseEnergy());
			_playerEnergy.m_godMode = m_godMode;

			_trickManager = new TrickManager(_gameManager, this, _playerAnimation, this);
			
			m_SpeedModifier = 1.0f;
			
			RegisterCallBackForEvent(OnBeginTrickEvent, EMTBEventType.BEGIN_TRICK_EVENT);
			RegisterCallBackForEvent(OnTrickInputActivatedEvent, EMTBEventType.TRICK_INPUT_ACTIVATED);
			RegisterCallBackForEvent(OnToTryEndTrickEvent, EMTBEventType.TRICK_EVENT_TRY_TO_END);
			RegisterCallBackForEvent(OnFailedTrickEvent, EMTBEventType.TRICK_EVENT_FAILED);
			RegisterCallBackForEvent(OnTutorialEnd, EMTBEventType.TURTORIAL_SUCCESSFUL);
			RegisterCallBackForEvent(OnJumpEvent, EMTBEventType.JUMP_EVENT);
			RegisterCallBackForEvent(OnTrickSuccess, EMTBEventType.TRICK_EVENT_SUCCESS);
			RegisterCallBackForEvent(OnTrickAnimFinishedPlay, EMTBEventType.TICK_ANIM_FINISHED);

			// Seeding this from the current state means starting on the ground does not count as a
			// landing on the first FixedUpdate.
			_prevIsGrounded = m_IsGrounded;
			_deadManager = new PlayerDeadManager(m_AliveRootTransform, m_DeadRootTransform, m_characterAliveSkinedMeshRenderers, 
			                                     m_DeadBodyTransform, _thisTransform, m_DeadAnimator, m_playerRagDoll, this, _bikeController);

			_playerSideSteppingState = new PlayerSideSteppingState(_bikeController);
			_playerInputResponseTracker = new PlayerInputResponseTracker(this, _playerFocus, _deadManager, _gameManager, m_PlayerCollider.radius);

			_disableJump = false;
		}

		/// <summary>
		/// Moves the base speed toward a ceiling that depends on slope, adds any speed-up boost,
		/// and clamps the result. It then updates energy and kills the player when energy runs out.
		/// It runs in Update before the controller moves the bike, so the controller sees this
		/// frame's speed.
		/// </summary>
		void UpdateSpeed()
		{	
			float acceleration = DRAG_ACCELATOR;
			float speedCeiling = _difficultyInfo.m_currentBikeSpeed;
			// The base speed rises toward the ceiling at a quarter of the difficulty speed per
			// second. A difficulty speed of 20 gives 5 per second.
			float dragAcceleration = _difficultyInfo.m_currentBikeSpeed/4.0f; 
			// Slope only matters on the ground or on an obstacle. In the air, the acceleration
			// stays -1 and the ceiling stays at the difficulty speed.
			if (m_IsGrounded || _bikeController.m_IsOnObstacle)
			{
				Fenrivel.Level.SplinePoint beginPoint = _levelInfo.m_beginCurrentSplinePoint;
				Fenrivel.Level.SplinePoint endPoint = _levelInfo.m_endCurrentSplinePoint;
				if (beginPoint!=null && endPoint!=null)
				{		
					// After normalizing, y is the sine of the current spline segment's slope.
					Vector3 pointDir = endPoint.m_position-beginPoint.m_position;
					pointDir.Normalize();
					if (pointDir.y>0.0f)
					{
						// Uphill with no boost, the drag shrinks to y × -1. The ceiling also
						// drops, so with y = 0.2 and a speed of 20 it becomes 20 × (1 - 0.05) =
						// 19.
						if (_speedUpAccelator<=0.0f)
						{
							acceleration *= (pointDir.y*SLOPE_UP_DRAG_MAX);             
						}
						//maximum speed will be reduced as we go up hill.
						speedCeiling *= (1.0f-pointDir.y*OFFSET_SPEED_RATIO_TO_FORWARD_SPEED);
					}
					else if (pointDir.y<0.0f)
					{
						// Downhill with y = -0.3, the acceleration becomes +3 and the ceiling
						// becomes 20 + 20 × (-0.3) = 14.
						acceleration *= pointDir.y*SLOPE_DOWN_DRAG_MAX;
						speedCeiling += speedCeiling*pointDir.y;
					}
					else
					{
						// Reached only when the segment's y is exactly zero.
						if (!_bikeController.m_IsJumping)
						{
							if (_afterJumpDuration>0.0f)
							{
								_afterJumpDuration -= Time.deltaTime;
							}
						}  
					}         
				}      
			}

			if (m_isMoving)
			{
				if (m_BaseSpeed < speedCeiling)
				{
					m_BaseSpeed += (Time.deltaTime * dragAcceleration);
				}         

				// This check sees the value after the climb above, so a step that crosses the
				// ceiling is followed by acceleration in the same frame.
				if (m_BaseSpeed > speedCeiling)
				{
					m_BaseSpeed += Time.deltaTime * acceleration;
				}
				
				if (_speedUpAccelator>0.0f)
				{
					m_BaseSpeed += Time.deltaTime * _speedUpAccelator;
					_speedUpAccelator = Mathf.Max(0.0f, _speedUpAccelator+Time.deltaTime*SPEED_UP_DRAG);
				}

				// Whatever the slope or boost, the base speed never exceeds MAX_SPEED_RATIO ×
				// difficulty speed, for example 22 at a difficulty speed of 20.
				m_BaseSpeed = Mathf.Min(MAX_SPEED_RATIO*m_minimumSpeed, m_BaseSpeed);
			}
			
			// Update energy.

			if (m_isMoving || m_isDead)
			{
				// Energy keeps updating while in the FALL state too, not only while moving.
				_playerEnergy.Update();
			}

			if (!m_isDead && _playerEnergy.IsRunOutOfEnergy())
			{
				Dead(EDeadAnimation.RUN_OUT_OF_ENERGY);
			}
		}	
		
		/// <summary>
		/// A negative pitch counts as climbing. Within ±16 degrees of pitch, both flags are false.
		/// </summary>
		void UpdateUpHillDownHill()
		{
			const float dropThreshold = 0.27925268f;//16.0f* Mathf.PI/180.0f;
			m_climbHill = _bikeController.m_roadPitchRad<-dropThreshold;
			m_goingDownHill = _bikeController.m_roadPitchRad>dropThreshold;      
		}

		/// <summary>
		/// Set by EnableSplineFollowingMode for LEFT turns. Cleared by other turn types and by both
		/// Dead overloads.
		/// </summary>
		bool _stillInTurningLeftEvent = false;
		public void StopBike()
		{
			_bikeController.StopBike();
		}

		/// <summary>
		/// Sends exactly one of TURN_RIGHT, TURN_LEFT or TURN_NONE each frame from the sign of the
		/// target offset speed. The target is then cleared unless a side-step is in progress, so
		/// MoveOffSetX has to be called every frame to keep drifting. This runs after the
		/// controller's Update, so the controller has already used this frame's target.
		/// </summary>
		void UpdateOffSetEvent()
		{
			if (_bikeController.m_TargetOffSetSpeed > 0.0f)
			{
				SendEvent(EMTBEventType.TURN_RIGHT);
			}
			else if (_bikeController.m_TargetOffSetSpeed < 0.0f)
			{
				SendEvent(EMTBEventType.TURN_LEFT);
			}		
			else
			{
				SendEvent(EMTBEventType.TURN_NONE);
			}
			if (!_playerSideSteppingState.m_isStepping)
			{
				_bikeController.m_TargetOffSetSpeed = 0.0f;
			}
		}
		
		public void StartRunning()
		{
			_bikeController.StartRunning();
		}
						
		/// <summary>
		/// Called from FixedUpdate before the controller's physics step. Land fires only on the
		/// step where grounded changes from false to true.
		/// </summary>
		void UpdateHeightFromGround() 
		{
			if (_prevIsGrounded==false && m_IsGrounded)
			{
				Land();
			}
			_prevIsGrounded = m_IsGrounded;
		}
		
		public bool	m_stillInTurningLeftEvent
		{
			get { return _stillInTurningLeftEvent; }
		}
		
		void OnDrawGizmos()
		{
			// The effect manager is drawn only when _gameManager is set, which happens in Start.
			if (_gameManager!=null)
			{
				_gameEffectManager.DrawGizmos();
			}
		}
		/// <summary>
		/// Order of work each frame: speed and energy are settled before the controller moves the
		/// bike. Turn events are sent after the move. The bend state needs SetLevelInfo to have
		/// been called.
		/// </summary>
		void Update()
		{
			_playerFocus.Update();
			_playerAnimation.Update();
			_trickManager.Update();
			UpdateSpeed();

			_bikeController.Update();

			UpdateUpHillDownHill();
			UpdateOffSetEvent();
			
			_deadManager.Update();
			UpdateSmokeEffect();

			_gameEffectManager.Update();

			_playerBendingState.Update();
		}

		//Update smoking for turning and smoking for driving over dirt area. 
		void UpdateSmokeEffect()
		{
			// A lean over 15 degrees at a speed of at least 4 on a dirt surface starts the smoke
			// only if the timer is idle. It then refreshes the timer to 0.125 s, so the smoke
			// lasts until 0.125 s after the lean ends.
			if (m_Speed>=MINIMUM_SPEED_FOR_CAUSING_TURNING_SMOKE && Mathf.Abs(m_CurrentLeanDegree)>15.0f )
			{
				if (Fenrivel.Level.ColliderInfo.CanCauseDirtSmoke(m_currentSurface))
				{
					if (_smokeExpireTime<=0)
					{
						SetSmokeEffectTurnOn(true);
					}
					_smokeExpireTime = SMOKE_DIRT_TURN_DURATION;
				}
			}
			// The timer is counted down, and when it reaches zero the smoke is stopped and the
			// timer is reset to exactly 0.
			if (_smokeExpireTime>0.0f)
			{
				_smokeExpireTime -= Time.deltaTime;
				if (_smokeExpireTime<=0)
				{
					SetSmokeEffectTurnOn(false);
					_smokeExpireTime = 0.0f;
				}
			}
		}	
	
		
		/// <summary>
		/// Turning the smoke on also needs a dirt surface. A turn-on request on any other surface
		/// stops both systems instead.
		/// </summary>
		void SetSmokeEffectTurnOn(bool turnOn)
		{
			if (turnOn && Fenrivel.Level.ColliderInfo.CanCauseDirtSmoke(m_currentSurface))
			{
				m_rearWheelDirtSmoke.Play();
				m_frontWheelDirtSmoke.Play();
			}
			else
			{
				m_rearWheelDirtSmoke.Stop();
				m_frontWheelDirtSmoke.Stop();
			}
		}
		
		void OnCollisionExit(Collision collisionInfo)
		{
			_bikeController.OnCollisionExit(collisionInfo);
		}

		/// <summary>
		/// Walks up the parents to the nearest object with a BlockInfo and returns its name. It is
		/// used only for the analytics string on collision.
		/// </summary>
		string GetBlockName(Transform t)
		{
			Transform parentT = t;
			while(parentT.GetComponent(typeof(Fenrivel.Level.BlockInfo))==null)
			{
				parentT = parentT.parent;
			}
			return parentT.name;
		}

		/// <summary>
		/// The controller always gets the collision first. Only layers in the level's obstacle mask
		/// go further. The ObstacleInfo is searched for on the hit object and then on its
		/// ancestors.
		/// </summary>
		void OnCollisionEnter(Collision collisionInfo)
		{
			_bikeController.OnCollisionEnter(collisionInfo);
			if (((1 << collisionInfo.collider.gameObject.layer) & _levelInfo.m_obstacleMask) > 0)
			{
				GameObject obstacle = collisionInfo.gameObject;		
				Fenrivel.Level.ObstacleInfo obstacleInfo = obstacle.GetComponent(typeof(Fenrivel.Level.ObstacleInfo)) as Fenrivel.Level.ObstacleInfo;
				Transform parentTransform = obstacle.transform.parent; 
				while (obstacleInfo==null && parentTransform!=null)
				{
					obstacleInfo = parentTransform.GetComponent(typeof(Fenrivel.Level.ObstacleInfo)) as Fenrivel.Level.ObstacleInfo;
					parentTransform = parentTransform.parent;
				}
				// While invincible, destroyable obstacles are smashed and cause no harm.
				// Non-destroyable ones fall through to the normal handling.
				if (m_IsInvincible && obstacleInfo.m_destroyable)
				{
					obstacleInfo.OnSmash();
				}
				else
				{
					if (!m_isDead)
					{
						// The contact points and normals are averaged so that the obstacle's
						// direction is judged from one normal.
						Vector3 contactNormal = Vector3.zero;
						Vector3 contactPoint = Vector3.zero;
						int numContact = collisionInfo.contacts.Length;
						foreach(ContactPoint c in collisionInfo.contacts)
						{
							contactPoint += c.point;
							contactNormal += c.normal;
						}
						contactNormal /= numContact;
						contactPoint /= numContact;
								
										
						// check collider axis.	
						float cosAngle = Vector3.Dot(contactNormal, _thisTransform.forward);		
						// A collision counts as frontal when the normal points back against
						// forward by more than about 100 degrees. For steppable top hits, the
						// threshold moves to -0.373, so a cosAngle of -0.3 there is not frontal. A
						// side hit is a non-top normal with cosAngle between -0.173 and 0.173,
						// which is roughly perpendicular to forward.
						bool isTopColliders = contactNormal.y>0.5f;
						const float cos100 = -0.173f;		// cos(100)
						bool colliderCollisionFromFront = cosAngle < cos100 - (obstacleInfo.m_allowStepOnTop && isTopColliders?0.2f:0.0f);          // front collision.
						bool colliderCollisionOnSide = ! isTopColliders && (cosAngle >=cos100 && cosAngle <=-cos100);           // side collision.
						// Every harmful branch first applies Hurt for ECR_HURT obstacles, then
						// kills the player if energy is gone or the obstacle is ECR_DEAD. Front
						// and side deaths pass 4.5 × the normal as the impact force. Top deaths
						// use only the animation.
						if (colliderCollisionFromFront)
						{
							if (obstacleInfo.m_collideResult == Fenrivel.Level.ObstacleInfo.ECollideResult.ECR_HURT)
							{
								Hurt(collisionInfo);
							}
							if (_playerEnergy.IsRunOutOfEnergy() || obstacleInfo.m_collideResult==Fenrivel.Level.ObstacleInfo.ECollideResult.ECR_DEAD)
							{                     
								Dead(4.5f*contactNormal, contactPoint, obstacleInfo.transform.position, collisionInfo.collider, obstacleInfo.m_DeadAnimationWhenCollide);          
							}
						}
						else if (!obstacleInfo.m_allowStepOnTop && isTopColliders)          // if player can not climb up, top collision will be treated as fatal. 
						{
							if (obstacleInfo.m_collideResult == Fenrivel.Level.ObstacleInfo.ECollideResult.ECR_HURT)
							{
								Hurt(collisionInfo);
							}
							if (_playerEnergy.IsRunOutOfEnergy() || obstacleInfo.m_collideResult==Fenrivel.Level.ObstacleInfo.ECollideResult.ECR_DEAD)
							{                     
								Dead(obstacleInfo.m_DeadAnimationWhenCollide);          
							} 					
						}
						else if (!obstacleInfo.m_allowCollideOnTheSide && colliderCollisionOnSide)
						{
							if (obstacleInfo.m_collideResult == Fenrivel.Level.ObstacleInfo.ECollideResult.ECR_HURT)
							{
								Hurt(collisionInfo);
							}
							if (_playerEnergy.IsRunOutOfEnergy() || obstacleInfo.m_collideResult==Fenrivel.Level.ObstacleInfo.ECollideResult.ECR_DEAD)
							{                     
								Dead(4.5f*contactNormal, contactPoint, obstacleInfo.transform.position, collisionInfo.collider, obstacleInfo.m_DeadAnimationWhenCollide);                
							}
						}
						// Analytics design events record the block name of the last surface
						// ("None" if there is none), the input type and the die reason. A second
						// event with the stage index is sent, and the dead particle effect played,
						// only when this collision left the bike in the FALL state.
						InputSetting inputSetting = ApplicationFactory.GetInputSetting();
						string triggerSurfaceName = "None";
						if (_bikeController.m_lastSurfaceCollider!=null)
						{
							triggerSurfaceName = GetBlockName(_bikeController.m_lastSurfaceCollider.transform);
						}

						GA.API.Design.NewEvent(string.Format("Collide:{0}:{1}:{2}", triggerSurfaceName, inputSetting.m_inputType, obstacleInfo.m_dieReason));
						if (m_isDead)
						{
							GA.API.Design.NewEvent(string.Format("Dead:Stage{0}", _gameManager.m_gameLevelIndex));
							PlayCollideParticleEffect(m_smashedDeadParticleEffectPrefab, collisionInfo);
						}
					}
				} 
			}
		}
		

		/// <summary>
		/// Both overloads do nothing if the dead manager already counts the player as dead.
		/// Otherwise they empty energy and set the base speed to 0.1, so the road speed becomes
		/// modifier × 0.1. They also reset the jump multiplier, remove all game effects, turn
		/// gravity on and clear the turning-left flag. This overload also passes the impact data
		/// used by the dead manager.
		/// </summary>
		public void Dead(Vector3 impactForce, Vector3 impactPoint, Vector3 colliderPos, Collider collider, EDeadAnimation deadAnimationType)
		{			
			if (_deadManager.m_IsDead)
			{
				return;
			}

			_playerEnergy.EmptyEnergy();
			m_BaseSpeed = 0.1f;
			_jumpMultiply = 1.0f;
			_deadManager.Dead(impactForce, impactPoint, colliderPos, collider, deadAnimationType);
			_gameEffectManager.DeapplyAllGameEffects();
			rigidbody.useGravity = true;
			_stillInTurningLeftEvent = false;
		}

		public void Dead(EDeadAnimation deadAnimationType)
		{
			if (_deadManager.m_IsDead)
			{
				return;
			}

			_playerEnergy.EmptyEnergy();
			m_BaseSpeed = 0.1f;
			_jumpMultiply = 1.0f;
			rigidbody.useGravity = true;
			_deadManager.Dead(deadAnimationType);
			_gameEffectManager.DeapplyAllGameEffects();
			_stillInTurningLeftEvent = false;
		}
		/// <summary>
		/// Costs 25 energy, shakes the camera and raises PLAYER_HURT. If the player survives, a
		/// PassThroughEffect built with the player and wheel colliders is applied, which may refuse
		/// it.
		/// </summary>
		void Hurt(Collision collisionInfo)
		{
			// Spawn small hit particle effect.			
			PlayCollideParticleEffect(m_smashedHurtParticleEffectPrefab, collisionInfo);
			
			_playerEnergy.ConsumeEnergy(HURT_ENERGY_CONSUME);
			
			SendEvent(EMTBEventType.CAMERA_HEAVY_SHAKE_REQUEST);
			SendEvent(EMTBEventType.PLAYER_HURT);
			if (!_playerEnergy.IsRunOutOfEnergy())
			{
				GameEffect.PassThroughEffect passThroughEffect = new GameEffect.PassThroughEffect(m_PlayerCollider, 
				                                                                                  m_FrontWheelCollider,
				                                                                                  m_RearWheelCollider,
				                                                                                  m_fastForwardRenderer,
				                                                                                  1.0f, 
				                                                                                  null, this);
				// Spline following is turned back on directly on the controller and then through
				// the player method, which also marks the turn as LEFT.
				if (!_bikeController.m_splineFollowingEnabled)
				{
					_bikeController.EnableSplineFollowingMode(true);
					EnableSplineFollowingMode(true, InputTurnSplineDisabledEvent.ETurnType.LEFT);
				}
				ApplyGameEffect(passThroughEffect);
			}
		}
		
		/// <summary>
		/// Awake sets this to 3.
		/// </summary>
		public float	m_HeightCanPlayTrick
		{
			get; 
			set;
		}

		public enum EJunstionSelection
		{
			NONE,
			LEFT,
			RIGHT,
			FAIL,
		};

		public void AddBonusDistance(float distance)
		{
			_bonusDistance += distance;
		}
		/// <summary>
		/// For example, a total of 500 with a tutorial distance of 120 gives 380.
		/// </summary>
		public float	m_totalDistanceExcludeTutorialDistance
		{
			get { return m_totalDistance - _tutorialDistance; }               
		}

		public float	m_totalDistance
		{
			get { return _bikeController.m_totalRoadDistance+_bonusDistance; }               
		}
		
		/// <summary>
		/// Energy is restored before the dead manager revives, then spline following is turned back
		/// on with a non-left turn type.
		/// </summary>
		public void		Revive()
		{
			_playerEnergy.OnRevived();
			_deadManager.Revive();
			EnableSplineFollowingMode(true, InputTurnSplineDisabledEvent.ETurnType.INVALID);
		}

		/// <summary>
		/// Each helper is null-checked because Unity can call Reset on a MonoBehaviour in the
		/// editor before Awake or Start have created them. Only the two distance counters are
		/// cleared directly here.
		/// </summary>
		public void		Reset()
		{
			if (_deadManager!=null)
				_deadManager.Reset();
			
			if (_bikeController!=null)
				_bikeController.Reset();

			if (_gameEffectManager!=null)
				_gameEffectManager.Reset();

			if(_playerFocus != null)
			{
				_playerFocus.Reset();
			}

			if (_playerInputResponseTracker!=null)
				_playerInputResponseTracker.Reset();

			_bonusDistance = 0.0f;
			_tutorialDistance = 0.0f;
		}
		
		/// <summary>
		/// The controller starts at speed 0. Setting m_BaseSpeed afterwards makes the road speed
		/// equal to splineSpeed, since the modifier was just set to 1. During a tutorial the drain
		/// is halved (0.8 becomes 0.4 with a tireless value of 20) until OnTutorialEnd restores it.
		/// This needs SetTutorialManager to have been called.
		/// </summary>
		public void		StartOnRoad(RoadSpline roadSpline, float splineSpeed)
		{
			_bikeController.StartOnRoad(roadSpline, 0.0f);
			m_SpeedModifier = 1.0f;
			m_BaseSpeed = splineSpeed;
			
			if (_tutorialManager.m_isPlayingTutorial)
			{
				_playerEnergy.SetConsumeRatio(_energyConsumeRate*0.5f);
			}
			else
			{
				_playerEnergy.SetConsumeRatio(_energyConsumeRate);
			}
		}
		
		public void		SetNextRoad(RoadSpline nextRoad)
		{
			_bikeController.SetNextRoad(nextRoad);
		}
		
		public void		SwapRoad(RoadSpline nextRoad)
		{
			_bikeController.SwapRoad(nextRoad);
		}

		public void 		MoveOffSetX(EOffSetX direction)
		{
			float offsetSpeed = 0;
			if (direction == EOffSetX.LEFT)
			{
				// Lateral speed is a quarter of road speed, so a road speed of 16 gives -4 to the
				// left or +4 to the right. Any direction not listed leaves it at 0.
				offsetSpeed = -Mathf.Abs(_bikeController.m_RoadSpeed*OFFSET_SPEED_RATIO_TO_FORWARD_SPEED);
			}
			else if (direction == EOffSetX.RIGHT)
			{
				offsetSpeed = Mathf.Abs(_bikeController.m_RoadSpeed*OFFSET_SPEED_RATIO_TO_FORWARD_SPEED);
			}
			else if (direction == EOffSetX.NONE)
			{
				offsetSpeed = 0;			
			}
			MoveOffSetX(offsetSpeed);
		}
		
		public void		MoveOffSetX(float offsetSpeed)
		{
			// While a side-step is running, requested offset speeds are ignored and the step keeps
			// control.
			if (!_playerSideSteppingState.m_isStepping)
			{
				_bikeController.m_TargetOffSetSpeed = offsetSpeed;
			}		
		}
		
		public void		SideStepping(ESideStepDir dir)
		{
			_playerSideSteppingState.SideStep(dir);
		}
		
		public void		SideStepping(float targetOffset)
		{
			_playerSideSteppingState.SideStep(targetOffset);           
		}
		
		public void 		Jump()
		{						
			Jump(JUMP_HEIGHT);
		}
		
		/// <summary>
		/// Jumping is refused when the controller cannot jump or a trick area has disabled it.
		/// Otherwise the input response is timed and the height is scaled by _jumpMultiply, so 1.25
		/// stays 1.25 at the default multiplier.
		/// </summary>
		public void		Jump(float height)
		{
			if (!m_CanJump)
				return;
			
			_playerInputResponseTracker.StartTracking(EInputTrackType.JUMP);
			_bikeController.Jump(_jumpMultiply*height);
			SendEvent(EMTBEventType.JUMP);
		}
		
		/// <summary>
		/// Does nothing unless the bend state allows it. Otherwise it times the duck input and
		/// starts the bend.
		/// </summary>
		public void		Bend()
		{
			if (!_playerBendingState.m_canBending)
				return;
			
			_playerInputResponseTracker.StartTracking(EInputTrackType.DUCK);
			_playerBendingState.StartBend();
		}

		/// <summary>
		/// NONE sends nothing. FAIL under fast forward or fast start picks the side the bike leans
		/// toward past an offset ratio of ±0.1, or a random side near the centre. Otherwise it asks
		/// to turn off spline following, which pass-through safety ignores, and sends LEFT.
		/// </summary>
		public void		SelectJunction(EJunstionSelection junctionSelect)
		{
			switch(junctionSelect)
			{
				case EJunstionSelection.LEFT:
					SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
					break;
				case EJunstionSelection.RIGHT:
					SendEvent(EMTBEventType.JUNCTION_SELECT_RIGHT);
					break;
				case EJunstionSelection.FAIL:
					if (m_IsFastForward || m_IsFastStart)
					{
						if (m_OffsetSplineXRatio > 0.1f)
						{
							SendEvent(EMTBEventType.JUNCTION_SELECT_RIGHT);
						}
						else if (m_OffsetSplineXRatio < -0.1f)
						{
							SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
						}
						else
						{
							// UnityEngine.Random.value lies in [0, 1], so each side is chosen
							// about half the time.
							if (UnityEngine.Random.value > 0.5f)
							{
								SendEvent(EMTBEventType.JUNCTION_SELECT_RIGHT);
							}
							else
							{
								SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
							}
						}   
					}   
					else
					{
						EnableSplineFollowingMode(false, InputTurnSplineDisabledEvent.ETurnType.INVALID);
						SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
					}
					break;
			}
		}

		/// <summary>
		/// Gets the next available trick in trick sequence.
		/// </summary>
		/// <param name="availableTrick">Available tricks sequence.</param>
		public void	GetNextAvailableTrick(out List<ETrick> availableTrick)
		{                   
			_trickManager.GetNextAvailableTrick(out availableTrick);               
		}
		
		/// <summary>
		/// Determines whether this instance can play the specified trick type.
		/// </summary>
		/// <returns><c>true</c> if this instance can play trick the specified trick type; otherwise, <c>false</c>.</returns>
		/// <param name="trickType">Trick type.</param>
		public bool	CanPlayTrick(ETrick trickType)
		{
			bool bCanPlay;
			_trickManager.CanPlayTrick(trickType, out bCanPlay);
			return bCanPlay;
		}

		/// <summary>
		/// Plays the trick sequence.
		/// </summary>
		/// <param name="trickList">Trick list.</param>
		public void	PlayTrickSequence(List<ETrick> trickList)
		{
			// The trick list is copied, so the caller's list is not consumed. The count is
			// announced and the first trick starts at once.
			_trickLeftToPlay.Clear();
			for (int trickIndex = 0; trickIndex<trickList.Count; trickIndex++)
			{
				_trickLeftToPlay.Add(trickList[trickIndex]);
			}
			
			if (_trickLeftToPlay.Count>=0)
			{				
				SendEvent(EMTBEventType.TRICK_BONUS_SHOW_TEXT, _trickLeftToPlay.Count);
			}
			
			PlayNextTrickInList();
		}
		
		/// <summary>
		/// Each finished trick animation starts the next one in the queue. END_TRICK_EVENT is sent
		/// only once the queue is empty.
		/// </summary>
		void OnTrickAnimFinishedPlay()
		{
			if ( !PlayNextTrickInList())
			{        
				SendEvent(EMTBEventType.END_TRICK_EVENT);
			}
		}
		
		/// <summary>
		/// Plays the head of the queue, requests its bonus with the trick id and 1.0, and then
		/// removes it. Returns false when nothing is left.
		/// </summary>
		bool PlayNextTrickInList()
		{
			if (_trickLeftToPlay.Count>0)
			{
				PlayTrick(_trickLeftToPlay[0]);              
				SendEvent(EMTBEventType.TRICK_BONUS_REQUEST, (int)_trickLeftToPlay[0], 1.0f);
				_trickLeftToPlay.RemoveAt(0);
				return true;
			}
			return false;
		}
		
		public void	PlayTrick(ETrick trickType)
		{           
			_trickManager.PlayTrick(trickType);
		}
		
		public bool ApplyGameEffect(Fenrivel.BikePlayer.GameEffect.GameEffectBase gameEffect)
		{
			// The effect methods below forward to the effect manager. Applying passes this
			// GameObject along, and the manager's boolean result says whether the effect took
			// hold.
			return _gameEffectManager.ApplyGameEffect(gameEffect, gameObject);
		}
		
		public bool RefreshExistEffect(Fenrivel.BikePlayer.GameEffect.EGameEffectType type)
		{
			return _gameEffectManager.RefreshExistEffect(type);
		}
		
		public void DeapplyGameEffect(Fenrivel.BikePlayer.GameEffect.EGameEffectType type)
		{
			_gameEffectManager.DeapplyGameEffect(type);
		}
		
		public void DeapplyOneNegativeEffect()
		{
			_gameEffectManager.DeapplyFirstOccurenceNegativeEffect();
		}
		
		public bool CanApplyGameEffect(Fenrivel.BikePlayer.GameEffect.GameEffectBase gameEffect)
		{
			// The effect decides for itself, given this player and the manager's current effects.
			return gameEffect.CanApply(this, _gameEffectManager);
		}
		
		// Trick manager event.
		void OnTrickInputActivatedEvent()
		{
			_trickManager.OnTrickInputActivated();
		}

		public void	OnEnterTrickArea()
		{
			// Jumping stays blocked until OnEndTrickEvent.
			_disableJump = true;
		}

		void OnTutorialEnd()
		{
			_playerEnergy.SetConsumeRatio(_energyConsumeRate);
		}
		
		public void	OnJumpEvent()
		{
			// This path skips both m_CanJump and _jumpMultiply and always jumps with height 2.
			_bikeController.Jump(2.0f);
		}
		
		/// <summary>
		/// Landing is detected from the grounded state before the controller's physics step updates
		/// it.
		/// </summary>
		void FixedUpdate()
		{
			UpdateHeightFromGround();		
			_bikeController.FixedUpdate();	
		}

		/// <summary>
		/// The effect manager runs before the controller here. The tutorial distance tracks road
		/// distance only while a tutorial plays, then stays frozen.
		/// </summary>
		void LateUpdate()
		{
			_gameEffectManager.LateUpdate();
			_bikeController.LateUpdate();
			
			if (_tutorialManager!=null && _tutorialManager.m_isPlayingTutorial)
			{
				_tutorialDistance = _bikeController.m_totalRoadDistance;                        
			}		
		}

		public void SetTutorialManager(TutorialManager tutorialManager)
		{
			
			_tutorialManager = tutorialManager;
		}

		/// <summary>
		/// A new bend state is built on each call from _playerAnimation, which Start creates. That
		/// makes this valid only after Start, and it has to happen before the first Update that
		/// touches bending.
		/// </summary>
		public void SetLevelInfo(Fenrivel.Level.ILevelInfo levelInfo)
		{
			_levelInfo = levelInfo;
			_playerBendingState = new PlayerBendState(_playerAnimation, m_PlayerCollider, 0.5f, levelInfo);
			_bikeController.SetLevelInfo(levelInfo);
		}
		
		/// <summary>
		/// Spawns the effect at the first contact point, or at the prefab's own position when there
		/// are no contacts. It is destroyed after the particle system's duration, or after 1 second
		/// when the prefab has no ParticleSystem.
		/// </summary>
		void PlayCollideParticleEffect(GameObject particleEffectPrefab, Collision collisionInfo)
		{
			if (particleEffectPrefab!=null)
			{
				GameObject particleEffectObj = Instantiate(particleEffectPrefab) as GameObject;
				if (collisionInfo.contacts.Length >0)
				{
					particleEffectObj.transform.position = collisionInfo.contacts[0].point;
				}
				ParticleSystem smashedParticleSystem = particleEffectObj.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
				if (smashedParticleSystem)
				{
					Destroy(particleEffectObj, smashedParticleSystem.duration);
				}
				else
				{
					Destroy(particleEffectObj, 1.0f);
				}
			}
		}
	}
}
