/*
 * Restarts a scale tween on the coin display each time the coin-collected animation-finished event
 * arrives; with no tween assigned it only logs a warning and never subscribes.
 */
using UnityEngine;
using Fenrivel.Events;
namespace Fenrivel.HUD.WhilePlayHUD
{
public class CoinUIShake : EventMonoBehavior 
{
	public TweenScale m_tweenScale;
	
	// Use this for initialization
	void Start () 
	{
		if(m_tweenScale!=null)
		{
			InitializeEventClient();
			RegisterCallBackForEvent(OnFinishCollectedCoinAnim,EMTBEventType.COIN_COLLECTED_ANIM_FIN);
		}
		else
		{
			Debug.LogWarning("Missing tweenScale for coin ui animation. Disable animation on coin ui");
		}
	}
	
	void OnFinishCollectedCoinAnim()
	{
		m_tweenScale.Reset();
		m_tweenScale.Play(true);
	}
}
}
