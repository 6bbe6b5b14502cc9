/*
 * Tracks which obstacle and which trigger event the player is heading toward, and keeps a second
 * obstacle focus limited to obstacles that play an attack position when in line of sight. The
 * owner calls Update, which refreshes the obstacle focuses and then the trigger focus.
 * FindFocusObject picks each focus as the nearest tagged object not behind the player; the focus
 * is kept until the player has passed it, then replaced and reported through a lost-focus event
 * carrying the old and new focus. Reset clears every focus so the next Update searches afresh.
 */
using UnityEngine;
using Fenrivel.Level;
using Fenrivel.Events.Trigger;

namespace Fenrivel.BikePlayer
{
    public delegate void OnChangeFocusObstacle(ObstacleInfo prevFocus, ObstacleInfo newFocus);
    public delegate void OnChangeFocusTriggerEvent(TriggerEventBehaviour prevFocus, TriggerEventBehaviour newFocus);
    public class PlayerFocus
    {
        public event OnChangeFocusObstacle me_onLostFocusObstacle;
        public event OnChangeFocusObstacle me_onLostFocusAttackPosObstacle;
        public event OnChangeFocusTriggerEvent me_onLostFocusTriggerEvent;

        ObstacleInfo _focusObstacle = null;
        public ObstacleInfo m_focusObstacle
        {
            get
            {
                return _focusObstacle;
            }
        }

        ObstacleInfo _lastFocusObstacle = null;
        public ObstacleInfo m_lastFocusObstacle
        {
            get
            {
                return _lastFocusObstacle;
            }
        }

        ObstacleInfo _focusAttackPosObstacle = null;
        public ObstacleInfo m_focusAttackPosObstacle
        {
            get
            {
                return _focusAttackPosObstacle;
            }
        }

        ObstacleInfo _lastFocusAttackPosObstacle = null;
        ObstacleInfo m_lastFocusAttackPosObstacle
        {
            get
            {
                return _lastFocusAttackPosObstacle;
            }
        }

        TriggerEventBehaviour _focusTriggerEvent = null;
        public TriggerEventBehaviour m_focusTriggerEvent
        {
            get
            {
                return _focusTriggerEvent;
            }
        }

        TriggerEventBehaviour _lastFocusTriggerEvent = null;
        public TriggerEventBehaviour m_lastFocusTriggerEvent
        {
            get
            {
                return _lastFocusTriggerEvent;
            }
        }

        Transform _playerTransform;
        /// <summary>
        /// Used as a threshold on a dot product with an unnormalized offset. It therefore compares
        /// the offset's projection on the forward direction with -0.5, rather than testing an
        /// angle.
        /// </summary>
        readonly float COS120 = -0.5f;

        public PlayerFocus(Transform playerTransform)
        {
            _playerTransform = playerTransform;
        }

        /// <summary>
        /// Maps the searched component type to the tag its objects carry; any other type yields a
        /// null tag.
        /// </summary>
        void GetTag(System.Type type, out string tag)
        {
            if(type == typeof(ObstacleInfo))
            {
                tag = "Obstacle";
            }
            else if(type == typeof(TriggerEventBehaviour))
            {
                tag = "TriggerEvent";
            }
            else
            {
                tag = null;
            }
        }

        /// <summary>
        /// Scans every object with the type's tag and returns the nearest one by squared distance
        /// whose offset projects onto the player's forward axis at more than -0.5. Objects more
        /// than about half a unit behind are skipped, the earlier object wins on ties, and null is
        /// returned if none qualify. For obstacles, focusAttackPos true skips those without
        /// m_playAttackPosWhenInLineOfSign; for triggers the flag has no effect.
        /// </summary>
        Object FindFocusObject(System.Type type, bool focusAttackPos)
        {
            string targetTag;
            GetTag(type, out targetTag);
            GameObject[] obsObjs = GameObject.FindGameObjectsWithTag(targetTag);
            Object target = null;
            if (obsObjs == null)
            {
                return target;
            }
            Vector3 bikerForward = _playerTransform.forward;
            Vector3 bikerPosition = _playerTransform.position;
            float distance = float.MaxValue;
            for (int i = 0; i < obsObjs.Length; ++i)
            {
                Vector3 offset = Vector3.zero;
                UnityEngine.Object newFocus = null;
                if (type == typeof(ObstacleInfo))
                {
                    newFocus = obsObjs[i].GetComponent(typeof(ObstacleInfo));
                    ObstacleInfo newFocusObstacle = newFocus as ObstacleInfo;
                    if (newFocusObstacle.m_playAttackPosWhenInLineOfSign == false && focusAttackPos == true)
                    {
                        continue;
                    }

                    offset = newFocusObstacle.m_position - bikerPosition;
                }
                else if (type == typeof(TriggerEventBehaviour))
                {
                    newFocus = obsObjs[i].GetComponent(typeof(TriggerEventBehaviour));
                    TriggerEventBehaviour newFocusTrigger = newFocus as TriggerEventBehaviour;
                    // Compares the exact runtime type, so only TrickEvent and
                    // InputTurnSplineDisabledEvent themselves are accepted, not subclasses of
                    // them.
                    System.Type triggerType = newFocusTrigger.GetType();
                    if(triggerType != typeof(TrickEvent) && triggerType != typeof(InputTurnSplineDisabledEvent))
                    {
                        continue;
                    }
                    offset = newFocusTrigger.m_position - bikerPosition;
                }

                if(Vector3.Dot(offset, bikerForward) > COS120 && offset.sqrMagnitude < distance)
                {
                    target = newFocus;
                    distance = offset.sqrMagnitude;
                }
            }
            return target;
        }

        /// <summary>
        /// While a trigger is focused, no search runs. The trigger is replaced only once its
        /// flattened offset projects onto the flattened forward at -0.5 or less, that is once the
        /// player has moved past it. The event then reports the passed trigger and the new focus,
        /// which may be null.
        /// </summary>
        void UpdateFocusTrigger()
        {
            if (_focusTriggerEvent == null)
            {
                _focusTriggerEvent = FindFocusObject(typeof(TriggerEventBehaviour), true) as TriggerEventBehaviour;
            }
            else
            {
                Vector3 onBikerFocus = _focusTriggerEvent.m_position - _playerTransform.position;
                // Zeroing y on both vectors makes the passed test ignore height differences and
                // the player's pitch.
                onBikerFocus.y = 0;
                Vector3 speederForward = _playerTransform.forward;
                speederForward.y = 0;
                if (Vector3.Dot(onBikerFocus, speederForward) <= COS120)
                {
                    _lastFocusTriggerEvent = _focusTriggerEvent;
                    _focusTriggerEvent = FindFocusObject(typeof(TriggerEventBehaviour), true) as TriggerEventBehaviour;
                    if (me_onLostFocusTriggerEvent != null)
                    {
                        me_onLostFocusTriggerEvent(_lastFocusTriggerEvent, _focusTriggerEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Maintains the general obstacle focus and the attack-position focus separately with the
        /// same passed test. Their lost events fire independently, so passing one obstacle can
        /// raise both.
        /// </summary>
        void UpdateFocusObstacle()
        {
            if (_focusObstacle == null)
            {
                _focusObstacle = FindFocusObject(typeof(ObstacleInfo), false) as ObstacleInfo;
                // A newly found obstacle that plays an attack position also becomes the attack
                // focus at once, replacing any current one, so both focuses start on the same
                // object.
                if (_focusObstacle != null && _focusObstacle.m_playAttackPosWhenInLineOfSign)
                {
                    _focusAttackPosObstacle = _focusObstacle;
                }
            }
            else
            {
                Vector3 onBikerFocus = _focusObstacle.m_position - _playerTransform.position;
                onBikerFocus.y = 0;
                Vector3 speederForward = _playerTransform.forward;
                speederForward.y = 0;
                if (Vector3.Dot(onBikerFocus, speederForward) <= COS120)
                {
                    _lastFocusObstacle = _focusObstacle;
                    _focusObstacle = FindFocusObject(typeof(ObstacleInfo), false) as ObstacleInfo;
                    if (me_onLostFocusObstacle != null)
                    {
                        me_onLostFocusObstacle(_lastFocusObstacle, _focusObstacle);
                    }
                }
            }

            if (_focusAttackPosObstacle == null)
            {
                // Searched with focusAttackPos true, so only obstacles that play an attack
                // position can take this focus.
                _focusAttackPosObstacle = FindFocusObject(typeof(ObstacleInfo), true) as ObstacleInfo;
            }
            else
            {
                Vector3 onBikerFocus = _focusAttackPosObstacle.m_position - _playerTransform.position;
                onBikerFocus.y = 0;
                Vector3 speederForward = _playerTransform.forward;
                speederForward.y = 0;
                if (Vector3.Dot(onBikerFocus, speederForward) <= COS120)
                {
                    _lastFocusAttackPosObstacle = _focusAttackPosObstacle;
                    _focusAttackPosObstacle = FindFocusObject(typeof(ObstacleInfo), true) as ObstacleInfo;
                    if (me_onLostFocusAttackPosObstacle != null)
                    {
                        me_onLostFocusAttackPosObstacle(_lastFocusAttackPosObstacle, _focusAttackPosObstacle);
                    }
                }
            }
        }

        /// <summary>
        /// Clears current and last focuses alike. The next Update repeats the initial searches, and
        /// lost events can fire again only after each new focus is passed.
        /// </summary>
        public void Reset()
        {
            _focusObstacle = null;
            _lastFocusObstacle = null;
            _focusAttackPosObstacle = null;
            _lastFocusAttackPosObstacle = null;
            _focusTriggerEvent = null;
            _lastFocusTriggerEvent = null;
        }

        public void Update()
        {
            // Obstacle focus is refreshed before trigger focus, so within one call the obstacle
            // lost-event handlers run first.
            UpdateFocusObstacle();
            UpdateFocusTrigger();
        }
    }
}
