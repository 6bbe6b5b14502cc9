/*
 * Spins the front and rear wheels while the animator's current state is playing. Each wheel takes
 * its speed from its own curve, sampled at the state's normalized time.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu{
	public class MainMenuWheelAnim : MonoBehaviour {
		
		public Transform m_frontWheelTransform;
		public Transform m_rearWheelTransform;
		public Animator m_animator;
		
		public AnimationCurve m_frontAnimationCurve;
		public AnimationCurve m_rearAnimationCurve;
		
		public float m_speedFactor = 10.0f;
		
		// Update is called once per frame
		void Update () {
			AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
			// Once the state reaches normalized time 1, the wheels stop turning.
			if(stateInfo.normalizedTime < 1){
				float frontWheelRotation = m_frontAnimationCurve.Evaluate(stateInfo.normalizedTime);
				float rearWheelRotation = m_rearAnimationCurve.Evaluate(stateInfo.normalizedTime);
				
				// Curve value times m_speedFactor times deltaTime gives this frame's degrees
				// around X. For example, a curve value of 36 with factor 10 over a 0.02 s frame
				// turns 7.2 degrees.
				m_frontWheelTransform.Rotate(frontWheelRotation * m_speedFactor * Time.deltaTime, 0, 0);
				m_rearWheelTransform.Rotate(rearWheelRotation * m_speedFactor * Time.deltaTime, 0, 0);
			}
		}
	}
}
