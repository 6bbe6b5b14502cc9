/*
 * Links a lane to its left and right neighbours and reports the horizontal spacing to each.
 */
using UnityEngine;

namespace Fenrivel.Level
{
    public class Lane : MonoBehaviour
    {
        public Lane m_leftLane;
        public Lane m_rightLane;

        public bool HasLaneOnTheLeft()
        {
            return m_leftLane != null;
        }

        public bool HasLaneOnTheRight()
        {
            return m_rightLane != null;
        }

        /// <summary>
        /// Only x offsets count; a missing neighbour gives 0, the same as a neighbour at the same
        /// x.
        /// </summary>
        public float GetDistanceToLeftLane()
        {
            if (m_leftLane != null)
            {
                return Mathf.Abs(transform.position.x - m_leftLane.gameObject.transform.position.x);
            }
            return 0.0f;
        }

        public float GetDistanceToRightLane()
        {
            if (m_rightLane != null)
            {
                return Mathf.Abs(transform.position.x - m_rightLane.gameObject.transform.position.x);
            }
            return 0.0f;
        }
    }
}
