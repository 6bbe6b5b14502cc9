using UnityEngine;

namespace Fenrivel.Particles
{
	/// <summary>
	/// Steps the particles with real elapsed time so they keep playing while the time scale is
	/// zero.
	/// </summary>
	public class ParticleIgnoreTimeScale : IgnoreTimeScale
	{
		public bool m_prewarm;
		ParticleSystem _particle;

		// Use this for initialization
		void Start () 
		{
			_particle = particleSystem;
			_particle.playOnAwake = false;
			if(m_prewarm)
			{
				// Running one full lifetime at start shows the effect already filled in.
				_particle.Simulate(_particle.startLifetime, true, true);
			}
		}
		
		// Update is called once per frame
		void Update () 
		{
			float deltaTime = UpdateRealTimeDelta();
			// restart false continues from the current state instead of resetting each frame.
			_particle.Simulate(deltaTime, true, false);
		}
	}
}
