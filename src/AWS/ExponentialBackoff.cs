/*
 * Computes randomized waits that widen with each call. Every call raises the collision count up to
 * the cap and returns the time slot times a random integer below 2^count. With cap 5 and slot 2,
 * the third call returns 2·k for k from 0 to 7, so a delay can be zero.
 */
using UnityEngine;

namespace Fenrivel.AWS
{
    public class ExponentialBackoff
    {
        private int _collisionth;
        private int _maxCollisionth;
        private float _timeSlot;
        private int _expoResult;

        public ExponentialBackoff(int maxCollisionth, float timeSlot)
        {
            _maxCollisionth = maxCollisionth;
            _timeSlot = timeSlot;
            _expoResult = 1;
        }
		
        public float IncreaseCollisionAndGetDelay()
        {
            if (_collisionth < _maxCollisionth)
            {
                _collisionth++;
                _expoResult = (int)Mathf.Pow(2, _collisionth);
            }

            int randomRange = Random.Range(0, _expoResult);
            return _timeSlot * randomRange;
        }
    }
}
