/*
 * Smooths the accelerometer into a screen-roll angle around Z. Update, whose calls are compiled in
 * only for iPhone and Android builds, low-pass filters the acceleration and derives a target angle
 * from it. It then eases the current angle toward that target and exposes it in radians and
 * degrees.
 */
using System.Diagnostics;
using UnityEngine;

namespace Fenrivel.Utility
{
	public class PhoneRotation : IPhoneRotation
	{
		private readonly float _sensitivity;

		private float _targetRadian;
		private float _currentRadian;
		private float _currentDegree;
		private float _currentRadianVelocity;

		private Vector3 _currentAcceleration;


		public float m_ZRotationRadian
		{
			get
			{
				return _currentRadian;
			}
		}
		
		public float m_ZRotationDegree
		{
			get
			{
				return _currentDegree;
			}
		}

		public PhoneRotation(float sensitivity)
		{
			_sensitivity = sensitivity;
			_currentRadian = 0f;
			_targetRadian = 0f;
			_currentDegree = 0f;
		}

		public void OnDestroy()
		{
		}

		[Conditional("UNITY_IPHONE")]
		[Conditional("UNITY_ANDROID")]
		public void Update()
		{
			Vector3 accelerator = Input.acceleration;
			
			_currentAcceleration = Vector3.Lerp(_currentAcceleration, accelerator, _sensitivity * Time.deltaTime);
			
			// A device lying flat gives 0. An upright device on its side gives a quarter turn with
			// sign opposite to x, where x/y would divide by about zero. Any other pose gives
			// atan(x/y).
			if(_currentAcceleration.z > 0.8f || _currentAcceleration.z < -0.8f)
			{
				_targetRadian = 0f;
			}
			else if(Mathf.Approximately(_currentAcceleration.y, 0f) && _currentAcceleration.x > 0.8f)
			{
				_targetRadian = - Mathf.PI * 0.5f;
			}
			else if(Mathf.Approximately(_currentAcceleration.y, 0f) && _currentAcceleration.x < -0.8f)
			{
				_targetRadian = Mathf.PI * 0.5f;
			}
			else
			{
				_targetRadian = Mathf.Atan(_currentAcceleration.x / _currentAcceleration.y);
			}
			
			// Dividing by timeScale keeps easing speed in real time, and a paused game (scale 0)
			// skips the update.
			if(Time.timeScale != 0)
			{
				_currentRadian = Mathf.Lerp(_currentRadian, _targetRadian, _sensitivity * 2f * Time.deltaTime / Time.timeScale);

				// Example: 0.12345 rad rounds to 0.123, and 0.123 × 57.2958 ≈ 7.047 degrees rounds
				// to 7.05.
				_currentRadian = 1f * 0.001f * Mathf.Round(_currentRadian * 1000f); // 3 decimal places
				_currentDegree = 1f * 0.01f * Mathf.Round(_currentRadian * Mathf.Rad2Deg * 100f); // 2 decimal places
			}
		}
	}
}
