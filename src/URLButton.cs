/*
 * Opens m_url through Application.OpenURL when NGUI sends this object a click.
 */
using UnityEngine;

public class URLButton : MonoBehaviour 
{
	public string m_url;

	void OnClick()
	{
		Application.OpenURL(m_url);
	}
}
