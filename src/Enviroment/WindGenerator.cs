using UnityEngine;

namespace Fenrivel.Enviroment
{
    /// <summary>
    /// The wind over the open field: while it blows, a breeze of the given strength around the
    /// target turns, every changeInterval seconds, to a new heading between minAngle and maxAngle
    /// degrees off the target's forward, to either side. The scenery's shaders read it as the
    /// global "_Wind" (xyz: direction, w: strength), as Unity's wind zones hand it to them.
    /// </summary>
    public class WindGenerator
    {
        private const string WIND_PROPERTY = "_Wind";

        private bool _blowing;
        private Transform _target;
        private float _strength;
        private int _changeInterval;
        private int _minAngle;
        private int _maxAngle;
        private float _timeToChange;
        private Vector3 _direction;
        private Vector3 _targetDirection;

        /// <summary>
        /// Called every frame while the wind should blow; only the first call starts it.
        /// </summary>
        public void StartWind(Transform target, float strength, int changeInterval, int minAngle, int maxAngle)
        {
            if (_blowing)
            {
                return;
            }
            _blowing = true;
            _target = target;
            _strength = strength;
            _changeInterval = changeInterval;
            _minAngle = minAngle;
            _maxAngle = maxAngle;
            _timeToChange = 0.0f;
            _direction = target.forward;
        }

        public void StopWind()
        {
            if (!_blowing)
            {
                return;
            }
            _blowing = false;
            Shader.SetGlobalVector(WIND_PROPERTY, Vector4.zero);
        }

        public void Update()
        {
            if (!_blowing)
            {
                return;
            }
            _timeToChange -= Time.deltaTime;
            if (_timeToChange <= 0.0f)
            {
                _timeToChange = _changeInterval;
                float angle = Random.Range(_minAngle, _maxAngle + 1) * (Random.value < 0.5f ? -1.0f : 1.0f);
                _targetDirection = Quaternion.AngleAxis(angle, Vector3.up) * _target.forward;
            }
            // The heading swings over to the new one in about a second.
            _direction = Vector3.Lerp(_direction, _targetDirection, Time.deltaTime).normalized;
            Shader.SetGlobalVector(WIND_PROPERTY, new Vector4(_direction.x, _direction.y, _direction.z, _strength));
        }

        public void OnDrawGizmos()
        {
            if (_blowing)
            {
                Gizmos.DrawRay(_target.position, _direction * _strength * 10.0f);
            }
        }

        public void OnGUI()
        {
            if (_blowing)
            {
                GUILayout.Label(string.Format("Wind : {0} strength {1}", _direction, _strength));
            }
        }
    }
}
