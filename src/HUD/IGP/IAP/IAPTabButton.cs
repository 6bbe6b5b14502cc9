/*
 * Tab button placed at its rest position plus m_offsetYWhenActive when selected and plus
 * m_offsetYWhenInactive when not. It tweens between the two in play mode and snaps between them in
 * the editor.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPTabButton : UITabButton 
	{
		public EIAPTabType m_type;
		public float m_offsetYWhenActive = -20;
		public float m_offsetYWhenInactive = 0;
		[SerializeField][HideInInspector]private Vector3 _startLocalPosition;
		
		protected override void OnAwake()
		{
			base.OnAwake();
			
			// A position already at rest plus either offset is not taken as a new rest position,
			// so repeated OnAwake calls keep the serialized one. For example, rest (0, 100, 0)
			// with an active offset of -20 is kept when the button sits at (0, 80, 0).
			if(pm_cachTransform.localPosition != 
				_startLocalPosition + new Vector3(0, m_offsetYWhenActive, 0)
				&& pm_cachTransform.localPosition != 
					_startLocalPosition + new Vector3(0, m_offsetYWhenInactive, 0))
			{
				_startLocalPosition = pm_cachTransform.localPosition;
			}
		
			if(m_active)
			{
				pm_cachTransform.localPosition = _startLocalPosition + new Vector3(0, m_offsetYWhenActive, 0);
			}
			else
			{
				pm_cachTransform.localPosition = _startLocalPosition + new Vector3(0, m_offsetYWhenInactive, 0);
			}
		}
		
		protected override void OnChangeActive(bool active)
		{
			base.OnChangeActive(active);
			
			if(Application.isPlaying)
			{
				if(active)
				{
					TweenPosition.Begin(gameObject, 0.25f, _startLocalPosition + new Vector3(0, m_offsetYWhenActive, 0));
				}
				else 
				{
					TweenPosition.Begin(gameObject, 0.25f, _startLocalPosition + new Vector3(0, m_offsetYWhenInactive, 0));
				}
			}
			else
			{
				// Outside play mode, the offset is applied at once by rerunning OnAwake.
				OnAwake();
			}
		}
	}
}
