using UnityEngine; 
using Fenrivel.Factory;
 
namespace Fenrivel.HUD
{
	public class UIShake : MonoBehaviour 
	{
		/// <summary>
		/// The m_shake intensity.
		/// </summary>
		public float m_shakeIntensity; 
		/// <summary>
		/// The m_shake duraion.
		/// </summary>
		public float m_shakeDuraion;
		/// <summary>
		/// Whether or not use unscaled deltatime to calculate shaking.
		/// </summary>
		public bool m_ignoreTimeScale;
 
		Transform _cachedTransform;
 
		float _currentShakeIntensity; 

		Vector3 _originalLocalPosition;
		Quaternion _originalLocalRotation;
		bool _isShaking;
 
		private IRealTimeData _realTimeData;

		private void Awake() 
		{
			_cachedTransform = transform;
			
			_realTimeData = ApplicationFactory.GetIRealTimeData();
		}

		private void Update()
		{
			if(_currentShakeIntensity > 0)
			{
				// The offset is ten times the intensity, so an intensity of 1 moves up to 10
				// units.
				Vector2 rand = Random.insideUnitCircle * _currentShakeIntensity * 10;
 				_cachedTransform.localPosition = _originalLocalPosition + new Vector3(rand.x, rand.y);

				// The components are perturbed directly and the result is not renormalised, so
				// large intensities distort the rotation.
				_cachedTransform.localRotation = new Quaternion(
					_originalLocalRotation.x + Random.Range (-_currentShakeIntensity, _currentShakeIntensity) * .02f,
					_originalLocalRotation.y + Random.Range (-_currentShakeIntensity, _currentShakeIntensity) * .02f,
					_originalLocalRotation.z + Random.Range (-_currentShakeIntensity, _currentShakeIntensity) * .02f,
					_originalLocalRotation.w + Random.Range (-_currentShakeIntensity, _currentShakeIntensity) * .02f);
			}
			else
			{
				// The pose is restored on the frame after the intensity reaches zero, and the
				// component turns itself off until the next shake.
				this.enabled = false;
				if(_isShaking)
				{
					_cachedTransform.localPosition = _originalLocalPosition;
					_cachedTransform.localRotation = _originalLocalRotation;
					_isShaking = false;
				}
			}

			if(!m_ignoreTimeScale)
			{
				// The intensity falls linearly to zero over the duration; a zero duration makes
				// this division by zero.
				_currentShakeIntensity -= Time.deltaTime / m_shakeDuraion * m_shakeIntensity;
			}
			else
			{
				_currentShakeIntensity -= _realTimeData.m_realTimeDelta / m_shakeDuraion * m_shakeIntensity;
			}
		}
		
		//	Shake the object for the given duration with the given intensity.
		public void Shake() 
		{ 
			// The pose is captured only when no shake is running, so shaking again mid-shake
			// keeps the original rest pose.
			enabled = true;

			if(!_isShaking)
			{
				_originalLocalPosition = _cachedTransform.localPosition;
				_originalLocalRotation = _cachedTransform.localRotation;
				_isShaking = true;
			}

			_currentShakeIntensity = m_shakeIntensity; 
		}
	}
}
