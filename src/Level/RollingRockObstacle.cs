/*
 * Drives a rock that waits a random delay, rolls downhill, holds its speed near the lowest point
 * it has reached, and reverses when it climbs back near its resting height, so it swings back and
 * forth. Update first finds the ground below by raycast before any motion logic runs.
 * OnCollisionEnter flags contact with a Player-tagged rigidbody so that Update can restore the
 * rock's previous velocity.
 */
using UnityEngine;

namespace Fenrivel.Level
{
	public class RollingRockObstacle : MonoBehaviour {
		#region member variables
		private Rigidbody _cachRigidbody;

		private float _targetVelocity;

		private float _lowestPoint;

		private float _offsetDropTime;

		private float _heightestPoint;

		private bool _isInitialize;

		private Vector3 _bounceVelocity;

		private float _size;

		private int _groundMask;

		private bool _colliding;

		private Vector3 _previousVelocity;

		#endregion		

		#region Editable varaibles
		public float m_userDefineSpeed = float.NaN;
		public float m_randomOffsetDropRange = 2.0f;
		#endregion
		// Use this for initialization
		void Start () {
			_cachRigidbody = GetComponent(typeof(Rigidbody)) as Rigidbody;
			_targetVelocity = 0.0f;
			_lowestPoint = float.MaxValue;
			_colliding = false;

			// Random.value is in [0, 1], so the delay lies between 0 and m_randomOffsetDropRange
			// seconds, and the body stays kinematic until it ends.
			_offsetDropTime =  m_randomOffsetDropRange * Random.value;
			if(_offsetDropTime > 0.0f) {
				_cachRigidbody.isKinematic = true;
			}

			_bounceVelocity = Vector3.zero;

			_size = renderer.bounds.extents.y;

			if(float.IsNaN(m_userDefineSpeed) == false
			   && m_userDefineSpeed > _cachRigidbody.maxAngularVelocity) {
				// With a user speed set, the angular cap becomes 1.5 × speed / size. For example,
				// speed 6 and size 0.5 give 18.
				_cachRigidbody.maxAngularVelocity = 1.5f * m_userDefineSpeed / _size;
			}
			_groundMask = 1 << LayerMask.NameToLayer("PlayerGround");

			//! 최초에 레이를 쏠 수 있음 최적화를 위해 true로 주지 않고 Update 시작에서
			//! _isInitialize를 확인하도록함.
			_isInitialize = false;
		}

		private void Initialize() {
			RaycastHit hitInfo;
			if(Physics.Raycast(_cachRigidbody.position, Vector3.down, out hitInfo, 10.0f * _size, _groundMask)) {
				_isInitialize = true;
				// The center's resting height over the ground below the spawn point. The delay
				// does not count down until this raycast hits within 10 sizes.
				_heightestPoint = hitInfo.point.y + _size;
				Debug.DrawLine(_cachRigidbody.position, new Vector3(hitInfo.point.x, _heightestPoint, hitInfo.point.z), Color.red, 10.0f);
			}
		}

		private bool IsPassingHeightest() {
			// Example: a target speed of 10 counts the rock as past the top once it is within 0.5
			// of that height.
			return _cachRigidbody.position.y > (_heightestPoint - 0.050f * _targetVelocity);
		}

		// Update is called once per frame
		void Update () {
			if(_isInitialize == false) {
				Initialize();
			}
			else {
				_offsetDropTime -= Time.deltaTime;
				
				if(_offsetDropTime > 0.0f) {
					return;
				}
				else if(_colliding) {
					if(IsPassingHeightest() == false) {
						// While the player contact lasts, each frame undoes the velocity change
						// from the hit until the rock climbs past the top.
						_cachRigidbody.AddForce(_previousVelocity - _cachRigidbody.velocity, ForceMode.VelocityChange);
						return;
					}
					else {
						_colliding = false;
					}
				}

				_cachRigidbody.isKinematic = false;

				bool lowestPointUpdated = false;

				// 현지점 구하기
				if(_lowestPoint > _cachRigidbody.position.y) {
					// 현재 레벨이 최저점보다 하락함.
					// 최저점을 갱신하고, 이후 바닥에 닿을 때 처리함.
					if((_lowestPoint - _cachRigidbody.position.y) > Physics.minPenetrationForPenalty
					   && Physics.Raycast(_cachRigidbody.position, Vector3.down, 10.0f * _size, _groundMask)) {
						_lowestPoint = _cachRigidbody.position.y;
						if(float.IsNaN(m_userDefineSpeed)) {
							// The speed at the new low point becomes the speed to hold. If the
							// angular cap is within 5 of the spin this speed needs, the cap is
							// doubled.
							_targetVelocity = _cachRigidbody.velocity.magnitude;

							// angular value for maximum 
							float angularValue = _targetVelocity / _size;

							// Target velocity를 가질 수 없는 경우, 구르는 속도 제한을 풀어야 한다.
							if((_cachRigidbody.maxAngularVelocity - angularValue) < 5.0f) {
								_cachRigidbody.maxAngularVelocity *= 2.0f;
							}
						}
						else {
							_targetVelocity = m_userDefineSpeed;
						}

						// 최저점을 갱신한 경우에는 아래의 속도 제어를 건너뜀
						lowestPointUpdated = true;
					}
				}

				if(lowestPointUpdated == false) {
					// 최저점에 임박한 상황이거나, 최저점을 지난 시점임.
					if(_cachRigidbody.position.y <= _lowestPoint + 10.0f * Physics.minPenetrationForPenalty) {
						// Keeps the current direction but rescales the speed to the target, and
						// does nothing extra when the body is at rest.
						Vector3 targetVelocity = _targetVelocity * _cachRigidbody.velocity.normalized;
						_cachRigidbody.AddForce(targetVelocity - _cachRigidbody.velocity, ForceMode.VelocityChange);
					}
					else if(IsPassingHeightest() || (_bounceVelocity != Vector3.zero && (_bounceVelocity - _cachRigidbody.velocity).sqrMagnitude > 0.09f)) {
						// 반대 방향으로 Bounce velocity 만들기
						// 한번 만들어진 bounce velocity는 최종 목표이기 때문에 계속 재계산하지 않고,
						// 한번만 계산해야함.
						if(_bounceVelocity == Vector3.zero) {
							_bounceVelocity = -_cachRigidbody.velocity;
						}
						// Moves 4 × deltaTime of the way toward the reversed velocity each frame.
						// The bounce continues while the velocity is off by more than 0.3, which
						// is 0.09 squared.
						var resultVelocity = Vector3.Lerp(_cachRigidbody.velocity, _bounceVelocity, 4.0f * Time.deltaTime);
						_cachRigidbody.AddForce(resultVelocity - _cachRigidbody.velocity, ForceMode.VelocityChange);
					}
					else {
						_bounceVelocity = Vector3.zero;
					}
				}
				
				_previousVelocity = _cachRigidbody.velocity;

				if(_cachRigidbody.position.y < _lowestPoint - 10.0f) {
					// The rock is destroyed once it is 10 units below its lowest recorded point.
					GameObject.Destroy(this.gameObject);
				}
			}
		}

		void OnCollisionEnter(Collision collision) {
			var otherRigidbody = collision.rigidbody;
			if(otherRigidbody != null && otherRigidbody.CompareTag("Player")) {
				_colliding = true;
			}
		}
	}
}
