/*
 * A falling rock that waits until the player is within trigger range. It then stops being
 * kinematic, turns gravity on and shows its renderer. On its first collision with the PlayerGround
 * layer it spawns debris at the averaged contact point, under the same parent and with the same
 * local scale, and then destroys itself.
 */
using Fenrivel.Factory;
using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.Level
{
    public class FallingLaneBehaviour : FallingRockBase
    {
        public float m_dropDuration;
        public GameObject m_fallingRockDebrisPrefab;

        private Rigidbody _cachRigidbody;
        private int _groundLayerIndex;
        private Renderer _renderer;

        public FallingLaneBehaviour()
        {

        }

        protected override void Awake()
        {
            base.Awake();

            _cachRigidbody = rigidbody;
            // Continuous detection keeps a fast-falling rock from passing through thin ground
            // between physics steps.
            _cachRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            _cachRigidbody.isKinematic = true;
            _groundLayerIndex = LayerMask.NameToLayer("PlayerGround");
            _renderer = renderer;
        }

        protected override void OnTriggerFallingRock()
        {
            base.OnTriggerFallingRock();
            _cachRigidbody.isKinematic = false;
            _cachRigidbody.useGravity = true;
            _renderer.enabled = true;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.layer == _groundLayerIndex)
            {
                // Disabling the component stops the inherited Update, so no more trigger checks
                // run before Destroy takes effect at the end of the frame.
                enabled = false;

                Vector3 intersectPoint = Vector3.zero;
                for (int i = 0; i < collision.contacts.Length; ++i)
                {
                    intersectPoint += collision.contacts[i].point;
                }

                // This is the mean of the contact points: for example, (0,0,0) and (2,0,4) give
                // (1,0,2).
                intersectPoint /= (float)collision.contacts.Length;

                GameObject fallingRockDebris = Object.Instantiate(m_fallingRockDebrisPrefab, intersectPoint, Quaternion.identity) as GameObject;
                Transform fallingRockDebrisTrans = fallingRockDebris.transform;

                fallingRockDebrisTrans.parent = m_cachTransform.parent;
                fallingRockDebrisTrans.localScale = m_cachTransform.localScale;

                Destroy(gameObject);
            }
        }
    }
}
