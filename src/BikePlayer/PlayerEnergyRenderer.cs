/*
 * Links the energy particle effect to this component's enabled flag. The component disables itself
 * in Awake; enabling or disabling it later switches emission on m_energyParticle and on every
 * ParticleSystem found on its direct children.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerEnergyRenderer:MonoBehaviour
    {
        public GameObject m_prefabMagnetModel = null;
        public ParticleSystem m_energyParticle = null;

        private void Awake()
        {
            this.enabled = false;
        }

        private void OnEnable()
        {
            this.EnableParticle(m_energyParticle, true);
        }

        private void EnableParticle(ParticleSystem particleSystem, bool enable)
        {
            m_energyParticle.enableEmission = enable;
            // Iterating a Transform visits its direct children only; deeper descendants are left
            // unchanged.
            foreach (Transform childTransform in m_energyParticle.transform)
            {
                ParticleSystem childSystem = childTransform.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
                if (childSystem != null)
                {
                    childSystem.enableEmission = enable;
                }
            }
        }

        private void OnDisable()
        {
            this.EnableParticle(m_energyParticle, false);
        }
    }
}
