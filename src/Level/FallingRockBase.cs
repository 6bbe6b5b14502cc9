/*
 * Base behaviour for rocks that trigger once when the player comes near. Awake caches the
 * transform, and Start fetches the player transform and game info from GameSceneFactory. While the
 * game state is RUN, Update checks the horizontal distance each frame. The first time the player
 * is in range, it sets the trigger flag and calls the virtual OnTriggerFallingRock for subclasses.
 */
using Fenrivel.Factory;
using UnityEngine;

namespace Fenrivel.Level
{
    public class FallingRockBase : MonoBehaviour
    {
        protected Transform m_playerTransform { get { return _playerTransform; } }
        protected Transform m_cachTransform { get { return _cachTransform; } }
        protected bool m_isAlreadyTrigger { get { return _isAlreadyTrigger; } }
        protected IGameInformation m_gameInfo { get { return _gameInfo; } }

        public float m_distanceForTriggerFalling = 15f;

        private Transform _playerTransform;
        private Transform _cachTransform;
        private bool _isAlreadyTrigger;
        private IGameInformation _gameInfo;

        protected virtual void Awake()
        {
            _cachTransform = transform;
            _isAlreadyTrigger = false;
        }

        protected virtual void Start()
        {
            _playerTransform = GameSceneFactory.GetPlayerTransform();
            _gameInfo = GameSceneFactory.GetGameInfo();
        }

        protected virtual void OnTriggerFallingRock()
        {

        }

        protected virtual void Update()
        {
            if (_isAlreadyTrigger || m_gameInfo.m_gameManagerState != GameManager.EState.RUN)
            {
                return;
            }

            Vector3 distVector = m_playerTransform.position - m_cachTransform.position;
            distVector.y = 0f;
            // Squared values avoid the root. With the default of 15, offsets of 10 on x and 12 on
            // z give 244 > 225, so there is no trigger. Height never counts.
            if (distVector.sqrMagnitude <= m_distanceForTriggerFalling * m_distanceForTriggerFalling)
            {
                _isAlreadyTrigger = true;
                OnTriggerFallingRock();
            }
        }
    }
}
