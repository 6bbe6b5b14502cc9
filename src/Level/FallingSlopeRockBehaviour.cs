/*
 * A rock that, once triggered, is driven along the ground until it nears a stop plane and then
 * brakes. Start builds the plane from m_stopPlaneTransform, orients it so the rock's starting side
 * is positive, and derives the roll axis and spin rate from the box height. Each triggered Update
 * measures the signed distance to the plane. Beyond the slow distance MovingRock drives the rock;
 * inside it StopRock brakes it until its spin drops below the sleep threshold, and after that the
 * rock is left to physics.
 */
using Fenrivel.Factory;
using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.Level
{
	public class FallingSlopeRockBehaviour : FallingRockBase
    {
        public float m_velocity = 10f;

        public Transform m_stopPlaneTransform;
        private float _angularVelocity;
        private Vector3 _rotateAxis;
        private Plane _plane;

        private Rigidbody _cachRigidbody;

        public float m_sleepSqrtAngularVelocity = 16f;

        private bool _initializeStopInfo;
        private Vector3 _velocityBeforeSlow;
        private float _slowDistance;
        private bool _finishSlow;

        private float _size;

        private void OnDrawGizmos()
        {
            if (m_stopPlaneTransform != null)
            {
                BoxCollider box = collider as BoxCollider;
                float size = box.size.y * this.transform.localScale.y;
                // The editor box is three rock heights square and 0.2 thick, and it is drawn in
                // the stop plane's orientation.
                Vector3 scale = new Vector3(3f * size, 3f * size, 0.2f);
                Vector3 position = m_stopPlaneTransform.position;
                Gizmos.matrix = Matrix4x4.TRS(position, m_stopPlaneTransform.rotation, scale);
                Gizmos.color = new Color(0.2f, 0.8f, 0.4f, 0.6f);
                Gizmos.DrawCube(Vector3.zero, Vector3.one);
                Gizmos.matrix = Matrix4x4.identity;
                Gizmos.color = Color.white;
            }
        }

        protected override void Start()
        {
            base.Start();

            _plane = new Plane(m_stopPlaneTransform.forward, m_stopPlaneTransform.position);
            // Negating both the normal and the distance keeps the same plane but makes distances
            // on the rock's side positive, which Update relies on.
            if (!_plane.GetSide(m_cachTransform.position))
            {
                Debug.Log("Fix plane normal");
                _plane.normal = -_plane.normal;
                _plane.distance = -_plane.distance;
            }

            _rotateAxis = Vector3.Cross(_plane.normal, Vector3.up);

            BoxCollider box = collider as BoxCollider;

            _size = box.size.y * this.transform.localScale.y;

            _cachRigidbody = rigidbody;
            // The radius is half the height, so ω = v / (size / 2). For example, m_velocity 10
            // with a height of 2 gives 10 rad/s.
            _angularVelocity = 2f * m_velocity / _size;

            // The cap is raised because a lower Rigidbody cap would clamp the target spin.
            if (_cachRigidbody.maxAngularVelocity < _angularVelocity)
            {
                _cachRigidbody.maxAngularVelocity = _angularVelocity;
            }

            _initializeStopInfo = false;
            _finishSlow = false;
            _slowDistance = 3f;
        }

        private void MovingRock()
        {
            Vector3 direction;
            // Keeps the current horizontal heading; only a rock with zero velocity takes the plane
            // normal.
            if (_cachRigidbody.velocity != Vector3.zero)
            {
                direction = _cachRigidbody.velocity;
                direction.y = 0f;
                direction.Normalize();
            }
            else
            {
                direction = _plane.normal;
            }

            Vector3 desireVelocity = m_velocity * direction;
            // Vertical speed is kept as it is, so gravity and the slope still act.
            desireVelocity.y = _cachRigidbody.velocity.y;

            // Each frame closes 4·deltaTime of the gap to the target, for example a quarter of it
            // at 16 fps.
            desireVelocity = Vector3.Lerp(_cachRigidbody.velocity, desireVelocity, 4f * Time.deltaTime);

            // Add force
            _cachRigidbody.AddForce(desireVelocity - _cachRigidbody.velocity, ForceMode.VelocityChange);

            // Add torque
            _cachRigidbody.AddTorque(_angularVelocity * _rotateAxis - _cachRigidbody.angularVelocity, ForceMode.VelocityChange);
        }

        private void StopRock(float planeDistance)
        {
            if (!_initializeStopInfo)
            {
                _initializeStopInfo = true;
                // The velocity on entering the slow zone is captured once and becomes the start of
                // the braking ramp.
                _velocityBeforeSlow = _cachRigidbody.velocity;
            }

            if (!_finishSlow)
            {
                if (_cachRigidbody.angularVelocity.sqrMagnitude > m_sleepSqrtAngularVelocity)
                {
                    // alpha is 0 at 3 units, 0.5 at 1.5 units, and 1 at or past the plane, so the
                    // target speed falls linearly to zero.
                    float alpha = Mathf.Clamp01(1f - planeDistance / _slowDistance);
                    Vector3 desireVelocity = Vector3.Lerp(_velocityBeforeSlow, Vector3.zero, alpha);
                    desireVelocity.y = _cachRigidbody.velocity.y;

                    // Add force
                    _cachRigidbody.AddForce(desireVelocity - _cachRigidbody.velocity, ForceMode.VelocityChange);

                    // The spin eases toward the rate that matches the braked speed, divided by the
                    // full height.
                    Vector3 desireAngularVelocity = Vector3.Lerp(_cachRigidbody.angularVelocity, (desireVelocity.magnitude / _size) * _rotateAxis, 4f * Time.deltaTime);

                    // Add torque
                    _cachRigidbody.AddTorque(desireAngularVelocity - _cachRigidbody.angularVelocity, ForceMode.VelocityChange);
                }
                else
                {
                    // Once the squared spin is at or below m_sleepSqrtAngularVelocity (default 16,
                    // meaning 4 rad/s), control ends for good.
                    _finishSlow = true;
                }
            }
        }

        protected override void Update()
        {
            // base.Update runs first, so a trigger in this frame starts the movement at once.
            base.Update();
            if (m_isAlreadyTrigger)
            {
                float dist = _plane.GetDistanceToPoint(_cachRigidbody.position);

                if (dist > _slowDistance)
                {
                    MovingRock();
                }
                else
                {
                    StopRock(dist);
                }
            }
        }
	}
}
