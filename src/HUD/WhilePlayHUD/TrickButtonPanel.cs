/*
 * Runs an on-screen trick input minigame: the player presses a side button, a randomly chosen
 * pattern of numbered targets appears, and the finger must be dragged across those targets in
 * order before a 2.5-second real-time deadline. Update drives a small state machine: OnTrickStart
 * arms it, Activate builds the pattern through EstablishTrickPatternPanel, and OnLeftFingerDrag
 * feeds finger positions into OnTargetHit. Only the targets on the side chosen by m_trickMode are
 * kept, ordered by the number in each target's name, and the head of that list is the one to hit
 * next. Clearing the list plays the trick on the player; a timeout or a finger release reports
 * failure, and Reset tears the spawned pattern down.
 */
using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.Trick;
using Fenrivel.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class TrickButtonPanel : EventMonoBehavior
    {
        /// <summary>
        /// Seconds of real time allowed after activation, and also the divisor that turns the time
        /// left into the 0..1 progress bar value.
        /// </summary>
        private const float INITIAL_TRICK_ACTIVATE_DURATION = 2.5f;
        private const float LINE_OFFSET_Z = 2f;
        private const int MAX_NUMBER_OF_COMBO_POINTS = 10;
        /// <summary>
        /// A target named "L3" goes into the left set under key 3. With the prefix removed, the
        /// name must parse as an int or int.Parse throws, and two targets with the same number on
        /// one side make SortedDictionary.Add throw.
        /// </summary>
        private const string LEFT_TARGET_PREFIX = "L";
        private const string RIGHT_TARGET_PREFIX = "R";
        /// <summary>
        /// One of these prefabs is picked at random on each activation; an empty list means no
        /// pattern is spawned.
        /// </summary>
        public List<GameObject> m_trickPrefabs { get; set; }

        public ETrickMode m_trickMode;
        /// <summary>
        /// Holds an absolute deadline on the Time.realtimeSinceStartup clock rather than a
        /// remaining duration; it is set in Activate and compared in Update.
        /// </summary>
        private float _trickActivateDurationLeft;
        private FKUIButton _leftButton;
        private FKUIButton _rightButton;
        private FKUIButton _centerButton;
        private Player _player;
        private UIPanel _buttonPanel;
        /// <summary>
        /// The UIPanel of the spawned pattern instance. While it is non-null a pattern exists,
        /// DestroyHitTarget unregisters widgets from it, and Reset must destroy it.
        /// </summary>
        private UIPanel _currentTrickPanel;
        private UISlider _trickExpireProgressBar;

        public bool m_touchScreenVersion { get; set; }
        private ComboSplineRenderer _comboSplineRenderer;

        /// <summary>
        /// Only the list that matches m_trickMode gets filled; the other stays empty.
        /// </summary>
        private List<TrickTarget> _leftTrickTargetList;
        private List<TrickTarget> _rightTrickTargetList;

        private EState _state;
        private Trick.ETrick _currentTrick;

        public void SetPlayer(Player player)
        {
            _player = player;
        }

        /// <summary>
        /// Buttons and the button panel are found by exact GameObject name, and children with any
        /// other name are ignored.
        /// </summary>
        private void Start()
        {
            InitializeEventClient();
            _leftTrickTargetList = new List<TrickTarget>();
            _rightTrickTargetList = new List<TrickTarget>();

            var buttonArray = GetComponentsInChildren(typeof (FKUIButton));
            foreach (FKUIButton button in buttonArray)
            {
                if (button.name == "LeftButton") _leftButton = button;
                else if (button.name == "RightButton") _rightButton = button;
                else if (button.name == "CenterButton") _centerButton = button;
            }

            var uiPanels = GetComponentsInChildren(typeof (UIPanel));
            foreach (UIPanel uiPanel in uiPanels)
            {
                if (uiPanel.name == "TrickButtonPanel") _buttonPanel = uiPanel;
            }

            // The first UISlider found among the children is the expiry bar, and it starts full.
            _trickExpireProgressBar = GetComponentInChildren(typeof (UISlider)) as UISlider;
            if (_trickExpireProgressBar != null)
            {
                _trickExpireProgressBar.sliderValue = 1f;
            }
            _comboSplineRenderer = new ComboSplineRenderer(
                GetComponent(typeof (LineRenderer)) as LineRenderer,
                MAX_NUMBER_OF_COMBO_POINTS,
                LINE_OFFSET_Z);
            // No pattern exists yet, so this only clears the spline and sets the state to IDLE.
            Reset();
        }

        /// <summary>
        /// Clears the previous targets, spawns a random pattern prefab as a child, keeps the
        /// targets of the active side sorted by number, hides the other side's targets, feeds the
        /// spline, and highlights the first target.
        /// </summary>
        private void EstablishTrickPatternPanel()
        {
            _leftTrickTargetList.Clear();
            _rightTrickTargetList.Clear();
            _comboSplineRenderer.Clear();
            // With no prefabs both lists stay empty, so drags do nothing and the ACTIVATED state
            // just runs out its deadline.
            if (m_trickPrefabs.Count == 0) return;

            // SortedDictionary orders targets by their number, so "R10" comes after "R2" whatever
            // their order in the hierarchy.
            var leftTargetDictionary = new SortedDictionary<int, TrickTarget>();
            var rightTargetDictionary = new SortedDictionary<int, TrickTarget>();

            var trickIndex = UnityEngine.Random.Range(0, m_trickPrefabs.Count);
            var trickObject = NGUITools.AddChild(gameObject, m_trickPrefabs[trickIndex]);
            var trickPanelInfo = trickObject.GetComponent(typeof (TrickPanelInfo)) as TrickPanelInfo;
            // A prefab without TrickPanelInfo falls back to ETrick.TRICK1.
            if (trickPanelInfo != null)
            {
                _currentTrick = trickPanelInfo.m_trick;
            }
            else
            {
                _currentTrick = ETrick.TRICK1;
            }
            var trickTargetList = trickObject.GetComponentsInChildren(typeof (TrickTarget));
            foreach (TrickTarget target in trickTargetList)
            {
                var targetName = target.name;
                // The left prefix is checked first, so a name containing both letters counts as
                // left. A name containing neither is skipped but is still deactivated below.
                if (target.name.Contains(LEFT_TARGET_PREFIX))
                {
                    targetName = targetName.Replace(LEFT_TARGET_PREFIX, string.Empty);
                    leftTargetDictionary.Add(int.Parse(targetName), target);
                }
                else if (target.name.Contains(RIGHT_TARGET_PREFIX))
                {
                    targetName = targetName.Replace(RIGHT_TARGET_PREFIX, string.Empty);
                    rightTargetDictionary.Add(int.Parse(targetName), target);
                }
                // Every target starts with the inactive sprite, and ActivateNextTarget later
                // highlights only the head of the list.
                target.m_active = false;
            }
            _currentTrickPanel = trickObject.GetComponent(typeof (UIPanel)) as UIPanel;
            // Any mode other than LEFT_MODE takes the right-side branch here.
            if (m_trickMode == ETrickMode.LEFT_MODE)
            {
                foreach (var leftTargetPair in leftTargetDictionary)
                {
                    _leftTrickTargetList.Add(leftTargetPair.Value);
                }
                foreach (var rightTargetPair in rightTargetDictionary)
                {
                    // The unused side's targets are hidden and unregistered from the pattern
                    // panel, and they are destroyed with the pattern object in Reset.
                    DestroyHitTarget(rightTargetPair.Value.gameObject);
                }
            }
            else
            {
                foreach (var rightTargetPair in rightTargetDictionary)
                {
                    _rightTrickTargetList.Add(rightTargetPair.Value);
                }
                foreach (var leftTargetPair in leftTargetDictionary)
                {
                    DestroyHitTarget(leftTargetPair.Value.gameObject);
                }
            }

            // Only right-side positions go to the spline, so in LEFT_MODE it receives an empty
            // point list.
            var comboRightTargets = new List<Vector3>();
            foreach (var rightTarget in _rightTrickTargetList)
            {
                Vector3 rightTargetPosition = rightTarget.transform.position;
                comboRightTargets.Add(rightTargetPosition);
            }
            _comboSplineRenderer.SetComboPoints(comboRightTargets);
            ActivateNextTarget();
        }

        /// <summary>
        /// Lights the head of each list. Because only one list is filled, one target lights up, and
        /// each hit calls this again so the new head lights up.
        /// </summary>
        private void ActivateNextTarget()
        {
            if (_leftTrickTargetList.Count > 0)
            {
                _leftTrickTargetList[0].m_active = true;
            }
            if (_rightTrickTargetList.Count > 0)
            {
                _rightTrickTargetList[0].m_active = true;
            }
        }

        /// <summary>
        /// Does not destroy the object: it deactivates it and removes its UIWidget from the pattern
        /// panel. Objects without a UIWidget are left untouched.
        /// </summary>
        private void DestroyHitTarget(GameObject hitTrickTarget)
        {
            var uiWidget = hitTrickTarget.GetComponent(typeof (UIWidget)) as UIWidget;
            if (uiWidget != null)
            {
                NGUITools.SetActive(hitTrickTarget, false);
                _currentTrickPanel.RemoveWidget(uiWidget);
            }
        }

        /// <summary>
        /// Returns null only for a mode value outside the two enum members.
        /// </summary>
        private List<TrickTarget> GetListTrickTarget()
        {
            if (m_trickMode == ETrickMode.RIGHT_MODE)
            {
                return _rightTrickTargetList;
            }
            if (m_trickMode == ETrickMode.LEFT_MODE)
            {
                return _leftTrickTargetList;
            }
            return null;
        }

        /// <summary>
        /// Releasing the finger while targets remain counts as a failure. Once the list is empty, a
        /// release does nothing.
        /// </summary>
        public void OnLeftFingerReleased()
        {
            var trickTargetList = GetListTrickTarget();
            if (trickTargetList != null && trickTargetList.Count > 0)
            {
                OnTrickFailed();
                Reset();
            }
        }

        public void OnLeftFingerDrag(Vector3 leftFingerPosition)
        {
            var trickTargetList = GetListTrickTarget();
            if (trickTargetList != null && trickTargetList.Count > 0)
            {
                var nextTrickTargetObject = trickTargetList[0].gameObject;
                // Only the head target is tested, using its collider's world-space bounds, so
                // crossing later targets out of order has no effect.
                if (nextTrickTargetObject.collider.bounds.Contains(leftFingerPosition))
                {
                    OnTargetHit(nextTrickTargetObject);
                }

                _comboSplineRenderer.SetFingerPoint(leftFingerPosition);
            }
        }

        /// <summary>
        /// Public, so it can also be called directly. A hit on something other than the head
        /// removes nothing but still sends TRICK_INPUT_TARGET_HIT. Example: with list [R1, R2],
        /// hitting R1 removes it and lights R2; hitting R2 empties the list, which plays the trick
        /// and ends it.
        /// </summary>
        public void OnTargetHit(GameObject trickTargetObject)
        {
            var trickTarget = trickTargetObject.GetComponent(typeof (TrickTarget)) as TrickTarget;
            if (trickTarget != null)
            {
                var trickTargetList = GetListTrickTarget();
                // The head is matched by name, not by object identity.
                if (trickTargetList.Count > 0 && trickTargetList[0].name == trickTarget.name)
                {
                    DestroyHitTarget(trickTargetObject);
                    trickTargetList.RemoveAt(0);
                    // Keeps the spline's points in step with the remaining right-side targets.
                    _comboSplineRenderer.RemoveFirstComboPoint();
                }

                SendEvent(EMTBEventType.TRICK_INPUT_TARGET_HIT);

                ActivateNextTarget();

                // OnTrickEnd moves to WAIT_FOR_DEACTIVATED, and the next Update hides the panel
                // and calls Reset.
                if (trickTargetList.Count == 0)
                {
                    _player.PlayTrick(_currentTrick);
                    OnTrickEnd();
                }
            }
        }

        /// <summary>
        /// Shows the panel and only the button for the current mode, hides the expiry bar, and
        /// waits in Update for that button to be pressed.
        /// </summary>
        public void OnTrickStart()
        {
            NGUITools.SetActiveSelf(gameObject, true);
            NGUITools.SetActive(_buttonPanel.gameObject, true);
            NGUITools.SetActive(_trickExpireProgressBar.gameObject, false);
			_state = EState.WAIT_FOR_ACTIVATED;
            if (m_trickMode == ETrickMode.LEFT_MODE)
            {
                NGUITools.SetActive(_leftButton.gameObject, true);
                NGUITools.SetActive(_rightButton.gameObject, false);
            }
            else if (m_trickMode == ETrickMode.RIGHT_MODE)
            {
                NGUITools.SetActive(_leftButton.gameObject, false);
                NGUITools.SetActive(_rightButton.gameObject, true);
            }
        }

        /// <summary>
        /// Only changes the state; the teardown happens on the next Update.
        /// </summary>
        public void OnTrickEnd()
        {
            _state = EState.WAIT_FOR_DEACTIVATED;
        }

        /// <summary>
        /// Does not change the state, so callers follow it with Reset.
        /// </summary>
        public void OnTrickFailed()
        {
            NGUITools.SetActive(_trickExpireProgressBar.gameObject, false);
            SendEvent(EMTBEventType.TRICK_EVENT_FAILED);
        }

        public void SetPanelActive(bool activated)
        {
            NGUITools.SetActive(gameObject, false);
        }

        /// <summary>
        /// Destroys the spawned pattern, if there is one, after unregistering its target widgets
        /// and its own widget, then clears the spline and returns to IDLE, where Update does
        /// nothing until OnTrickStart.
        /// </summary>
        private void Reset()
        {
            if (_currentTrickPanel != null)
            {
                foreach (var target in _leftTrickTargetList)
                {
                    DestroyHitTarget(target.gameObject);
                }
                foreach (var target in _rightTrickTargetList)
                {
                    DestroyHitTarget(target.gameObject);
                }
                // The pattern's widget is removed from this object's own UIPanel before the
                // pattern GameObject is destroyed.
                var uiPanel = gameObject.GetComponent(typeof (UIPanel)) as UIPanel;
                var uiWidget = _currentTrickPanel.GetComponent(typeof (UIWidget)) as UIWidget;
                uiPanel.RemoveWidget(uiWidget);
                NGUITools.Destroy(_currentTrickPanel.gameObject);
                _leftTrickTargetList.Clear();
                _rightTrickTargetList.Clear();
                _currentTrickPanel = null;
            }
            _comboSplineRenderer.Clear();
            _state = EState.IDLE;
        }

        /// <summary>
        /// The state is set to ACTIVATED before the pattern is built, so the next Update starts
        /// counting down at once.
        /// </summary>
        private void Activate()
        {
            _state = EState.ACTIVATED;
            EstablishTrickPatternPanel();
            // The null checks let a missing button be skipped here.
            if (_leftButton != null)
            {
                _leftButton.OnPress(false);
            }
            if (_rightButton != null)
            {
                _rightButton.OnPress(false);
            }
            if (_centerButton != null)
            {
                _centerButton.OnPress(false);
            }
            NGUITools.SetActive(_buttonPanel.gameObject, false);
            NGUITools.SetActive(_trickExpireProgressBar.gameObject, true);
            SendEvent(EMTBEventType.TRICK_INPUT_ACTIVATED);
            // Example: activating at real time 100.0 sets the deadline to 102.5.
            _trickActivateDurationLeft = Time.realtimeSinceStartup + INITIAL_TRICK_ACTIVATE_DURATION;
        }

        /// <summary>
        /// IDLE has no case here, so nothing happens until OnTrickStart.
        /// </summary>
        private void Update()
        {
            if (enabled)
            {
                switch (_state)
                {
                    case EState.WAIT_FOR_ACTIVATED:
                        // The pressed flag of the button for the current mode is polled every
                        // frame.
                        if ((m_trickMode == ETrickMode.LEFT_MODE && _leftButton.m_pressed)
                            ||
                            (m_trickMode == ETrickMode.RIGHT_MODE && _rightButton.m_pressed))
                        {
                            Activate();
                        }
                        break;
                    case EState.ACTIVATED:
                        // Example: with a deadline of 102.5 at time 101.5, the value is 1.0 / 2.5
                        // = 0.4. After the deadline it is clamped to 0.
                        var timeLeft = _trickActivateDurationLeft - Time.realtimeSinceStartup;
                        timeLeft = Mathf.Max(0, timeLeft) / INITIAL_TRICK_ACTIVATE_DURATION;
                        _trickExpireProgressBar.sliderValue = timeLeft;
                        if (Time.realtimeSinceStartup > _trickActivateDurationLeft)
                        {
                            // Once the deadline passes the trick fails and the pattern is torn
                            // down, which moves the state back to idle.
                            OnTrickFailed();
                            Reset();
                        }
                        break;
                    case EState.WAIT_FOR_DEACTIVATED:
                        // Hides the panel and then resets, which leaves the state at IDLE.
                        NGUITools.SetActive(gameObject, false);
                        Reset();
                        break;
                }
            }
        }

        private enum EState
        {
            IDLE,
            WAIT_FOR_ACTIVATED,
            ACTIVATED,
            WAIT_FOR_DEACTIVATED
        }

        public enum ETrickMode
        {
            LEFT_MODE,
            RIGHT_MODE
        }
    }
}
