/*
 * Computes screen-to-reference scale factors in Awake, then in Start multiplies the local scale of
 * each listed object by the height or width factor.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
	public class HUDScaleManager : MonoBehaviour
	{
		public GameObject[] m_hudHeightScaleEntryList;
		public GameObject[] m_hudWidthScaleEntryList;
		
		public static float HUD_WIDTH_SCALE { get; private set; }
		public static float HUD_HEIGHT_SCALE { get; private set; }
		
		// To Support Both 4 : 3 and 16 : 9 Device.
		// http://www.resolutionbench.com/
		// We Choose a Balance Bewteen 4 : 3 and 16 : 9, Which is 1.5 : 1
		private static readonly int BASE_WIDTH_RESOLUTION = 960;
		private static readonly int BASE_HEIGHT_RESOLUTION = 640;
		
		private void Awake()
		{
			// The reference is 960 by 640, so a 1136 by 640 screen gives a width scale of about
			// 1.18 and a height scale of 1.0.
			HUD_WIDTH_SCALE = (float)Screen.width / ((float)BASE_WIDTH_RESOLUTION);
			HUD_HEIGHT_SCALE = (float)Screen.height / ((float)BASE_HEIGHT_RESOLUTION);
		}
		
		private void Start()
		{
			if(m_hudHeightScaleEntryList != null)
			{
				// Scaling is multiplicative and runs once per Start, so an object placed in both
				// lists gets both factors.
				foreach(GameObject gameObject in m_hudHeightScaleEntryList)
				{
					gameObject.transform.localScale = gameObject.transform.localScale * HUD_HEIGHT_SCALE;
				}
			}
			if(m_hudWidthScaleEntryList != null)
			{
				foreach(GameObject gameObject in m_hudWidthScaleEntryList)
				{
					gameObject.transform.localScale = gameObject.transform.localScale * HUD_WIDTH_SCALE;;
				}
			}
		}

	}
}
