/*
 * Runs the air-trick state machine for the player. OnBeginTrickEvent saves gravity, lowers it,
 * starts a short delay and leaves the manager in SLOW_AIR_TRICK. PlayTrick switches to PLAY_TRICK
 * when the animation component allows it. A landing reported after the delay restores gravity,
 * sends END_TRICK_EVENT and resets to REST. The follow-up table comes from the player's TrickInfo.
 * It lists candidate next tricks, and those are further filtered by whether the animation can play
 * a trick. Update must be called every frame to run the delay and slow-time counters.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.Trick
{
    public class TrickManager
    {
        private enum ETrickState
        {
            REST,
            WAIT_TO_BE_ACTIVATED,
            SLOW_AIR_TRICK,
            WAIT,
            PLAY_TRICK
        }
        /// <summary>
        /// Used as the length of the slow period when SlowAirTrick starts it.
        /// </summary>
        private const float SLOW_TIME_SCALE = 0.125f;

        /// <summary>
        /// Time left before OnPlayerLand may end the trick; Update counts it down and lets it go
        /// negative.
        /// </summary>
        private float _trickDelay;

        private Dictionary<ETrick, ETrick[]> _trickTable;
        private Player _player;
        private ETrick _currentTrick;
        private EventMonoBehavior _eventBehav;
        private GameManager _gameManager;
        private float _slowPeriodTime;
        private ETrickState _trickState;
        private List<ETrick> _currentAvailableTrick;
        private PlayerAnimation _playerAnim;
        private Vector3 _defaultGravity;
        
        public TrickManager(GameManager gameManager, Player player, PlayerAnimation playerAnim, EventMonoBehavior eventMonoBehaviour)
        {
            _gameManager = gameManager;
            _currentTrick = ETrick.NONE;
            _player = player;
            _playerAnim = playerAnim;
            _eventBehav = eventMonoBehaviour;

            TrickInfo trickInfo = _player.m_TrickInfoPrefab;
            var trickTable = trickInfo.m_trickTable;

            _slowPeriodTime = 0;
            _trickState = ETrickState.REST;
            _defaultGravity = Physics.gravity;
            if (trickTable != null)
            {
                //build a hash table data structure
                _trickTable = new Dictionary<ETrick, ETrick[]>();
                

                foreach (TrickInfo.KeyArrayETrickPair pair in trickTable)
                {
                    if (pair.m_NextAvailableTricks != null)
                    {
                        // The arrays are cloned, so the runtime table does not share arrays with
                        // the TrickInfo component's serialized data.
                        ETrick[] clonedNextAvailable = (ETrick[])pair.m_NextAvailableTricks.Clone();


                        _trickTable.Add(pair.m_Key, clonedNextAvailable);
                    }
                    else
                    {
                        // A key with no follow-ups is stored as null, and
                        // PrivateGetNextAvailableTrick turns that into an empty list.
                        _trickTable.Add(pair.m_Key, null);
                    }
                }
            }
        }

        private void Reset()
        {
            _currentTrick = ETrick.NONE;
            _slowPeriodTime = 0;
            _trickState = ETrickState.REST;
            // This restores the gravity saved at trick start, or at construction if no trick began.
            Physics.gravity = _defaultGravity;
        }

        public void OnTrickInputActivated()
        {
            _trickState = ETrickState.SLOW_AIR_TRICK;
            
        }

        public void OnBeginTrickEvent()
        {
            // Gravity is saved before it is overridden, so Reset and OnPlayerLand can restore it.
            _defaultGravity = Physics.gravity;
            Physics.gravity = new Vector3(0, -2.0f, 0);
            // Landings within about 0.25 s of Update time are ignored, so a trick is not ended
            // right after it begins.
            _trickDelay = 0.25f;
            _gameManager.OnPlayTrickAnimation();
            _trickState = ETrickState.WAIT_TO_BE_ACTIVATED;
            // The state passes straight from WAIT_TO_BE_ACTIVATED to SLOW_AIR_TRICK in the same
            // call.
            OnTrickInputActivated();
        }

        public bool OnTryToEndTrickEvent()
        {
            if (_trickState == ETrickState.WAIT_TO_BE_ACTIVATED)
            {
                return true;
            }
            return false;
        }

        public bool IsDuringTrick()
        {
            return _trickState != ETrickState.REST;
        }

        public void OnPlayerLand()
        {
            // REST is excluded, so a landing outside a trick does nothing.
            if(_trickDelay<0)
            {
                if (_trickState == ETrickState.PLAY_TRICK ||
                    _trickState == ETrickState.WAIT_TO_BE_ACTIVATED ||
                    _trickState == ETrickState.SLOW_AIR_TRICK)
                {
                    Physics.gravity = _defaultGravity;
                    EndTrickEvent();
                }
            }
        }

        /// <summary>
        /// Resets without sending END_TRICK_EVENT; EndTrickEvent sends the event first and then
        /// resets.
        /// </summary>
        public void OnEndTrickEvent()
        {
            Reset();
        }

        public void EndTrickEvent()
        {
            _eventBehav.SendEvent(EMTBEventType.END_TRICK_EVENT);
            Reset();
        }

        public void PlayTrick(ETrick trick)
        {
            bool can;
            // The result depends only on whether the player animation can start a trick; the trick
            // value itself is not checked.
            CanPlayTrick(trick, out can);
            if (can)
            {
                _eventBehav.SendEvent(EMTBEventType.PLAY_TRICK, (int)trick);
                _trickState = ETrickState.PLAY_TRICK;
                _currentTrick = trick;
                _gameManager.OnPlayTrickAnimation();
            }
        }

        public void GetNextAvailableTrick(out List<ETrick> availableTrick)
        {
            // Candidates exist only in the slow air phase; in every other state the caller gets
            // null.
            if (_trickState != ETrickState.SLOW_AIR_TRICK)
            {
                availableTrick = null;
                return;
            }

            PrivateGetNextAvailableTrick(out availableTrick);
        }

        private void PrivateGetNextAvailableTrick(out List<ETrick> availableTrick)
        {
            ETrick[] trickArray;
            // TryGetValue leaves trickArray null when the current trick has no entry, which
            // produces an empty list.
            _trickTable.TryGetValue(_currentTrick, out trickArray);

            if (_currentAvailableTrick == null)
            {
                    _currentAvailableTrick = new List<ETrick>();
            }
            // The same list instance is returned on each call and cleared on the next one, so
            // callers that keep results must copy them.
            _currentAvailableTrick.Clear();

            if (trickArray != null)
            {
                foreach (ETrick trick in trickArray)
                {

                    bool canPlayTrick;
                    PrivateCanPlayTrick(trick, out canPlayTrick);
                    if(canPlayTrick)
                    {
                        _currentAvailableTrick.Add(trick);
                    }
                }
            }
            availableTrick = _currentAvailableTrick;
        }

        private bool IsNextTrick(ETrick trick)
        {
            // The indexer throws KeyNotFoundException when the current trick has no table entry.
            var possibleTrick = _trickTable[_currentTrick];
            foreach(ETrick pTrick in possibleTrick)
            {
                if (pTrick == trick)
                {
                    return true;
                }
            }
            return false;            
        }

        private void CanPlayTrick(out bool can)
        {
            can = _playerAnim.CanPlayTrickAnim();
        }

        private void PrivateCanPlayTrick(ETrick trick, out bool toReturn)
        {
            toReturn = false;
            CanPlayTrick(out toReturn);
        }
        
        public void CanPlayTrick(ETrick trick, out bool toReturn)
        {
            toReturn = false;
            PrivateCanPlayTrick(trick, out toReturn);
        }

        private void SlowAirTrick()
        {
            _slowPeriodTime = SLOW_TIME_SCALE;
            _trickState = ETrickState.SLOW_AIR_TRICK;
        }

        private void UpdateTrickState()
        {
            if (_trickState == ETrickState.PLAY_TRICK)
            {
                if (_playerAnim.IsPlayingTrickAnim())
                {
                    if (_playerAnim.m_currentAnimState.normalizedTime > 0.8f)
                    {
                    }
                }
            }
        }

        private void UpdateSlow()
        {
            if (_trickState == ETrickState.SLOW_AIR_TRICK ||
                _trickState == ETrickState.WAIT_TO_BE_ACTIVATED)
            {
                if (_slowPeriodTime > 0.0f)
                {
                    // Dividing by timeScale counts down in real time; at scale 0.125, a 0.002 s
                    // scaled frame removes 0.016 s. The zero check avoids dividing during a pause.
                    if (Time.timeScale != 0)
                    {
                        _slowPeriodTime -= Time.deltaTime / Time.timeScale;
                    }
                }
            }
        }


        public void Update()
        {
            // _trickDelay is reduced before the state updates, so a landing reported later in the
            // same frame sees the new value.
            _trickDelay -= Time.deltaTime;
            UpdateTrickState();
            UpdateSlow();
        }
    }
}
