/*
 * Drives the rider's Animator each frame from the bike's physics state. Events registered in the
 * constructor (death, jump, landing, hurt, trick) only raise bool or int parameters, and OnHurt
 * also records a timestamp. Update then reads the layer-0 and layer-3 states and clears those
 * one-shot parameters once the animator has reached the matching state. After that it sets wheel
 * spin, drive-train speed, shake weight, lean, steering, attack position, resume, stand-pedal and
 * ducking in a fixed order. Wheel speed, lean and steering ease toward their targets at rate 4 per
 * second. The owner must call Update once per frame, or raised triggers are never cleared.
 */
using UnityEngine;
using Fenrivel.Level;
using Fenrivel.Events.Trigger;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer
{
    public class PlayerAnimation
    {

        /// <summary>
        /// Indices passed to SetLayerWeight. The trick layer is read directly as layer 3 in Update
        /// and has no entry here.
        /// </summary>
        private enum ELayer
        {
            DEFAULT = 0,
            STEER = 1,
            SHAKE = 2,
        }

        private Animator _playerAnimator;
        private AnimationClip _driveTrainAnimation;
        private Transform _frontWheel;
        private Transform _rearWheel;
        private Player _player;
        private Transform _transform;
        /// <summary>
        /// Turns wheel spin in degrees per second into a drive-train amount. For a clip 2 seconds
        /// long it is 0.5 * 2 / 360 = 1/360.
        /// </summary>
        private float _driveTrainRatio;
        
        #region Animator Parameter
        
        /// <summary>
        /// Hashes are computed once in the constructor. Names with a layer prefix, such as "Base
        /// Layer.Jump", are compared with a state's nameHash, and the plain names address animator
        /// parameters.
        /// </summary>
        private readonly int _driveTrainHash;

        // Fall State Parameter Hash
        private readonly int _fallBoolHash;
        private readonly int _fallStateHash;

        // Jump State Parameter Hash
        private readonly int _jumpBoolHash;
        private readonly int _jumpStateHash;

        // Land State Parameter Hash
        private readonly int _landBoolHash;
        private readonly int _landStateHash;

        private readonly int _inAirBoolHash;
        private readonly int _airborneStateHash;

        // Duck State Parameter Hash
        private readonly int _duckBoolHash;

        // Trick State Parameter Hash
        private readonly int _trickIntHash;
        private readonly int _trickIdleStateHash;

        // Lean Parameter Hash
        private readonly int _leanFloatHash;
        private readonly int _noLeanHash;

        // Steer Parameter Hash
        private readonly int _steerHash;

        // Resume Parameter Hash
        private readonly int _resumeBoolHash;

        // Status
        private readonly int _normalPedalStateHash;

        private readonly int _noSteerBoolHash;
        private readonly int _attackPositionBoolHash;

        // Standpedal & Lean back
        private readonly int _standPedalBoolHash;
        private readonly int _leanStateHash;

        // Hurt hash
        private readonly int _hurtHash;
        #endregion

        #region Runtime Variable

        /// <summary>
        /// Whether the trick layer was out of Idle on the previous Update, used to detect the frame
        /// it returns to Idle.
        /// </summary>
        private bool _prevPlayingTrickAnim;
        private AnimatorStateInfo _currentState;
        private AnimatorStateInfo _trickState;

        #region Wheel And DriveTrain
        /// <summary>
        /// Target and eased wheel angular velocity, both in degrees per second, recomputed in
        /// UpdateAngularVelocity.
        /// </summary>
        private float _tragetAngularVelocity;
        private float _currentAngularVelocity;
        #endregion

        #region Steering
        /// <summary>
        /// Eased steering value written to the Steer parameter each frame.
        /// </summary>
        private float _currentSteering;
        private float _currentShaking;
        /// <summary>
        /// Chosen anew each frame in UpdateLeanAndSteeringAnim and clamped to -1..1 before easing.
        /// </summary>
        private float _targetSteering;
        #endregion

        /// <summary>
        /// Current lean value, it will reach to target lean value over the time
        /// </summary>
        private float _targetLean;

        /// <summary>
        /// Overwritten each frame with the current centripetal acceleration; only OnGUI reads it.
        /// </summary>
        private float _prevCentripetalAcc;

        #endregion

        #region Event Handler
        private EventMonoBehavior _eventMonoBehav;
        #endregion

        #region Cache
        private PlayerFocus _playerFocus;
        #endregion

        /// <summary>
        /// Latch carried between frames by UpdateAttackPosTillLean.
        /// </summary>
        private bool _attackPosUntillLean = false;

        /// <summary>
        /// 上次受傷的時間(realtimeSinceStartup)
        /// </summary>
        private float _lastHurtTimeStamp;

        /// <summary>
        /// The drive-train clip must be set on the player, because its length is read here to
        /// compute _driveTrainRatio. Both the steer and shake layers start at full weight; shake is
        /// then replaced every frame from wheel speed.
        /// </summary>
        public PlayerAnimation(Player player, Transform aliveAnimationRoot, Transform deadAnimation, SkinnedMeshRenderer[] aliveSkinMeshRenderers, EventMonoBehavior eventMonoBehaviour, PlayerFocus playerFocus)
        {
            _playerFocus = playerFocus;

            _player = player;
			_playerAnimator = _player.m_PlayerAnimator;
            _driveTrainAnimation = _player.m_DriveTrainAnimation;
            _frontWheel = _player.m_FrontWheel;
            _rearWheel = _player.m_RearWheel;

            _eventMonoBehav = eventMonoBehaviour;
            // These handlers only set parameters. ResetAnimatorParameter and
            // ResetTrickAnimatorParameter switch them back off after the animator has entered the
            // target state.
            _eventMonoBehav.RegisterCallBackForEvent(Dead, EMTBEventType.BIKE_DEAD);
            _eventMonoBehav.RegisterCallBackForEvent(Jump, EMTBEventType.JUMP);
            _eventMonoBehav.RegisterCallBackForEvent(Landing, EMTBEventType.BIKE_LAND);
            _eventMonoBehav.RegisterCallBackForEvent(OnHurt, EMTBEventType.PLAYER_HURT);
            _eventMonoBehav.RegisterCallBackForIntEvent(PlayTrick, EMTBEventType.PLAY_TRICK);

            _prevPlayingTrickAnim = false;

            _transform = _player.transform;
            _driveTrainRatio = 0.5f * _driveTrainAnimation.length / 360f;

            _driveTrainHash = Animator.StringToHash("DriveTrain");

            _fallBoolHash = Animator.StringToHash("Fall");
            _jumpBoolHash = Animator.StringToHash("Jump");
            _jumpStateHash = Animator.StringToHash("Base Layer.Jump");
            _fallStateHash = Animator.StringToHash("Base Layer.Fall");
            _landBoolHash = Animator.StringToHash("Land");
            _landStateHash = Animator.StringToHash("Base Layer.Land");
            _airborneStateHash = Animator.StringToHash("Base Layer.Airborne");
            _inAirBoolHash = Animator.StringToHash("InAir");

            _trickIntHash = Animator.StringToHash("PlayTrick");
            _trickIdleStateHash = Animator.StringToHash("TrickLayer.Idle");

            _normalPedalStateHash = Animator.StringToHash("PedalState.NormalPedal");
            _attackPositionBoolHash = Animator.StringToHash("AttackPosition");

            _duckBoolHash = Animator.StringToHash("Ducking");

            _standPedalBoolHash = Animator.StringToHash("StandPedal");
            _leanStateHash = Animator.StringToHash("PedalState.Lean");

            _leanFloatHash = Animator.StringToHash("Lean");
            _noLeanHash = Animator.StringToHash("NoLean");

            _steerHash = Animator.StringToHash("Steer");
            _resumeBoolHash = Animator.StringToHash("Resume");
            _noSteerBoolHash = Animator.StringToHash("NoSteer");

            _hurtHash = Animator.StringToHash("Hurt");

            SetLayerWeight(ELayer.STEER, 1f);
            SetLayerWeight(ELayer.SHAKE, 1f);
        }

		/// <summary>
		/// Layer-0 state captured by the latest Update; it holds a default value until Update has
		/// run once.
		/// </summary>
		public AnimatorStateInfo m_currentAnimState
		{
			get
			{
				return _currentState;
			}
		}

        private void SetLayerWeight(ELayer layer, float weight)
        {
            _playerAnimator.SetLayerWeight((int)layer, weight);
        }

        /// <summary>
        /// 受攻擊時的動畫
        /// </summary>
        private void OnHurt()
        {
            _playerAnimator.SetBool(_hurtHash, true);
            // realtimeSinceStartup ignores timeScale, so the 0.5-second hurt window in UpdateHurt
            // runs in real time even during slow motion.
            _lastHurtTimeStamp = Time.realtimeSinceStartup;
        }

        private void Dead()
        {
            _playerAnimator.SetBool(_fallBoolHash, true);
        }

        private void Jump()
        {
            _playerAnimator.SetBool(_jumpBoolHash, true);
        }

        private void Landing()
        {
            _playerAnimator.SetBool(_landBoolHash, true);
        }

        public bool IsPlayingTrickAnim()
        {
            // Uses the trick state captured in the latest Update; any trick-layer state other than
            // TrickLayer.Idle counts as playing.
            return _trickState.nameHash != _trickIdleStateHash;
        }

        public bool m_canPlayDuckingAnim
        {
            get
            {
                return true;
            }
        }

        public bool CanPlayTrickAnim()
        {
            return true;
        }

        private void PlayTrick(int trickNumber)
        {
            if (CanPlayTrickAnim())
            {
                // The number stays set until ResetTrickAnimatorParameter sees the trick layer out
                // of Idle and writes 0, so a request persists until the animator acts on it.
                _playerAnimator.SetInteger(_trickIntHash, trickNumber);
            }
        }

        private void ResetTrickAnimatorParameter(AnimatorStateInfo trickState)
        {
            bool isPlayingTrickAnim = IsPlayingTrickAnim();
            int currentTrickNumber = _playerAnimator.GetInteger(_trickIntHash);
            // Clearing the number while the trick plays means it is no longer set when the layer
            // returns to Idle.
            if (isPlayingTrickAnim && currentTrickNumber > 0)
            {
                _playerAnimator.SetInteger(_trickIntHash, 0);
            }

            // Falling edge: the finished event is sent once, on the first Update where the layer
            // is back in Idle after having played.
            if (!isPlayingTrickAnim && _prevPlayingTrickAnim)
            {
                _eventMonoBehav.SendEvent(EMTBEventType.TICK_ANIM_FINISHED);
            }

            _prevPlayingTrickAnim = IsPlayingTrickAnim();
        }

        /// <summary>
        /// Each one-shot bool is turned off while layer 0 is in the state it leads to, for example
        /// Fall while in Base Layer.Fall and InAir while in Airborne. Resume is cleared in every
        /// state except Fall, so it can only stay raised during Fall.
        /// </summary>
        private void ResetAnimatorParameter(AnimatorStateInfo currentState)
        {
            if (currentState.nameHash == _fallStateHash)
            {
                _playerAnimator.SetBool(_fallBoolHash, false);
            }

            if (currentState.nameHash == _jumpStateHash || currentState.nameHash == _inAirBoolHash)
            {
                _playerAnimator.SetBool(_jumpBoolHash, false);
            }

            // Land is cleared only while in the Land state and not grounded.
            if (currentState.nameHash == _landStateHash && !_player.m_IsGrounded)
            {
                _playerAnimator.SetBool(_landBoolHash, false);
            }

            if (currentState.nameHash == _airborneStateHash)
            {
                _playerAnimator.SetBool(_inAirBoolHash, false);
            }

            if (currentState.nameHash != _fallStateHash)
            {
                _playerAnimator.SetBool(_resumeBoolHash, false);
            }
        }

        /// <summary>
        /// Hurt stays raised for at least 0.5 s of real time after the latest hit. For a hit at
        /// 10.0 it is cleared on the first Update at or after 10.5, and a new hit restarts the
        /// window.
        /// </summary>
        private void UpdateHurt()
        {
            // 受傷動畫時間到停止
            if (_lastHurtTimeStamp + 0.5f <= Time.realtimeSinceStartup)
            {
                _playerAnimator.SetBool(_hurtHash, false);
			}
        }

        private void UpdateAngularVelocity()
        {
            Vector3 worldVelocity = _player.m_worldVelocity;
            // Rolling speed is the forward component of world velocity divided by wheel radius,
            // converted to degrees. For example, 10 m/s on a 0.35 radius gives about 1637 degrees
            // per second, and reversing gives a negative value.
            _tragetAngularVelocity = Mathf.Rad2Deg * Vector3.Dot(worldVelocity, _transform.forward) / _player.m_wheelRadius;

            if (!_player.m_IsGrounded)
            {
                // Airborne halves the target, and the not-moving check below overrides that with
                // 0.
                _tragetAngularVelocity *= 0.5f;
            }

            if (!_player.m_isMoving)
            {
                _tragetAngularVelocity = 0f;
            }

            // Moves a 4 * deltaTime fraction of the remaining gap each frame, so the wheels spin
            // up and down smoothly instead of jumping.
            _currentAngularVelocity = Mathf.Lerp(_currentAngularVelocity, _tragetAngularVelocity, 4f * Time.deltaTime);
        }

        private float GetDriveTrain(float currentAngularVelocity)
        {
            // With a ratio of 1/360, 720 degrees per second gives 720 / 360 * 0.25 = 0.5. Speeds
            // of 1440 and above clamp to 1, and negative speeds clamp to 0.
            return Mathf.Clamp01(currentAngularVelocity * _driveTrainRatio * 0.25f);
        }

        private void UpdateShaking(float currentAngularVelocity)
        {
            // A drive-train amount of 0.3 already yields full shake. For example 0.5 gives 1.667,
            // which is capped at 1, and values under 0.01 drop to 0.
            float shaking = GetDriveTrain(currentAngularVelocity) * 10f/3f;
            if (shaking < 0.01f)
            {
                shaking = 0f;
            }
            else if (shaking > 1f)
            {
                shaking = 1f;
            }

            SetLayerWeight(ELayer.SHAKE, shaking);
        }

        private void UpdateWheelAndDriveTrain(float currentAngularVelocity)
        {
            // This frame's angle is speed times deltaTime, applied to both wheels about their
            // local X axis.
            float rotationDegree = currentAngularVelocity * Time.deltaTime;
            _frontWheel.Rotate(new Vector3(rotationDegree, 0f, 0f));
            _rearWheel.Rotate(new Vector3(rotationDegree, 0f, 0f));

            // DriveTrain therefore ranges from 0 to 1.75.
            _playerAnimator.SetFloat(_driveTrainHash, 1.75f * GetDriveTrain(currentAngularVelocity));
        }

        private void UpdateInAirAnimation(AnimatorStateInfo currentState)
        {
            if (!_player.m_IsGrounded)
            {
                // Runs after ResetAnimatorParameter in the same frame, so this value overrides any
                // clearing done there.
                _playerAnimator.SetBool(_inAirBoolHash, true);
            }
            else
            {
                _playerAnimator.SetBool(_inAirBoolHash, false);
            }
        }

        private void UpdateLandingAnimation(AnimatorStateInfo currentState)
        {
            if (currentState.nameHash != _airborneStateHash || !_player.m_IsGrounded)
            {
                if (currentState.nameHash == _jumpStateHash && _player.m_IsGrounded)
                {
                }
            }
        }

        /// <summary>
        /// anim state.
        /// </summary>
        /// <param name="currentState">Anim state.</param>
        private void UpdateLeanAndSteeringAnim(AnimatorStateInfo currentState)
        {

            /// Check whether player anim is at nolean mode
            if (_player.m_CurrentLeanDegree < -10f && _player.m_IsTurning)
            {
                // The sign is inverted: a lean below -10 degrees while turning eases Lean toward
                // +1, and a lean above +10 eases it toward -1. Otherwise Lean eases toward 0, and
                // NoLean keeps its previous value until Lean is within ±0.1.
                _targetLean = Mathf.Lerp(_targetLean, 1f, 4f * Time.deltaTime);
                _playerAnimator.SetBool(_noLeanHash, false);
            }
            else if (_player.m_CurrentLeanDegree > 10f && _player.m_IsTurning)
            {
                _targetLean = Mathf.Lerp(_targetLean, -1f, 4f * Time.deltaTime);
                _playerAnimator.SetBool(_noLeanHash, false);
            }
            else
            {
                _targetLean = Mathf.Lerp(_targetLean, 0f, 4f * Time.deltaTime);
                if (_targetLean >= -0.1f && _targetLean <= 0.1f)
                {
                    _playerAnimator.SetBool(_noLeanHash, true);
                }
            }

            _prevCentripetalAcc = _player.m_CentripetalAccelation;

            _playerAnimator.SetFloat(_leanFloatHash, _targetLean);

            // Steering Part
            float absCentripetalAcc = Mathf.Abs(_player.m_CentripetalAccelation);
            // Hard turns steer toward the turn's side, reduced by how far the rider leans. A lean
            // of 15 of a maximum 30 gives a ratio of 0.5 and steering ±0.75, and full lean gives
            // 0. Below that threshold, lateral offset steers ±0.8 unless at the road edge.
            if (absCentripetalAcc > 4f)
            {
                float leanRatio = _player.m_CurrentLeanDegree / _player.m_MaxLeanDegree;
                _targetSteering = Mathf.Sign(_player.m_CentripetalAccelation) * (1f - leanRatio * leanRatio);
            }
            else if (_player.m_isMovingOffsetLeft && !_player.m_isAtRoadEdge)
            {
                _targetSteering = -0.8f;
            }
            else if (_player.m_isMovingOffsetRight && !_player.m_isAtRoadEdge)
            {
                _targetSteering = 0.8f;
            }
            else
            {
                _targetSteering = 0f;
            }

            // Steering target is forced to 0 whenever the layer-0 state is anything other than
            // PedalState.NormalPedal.
            if (_currentState.nameHash != _normalPedalStateHash)
            {
                _targetSteering = 0f;
            }

            _targetSteering = Mathf.Clamp(_targetSteering, -1f, 1f);
            _currentSteering = Mathf.Lerp(_currentSteering, _targetSteering, 4f * Time.deltaTime);

            // Lerp never lands exactly on the target, so the value snaps within 0.01; without the
            // snap, the NoSteer equality test below could not succeed.
            if (Mathf.Abs(_currentSteering - _targetSteering) < 0.01f)
            {
                _currentSteering = _targetSteering;
            }

            // NoSteer is raised only once the target is 0 and steering has settled exactly there.
            if (_targetSteering == 0f && _currentSteering == _targetSteering)
            {
                _playerAnimator.SetBool(_noSteerBoolHash, true);
            }
            else
            {
                _playerAnimator.SetBool(_noSteerBoolHash, false);
            }

            _playerAnimator.SetFloat(_steerHash, _currentSteering);
        }

        /// <summary>
        /// fall state.
        /// </summary>
        /// <param name="currentState">Anim state.</param>
        private void UpdateResume(AnimatorStateInfo currentState)
        {
            // Resume goes up while moving in Fall; ResetAnimatorParameter drops it once the state
            // leaves Fall.
            if (_player.m_isMoving && currentState.nameHash == _fallStateHash)
            {
                _playerAnimator.SetBool(_resumeBoolHash, true);
            }
        }

		/// <summary>
		/// Is the obstacle in attack range position.
		/// </summary>
		/// <param name="oi">Oi.</param>
		private bool IsObstacleInAttackRangPos(ObstacleInfo oi)
		{
			if (oi != null) 
			{
				// Squared distances are compared so no square root is taken; a null obstacle
				// counts as out of range.
				return (oi.m_position - _transform.position).sqrMagnitude <= oi.m_sqrPlayAttackPosRange;
			}

            return false;
		}

        /// <summary>
        /// Is the event in attack range position.
        /// </summary>
        /// <param name="teb">Teb.</param>
        private bool IsTriggerEventInAttackRangPos(TriggerEventBehaviour teb)
        {
            if (teb != null)
            {
                // Exact type tests, so subclasses do not match. 225 and 100 are squared distances,
                // meaning 15 and 10 units.
                if(teb.GetType() == typeof(InputTurnSplineDisabledEvent) && (teb.m_position - _transform.position).sqrMagnitude <= 225f)
                {
                    return true;
                }
                if(teb.GetType() == typeof(TrickEvent) && (teb.m_position - _transform.position).sqrMagnitude <= 100f)
                {
                    return true;
                }
            }

            return false;
        }

	    private bool UpdateAttackPosTillLean(AnimatorStateInfo currentState, TriggerEventBehaviour focus, TriggerEventBehaviour lastFocus)
	    {
	        // && binds tighter than ||. The latch turns on when the focused event is an
	        // InputTurnSplineDisabledEvent within 15 units. It stays on while the last focused
	        // event has that type and layer 0 is not in PedalState.Lean. focus.GetType() is
	        // reached only after the range test succeeded, which requires a non-null focus.
	        _attackPosUntillLean = IsTriggerEventInAttackRangPos(focus) && focus.GetType() == typeof(InputTurnSplineDisabledEvent) || 
                                    _attackPosUntillLean && lastFocus != null && lastFocus.GetType() == typeof(InputTurnSplineDisabledEvent) && currentState.nameHash != _leanStateHash;

	        return _attackPosUntillLean;
	    }

        private void UpdateAttackPosition(AnimatorStateInfo currentState)
        {
            // The latch update is placed first so short-circuiting never skips it; it is
            // re-evaluated every frame even when another condition holds.
            bool isInAttackPos = UpdateAttackPosTillLean(currentState, _playerFocus.m_focusTriggerEvent, _playerFocus.m_lastFocusTriggerEvent) ||
                                    IsObstacleInAttackRangPos(_playerFocus.m_focusAttackPosObstacle) || 
                                    IsTriggerEventInAttackRangPos(_playerFocus.m_focusTriggerEvent);
            
            _playerAnimator.SetBool(_attackPositionBoolHash, isInAttackPos);
        }

        public void UpdateBend()
        {
            if(_player.m_IsBending)
            {
                _playerAnimator.SetBool(_duckBoolHash, true);
            }
            else
            {
                _playerAnimator.SetBool(_duckBoolHash, false);
            }
        }

        public void UpdateStandPedalAndLeanBack()
        {
            _playerAnimator.SetBool(_standPedalBoolHash, _player.m_climbHill);
        }

        /// <summary>
        /// Parameters are reset before new values are written, and angular velocity is updated
        /// before the wheel and shake steps read it.
        /// </summary>
        public void Update()
        {
            // Get current animator state
            _currentState = _playerAnimator.GetCurrentAnimatorStateInfo(0);

            // Get Trick Layer Animator State
            _trickState = _playerAnimator.GetCurrentAnimatorStateInfo(3);

            UpdateHurt();

            // Clears one-shot triggers already consumed by the animator before this frame's
            // updates.
            ResetAnimatorParameter(_currentState);
            ResetTrickAnimatorParameter(_trickState);

            UpdateAngularVelocity();
            UpdateInAirAnimation(_currentState);
            UpdateLandingAnimation(_currentState);
            UpdateWheelAndDriveTrain(_currentAngularVelocity);
            UpdateShaking(_currentAngularVelocity);
            UpdateLeanAndSteeringAnim(_currentState);
            UpdateAttackPosition(_currentState);
            UpdateResume(_currentState);
            UpdateStandPedalAndLeanBack();
            UpdateBend();
        }

        #region Debug Code

        public void OnGUI()
        {
            GUI.color = Color.magenta;
            // The label says Decrease or Increase from the sign of the stored centripetal value
            // only.
            GUILayout.Label(string.Format("Current Centripetal : {0}\nPrevious Centripetal : {1}\n Centripetal {2}",
                _player.m_CentripetalAccelation,
                _prevCentripetalAcc,
                _prevCentripetalAcc < 0 ? "Decrease" : "Increase")
            );
            GUI.color = Color.white;
        }

        #endregion
    }
}
