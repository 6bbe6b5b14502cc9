/*
 * Each frame places m_endSprite at this object's x plus its x scale, less a fifth of the end
 * sprite's own x scale.
 */
using UnityEngine;
namespace Fenrivel.HUD.WhilePlayHUD
{
public class BarEndSprite : EventMonoBehavior {

	public UISprite m_endSprite;
	void Start () 
	{
	}
	
	void Update () 
	{
		Vector3 _pos = m_endSprite.transform.localPosition;
		_pos.x = gameObject.transform.localPosition.x + gameObject.transform.localScale.x - m_endSprite.transform.localScale.x/5;
		
		m_endSprite.gameObject.transform.localPosition = _pos;
	}
}
}
