/*
 * Shows one colour choice: Awake clears the highlight and the used marker, Start tints the swatch
 * with the assigned good's colour, and a click passes that good to the colour panel. Both the good
 * and the panel must be assigned before Start runs and before any click.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class CustomizeColorHUD : MonoBehaviour
	{
		public UISprite m_highlight;
		public UISprite m_usedTexture;
		public UISprite m_colorTexure;
		[HideInInspector]
		public Fenrivel.IGP.VirtualEconomic.VirtualGoodColor m_goodColor;
		
		[HideInInspector]
		public VirtualEconomicHUD m_virtualEconomicHUD;
		[HideInInspector]
		public ColorPanel m_colorPanel;
		
		/// <summary>
		/// Selection is stored only in the highlight sprite's enabled flag, so reading it returns
		/// whatever last toggled that sprite.
		/// </summary>
		public bool m_select
		{
			set
			{
				m_highlight.enabled = value;
			}
			get
			{
				return m_highlight.enabled;
			}
		}
		
		public bool m_used
		{
			set
			{
				//Dont do anything
			}
			get
			{
				return m_usedTexture.enabled;
			}
		}
		
		public Color32 m_color
		{
			get
			{
				return m_goodColor.m_color;
			}
		}
		
		protected void Awake()
		{
			m_select = false;
			m_used  = false;
			m_usedTexture.enabled = false;
		}
		
		protected void Start()
		{
			//This is to set color
			m_colorTexure.color = m_goodColor.m_color;
		}
		
		private void OnClick()
		{
			m_colorPanel.OnSelectColor(m_goodColor);
		}
	}
}
