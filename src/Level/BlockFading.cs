using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// Fades a newly placed block in: the alpha of its renderers' material colour goes from 0 to
	/// 1 over m_fadeInDuration seconds.
	/// </summary>
	public class BlockFading : MonoBehaviour
	{
		public float m_fadeInDuration = 1.0f;

		private Renderer[] _renderers;
		private float _fadeTime;

		public void StartFadeIn()
		{
			_renderers = GetComponentsInChildren<Renderer>();
			_fadeTime = 0.0f;
			SetAlpha(0.0f);
		}

		void Update()
		{
			if (_renderers == null)
			{
				return;
			}
			_fadeTime += Time.deltaTime;
			float alpha = m_fadeInDuration > 0.0f ? Mathf.Clamp01(_fadeTime / m_fadeInDuration) : 1.0f;
			SetAlpha(alpha);
			if (alpha >= 1.0f)
			{
				_renderers = null;
			}
		}

		private void SetAlpha(float alpha)
		{
			foreach (Renderer blockRenderer in _renderers)
			{
				Color color = blockRenderer.material.color;
				color.a = alpha;
				blockRenderer.material.color = color;
			}
		}
	}
}
