using UnityEngine;

namespace Fenrivel.Projector
{
    /// <summary>
    /// Projector follow.
    /// </summary>
    public class ProjectorFollow : MonoBehaviour
    {
        /// <summary>
        /// Player reference.
        /// </summary>
        private Transform _playerTransform;
		private Transform _thisTransform;
        // Use this for initialization
        void Start()
        {
            _thisTransform = this.transform;
            // Needs an object tagged "Player" to exist when Start runs, or this line throws.
            _playerTransform = GameObject.FindWithTag("Player").transform;
        }

        // Update is called once per frame
        void LateUpdate()
        {
            Vector3 playerPos = _playerTransform.position;
			_thisTransform.position = playerPos;
        }
    }
}
