/*
 * Detects leaving the ground without a jump by watching for grounded turning false. It then tracks
 * the peak height until the bike comes back down close to the ground, and at that point it resets.
 * BikeInAirState feeds it the height and grounded state each frame outside jumps, and
 * BikeRotationState reads m_takeOffDuration.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer.BikeInAir
{
    public class BikeTakeOffState
    {
        public bool m_isPrevGround { get; private set; }
        public float m_takeOffDuration { get; private set; }
        public float m_MaxDistanceFromGround { get; private set; }
        public bool m_IsDropCloserToGround { get; private set; }
        public bool m_IsTakingOff { get; private set; }

        public BikeTakeOffState()
        {
            Reset();
        }

        public void Reset()
        {
            m_MaxDistanceFromGround = 0.0f;
            m_takeOffDuration = 0.0f;
            m_IsDropCloserToGround = false;
            m_IsTakingOff = false;
        }

        public void Update(float heightFromGround, bool isGrounded)
        {
            // The change from grounded to airborne starts the take-off; Reset leaves
            // m_isPrevGround alone, so this edge detection carries on across resets.
            if(m_isPrevGround && !isGrounded)
            {
                m_IsTakingOff = true;
            }
            m_isPrevGround = isGrounded;

            if (m_IsTakingOff)
            {
                m_takeOffDuration += Time.deltaTime;

                if (m_MaxDistanceFromGround < heightFromGround)
                {
                    m_IsDropCloserToGround = false;
                    m_MaxDistanceFromGround = heightFromGround;
                }
                else
                {
                    // Take-off ends once the height is at or below 90% of the peak and under 1.0;
                    // e.g. after a peak of 3.0 it ends at a height of 0.9 or lower.
                    m_IsDropCloserToGround = heightFromGround <= 0.9f * m_MaxDistanceFromGround;

                    if (m_IsDropCloserToGround && heightFromGround < 1.0f)
                    {
                        Reset();
                    }
                }
            }
        }
    }
}
