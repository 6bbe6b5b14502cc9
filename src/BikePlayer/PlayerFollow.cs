/*
 * Keeps this object's position equal to the player's each frame without copying rotation. Start
 * looks up the object tagged Player when no transform is assigned, and disables the component if
 * the assigned one lacks that tag.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerFollow : MonoBehaviour
    {
        public Transform m_playerTransform;
        Transform _cachTransform;

        // Use this for initialization
        void Start()
        {
            if (m_playerTransform == null)
            {
                GameObject bikePlayerObj = GameObject.FindGameObjectWithTag("Player");
                m_playerTransform = bikePlayerObj.transform;
            }

            if (m_playerTransform.CompareTag("Player") == false)
            {
                this.enabled = false;
            }
            else
            {
                _cachTransform = transform;
            }
        }

        //  Update is called once per frame
        void LateUpdate()
        {
            _cachTransform.position = m_playerTransform.position;
        }
    }
}
