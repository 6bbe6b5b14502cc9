/*
 * Moves the camera along a straight line from where it starts toward a target transform. Its
 * progress follows the normalized time of the character animator's current state on layer 0 rather
 * than elapsed time.
 */
using UnityEngine;


namespace Fenrivel.HUD.MainMenu{
	public class CameraMainMenuMove : MonoBehaviour {
		
		public Animator m_characterAnimator;
		public Transform m_endPosition;
		public float m_resetDuration = 0.25f;
		
		private Vector3 _startPosition;
		private Vector3 _endPosition;
		private Transform _cachTransform;
		
		void OnDrawGizmos(){
			if(m_endPosition != null){
				Color c = Gizmos.color;
				Gizmos.color = Color.red;
				if(_cachTransform == null){
					_cachTransform = transform;
				}
				Gizmos.DrawLine(_cachTransform.position, m_endPosition.position);
				Gizmos.color = c;
			}
		}
		
		void Awake () {
			_cachTransform = transform;
			_startPosition = _cachTransform.position;
			// Both endpoints are captured once here, so moving the target object later does not
			// change the path.
			_endPosition = m_endPosition.position;
		}
		
		void LateUpdate () {
			AnimatorStateInfo stateInfo = m_characterAnimator.GetCurrentAnimatorStateInfo(0);
			// At 0.5 the camera sits halfway between the two points. From 1 onward the position is
			// no longer written, so the camera stays at its last placement.
			if(stateInfo.normalizedTime < 1){
				_cachTransform.position = Vector3.Lerp(_startPosition, _endPosition, stateInfo.normalizedTime);
			}
		}
	}
}
