/*
 * A rock that stays hidden and kinematic until the player is within range. It then appears and is
 * pushed downward so that it reaches the ground in m_dropDuration seconds. Hitting the
 * PlayerGround layer spawns debris at the averaged contact point, under the rock's parent and with
 * its local scale, and destroys the rock.
 */
using Fenrivel.Factory;
using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.Level
{
    public class FallingSkyRockBehaviour : FallingRockBase
    {
        public float m_dropDuration;
        public GameObject m_fallingRockDebrisPrefab;

        private Rigidbody _cachRigidbody;
        private int _groundLayerIndex;
        private Renderer _renderer;

        public FallingSkyRockBehaviour()
        {

        }

        protected override void Awake()
        {
            base.Awake();

            _cachRigidbody = rigidbody;
            _cachRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            _cachRigidbody.isKinematic = true;
            _groundLayerIndex = LayerMask.NameToLayer("PlayerGround");
            _renderer = renderer;
            // The rock stays hidden until it is triggered.
            _renderer.enabled = false;
        }

        protected override void OnTriggerFallingRock()
        {
            base.OnTriggerFallingRock();
            _cachRigidbody.isKinematic = false;
            _renderer.enabled = true;
            RaycastHit hitInfo;
            // Searches only the PlayerGround layer, straight down, up to 50 units. On a miss, no
            // push is added.
            if (Physics.Raycast(m_cachTransform.position, Vector3.down, out hitInfo, 50f, 1 << _groundLayerIndex))
            {
                float distance = m_cachTransform.position.y - hitInfo.point.y;
                // Solves the drop −d = v·T + ½g·T² for the starting vertical speed v. With d = 20,
                // T = 1 and g.y = −9.81, v = −(20 − 4.905) = −15.095, and −15.095 − 4.905 = −20.
                float accerl = -(distance / m_dropDuration + 0.5f * Physics.gravity.y * m_dropDuration);

                // VelocityChange applies the value at once as a change in velocity, whatever the
                // mass.
                _cachRigidbody.AddForce(new Vector3(0f, accerl, 0f), ForceMode.VelocityChange);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.layer == _groundLayerIndex)
            {
                enabled = false;

                Vector3 intersectPoint = Vector3.zero;
                for (int i = 0; i < collision.contacts.Length; ++i)
                {
                    intersectPoint += collision.contacts[i].point;
                }

                intersectPoint /= (float)collision.contacts.Length;

                // The debris is placed at the mean of all contact points and is not rotated.
                GameObject fallingRockDebris = Object.Instantiate(m_fallingRockDebrisPrefab, intersectPoint, Quaternion.identity) as GameObject;
                Transform fallingRockDebrisTrans = fallingRockDebris.transform;

                fallingRockDebrisTrans.parent = m_cachTransform.parent;
                fallingRockDebrisTrans.localScale = m_cachTransform.localScale;


                Destroy(gameObject);
            }
        }
    }
}
