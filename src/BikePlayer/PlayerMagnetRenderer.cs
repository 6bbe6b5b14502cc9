/*
 * Turns the magnet particle effect on while the component is enabled and off when it is disabled.
 * Awake disables the component, so nothing emits until it is enabled. EnableParticle sets emission
 * on m_magnetParticle and on every direct child that has a ParticleSystem.
 */
using UnityEngine;

using Fenrivel;
using Fenrivel.BikePlayer;

namespace Fenrivel.BikePlayer
{
    public class PlayerMagnetRenderer : MonoBehaviour
    {
        public Transform m_itemDockPosition;
        public GameObject m_prefabMagnetModel;
        GameObject _magnetModel;
        public ParticleSystem m_magnetParticle;

        void Awake()
        {
            enabled = false;
        }

        void OnEnable()
        {
            EnableParticle(m_magnetParticle, true);
        }

        void EnableParticle(ParticleSystem particleSystem, bool enable)
        {
            m_magnetParticle.enableEmission = enable;
            foreach (Transform child in m_magnetParticle.transform)
            {
                ParticleSystem childParticle = child.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
                if (childParticle != null)
                {
                    childParticle.enableEmission = enable;
                }
            }
        }

        void OnDisable()
        {
            EnableParticle(m_magnetParticle, false);
        }
    }
}
