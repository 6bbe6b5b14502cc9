/*
 * Measures how long and how far the player travels between pressing jump or duck in front of a
 * deadly obstacle and either passing it or dying, and sends the figures as PASS or NOT_PASS
 * analytics design events. StartTracking records the starting time and distance. Losing focus on
 * the obstacle counts as passing and the death event counts as failing; either result sends what
 * is being tracked and ends the tracking.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer
{
    public class PlayerInputResponseTracker
    {
        public PlayerInputResponseTracker(Player player, PlayerFocus playerFocus, PlayerDeadManager playerDeadManager, IGameInformation gameInfo, float playerCapsuleRadius)
        {
            _duckStartTacking = false;
            _jumpStartTracking = false;
            _player = player;
            playerDeadManager.me_OnDead += OnDead;
            playerFocus.me_onLostFocusObstacle += OnLostFocusObstacle;
            _gameInfo = gameInfo;
            _playerFocus = playerFocus;
            // A jump-bridge counts as passed unless the player has dropped more than one capsule
            // radius below the height recorded at jump start. The float.MinValue start value makes
            // the height test pass before any jump has been recorded.
            _belowBridgeThreshold = -playerCapsuleRadius;
            _groundPosY = float.MinValue;
        }

        float _jumpStartDistance;
        float _jumpStartTime;
        bool _jumpStartTracking;
        ObstacleInfo _jumpObstacleInfo;
        readonly float _belowBridgeThreshold;
        float _groundPosY;

        float _duckStartDistance;
        float _duckStartTime;
        bool _duckStartTacking;

        Player _player;
        IGameInformation _gameInfo;
        PlayerFocus _playerFocus;

        /// <summary>
        /// Ignored outside the RUN state, and unless the focused obstacle's death reason is JUMP,
        /// DUCK or JUMP_BRIDGE. A repeated call restarts the clock and distance. Only a jump stores
        /// the obstacle and the ground height used later by the bridge check.
        /// </summary>
        public void StartTracking(EInputTrackType trackType)
        {
            ObstacleInfo focusedObstacle = _playerFocus.m_focusObstacle;
            if (_gameInfo.m_gameManagerState == GameManager.EState.RUN && focusedObstacle != null)
            {
                if (focusedObstacle.m_dieReason == EDieReason.JUMP || focusedObstacle.m_dieReason == EDieReason.DUCK || focusedObstacle.m_dieReason == EDieReason.JUMP_BRIDGE)
                {
                    if (trackType == EInputTrackType.JUMP)
                    {
                        _jumpStartTracking = true;
                        _jumpStartDistance = _player.m_totalDistance;
                        _jumpStartTime = Time.time;
                        _jumpObstacleInfo = focusedObstacle;
                        _groundPosY = _player.m_position.y;
                    }
                    else if (trackType == EInputTrackType.DUCK)
                    {
                        _duckStartTacking = true;
                        _duckStartDistance = _player.m_totalDistance;
                        _duckStartTime = Time.time;
                    }
                }
            }
        }

        public void Reset()
        {
            _duckStartTacking = false;
            _jumpStartTracking = false;
        }

        void OnDead()
        {
            // _jumpObstacleInfo is not cleared after sending, so this fires when the last jump
            // targeted a bridge and that jump's tracking had already ended before the death.
            if(_jumpObstacleInfo != null && _jumpObstacleInfo.m_dieReason == EDieReason.JUMP_BRIDGE && _jumpStartTracking == false)
            {
                GA.API.Error.NewEvent(GA_Error.SeverityType.error,"Wrong Tracking Jumpbridge Input Response.We send input response to analytics that player pass jump bridge but player actually die on jump bridge.");
            }

            SendAnalytics(false);
        }

        void OnLostFocusObstacle(ObstacleInfo lostFocus, ObstacleInfo newFocus)
        {
            if(lostFocus != null)
            {
                // Worked bridge case: a radius of 0.5 gives a threshold of -0.5. With the jump
                // started at y 2, a player at y 1.6 gives -0.4 and counts as passed, while y 1.4
                // gives -0.6 and sends nothing.
                if (lostFocus.m_dieReason == EDieReason.JUMP || 
                    lostFocus.m_dieReason == EDieReason.DUCK ||
                    (lostFocus.m_dieReason == EDieReason.JUMP_BRIDGE && _player.m_position.y - _groundPosY > _belowBridgeThreshold)) 
                {
                    SendAnalytics(true);
                }
            }
        }

        /// <summary>
        /// Sends time and distance since the matching start; for example, a jump started at time 10
        /// and distance 100 and reported at 10.8 and 112 gives 0.8 and 12. Both flags are cleared
        /// afterwards, so each started action is reported at most once.
        /// </summary>
        void SendAnalytics(bool pass)
        {
            string suffixTypeName = pass? "PASS":"NOT_PASS";
            if (_jumpStartTracking)
            {
                if (_jumpObstacleInfo.m_dieReason == EDieReason.JUMP_BRIDGE)
                {
                    GA.API.Design.NewEvent("ActionTime:JumpBridge:" + suffixTypeName, Time.time - _jumpStartTime);
                    GA.API.Design.NewEvent("ActionDistance:JumpBridge:" + suffixTypeName, _player.m_totalDistance - _jumpStartDistance);
                }
                else
                {
                    GA.API.Design.NewEvent("ActionTime:Jump:" + suffixTypeName, Time.time - _jumpStartTime);
                    GA.API.Design.NewEvent("ActionDistance:Jump:" + suffixTypeName, _player.m_totalDistance - _jumpStartDistance);
                }
            }

            if (_duckStartTacking)
            {
                GA.API.Design.NewEvent("ActionTime:Duck:" + suffixTypeName, Time.time - _duckStartTime);
                GA.API.Design.NewEvent("ActionDistance:Duck:" + suffixTypeName, _player.m_totalDistance - _duckStartDistance);
            }

            _jumpStartTracking = false;
            _duckStartTacking = false;
        }
    }
}
