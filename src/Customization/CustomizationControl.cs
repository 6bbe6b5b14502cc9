/*
 * Rotates the object around its vertical axis as the first tracked finger drags horizontally
 * inside an active region given as screen fractions. A finger id of zero means no finger is
 * tracked, and the id resets once no touches remain.
 */
namespace Fenrivel.Customization
{
	using UnityEngine;
	
	public class CustomizationControl : MonoBehaviour
	{
		public Rect m_activeArea = new Rect(0f, 0f, 1f, 1f);
		public float m_sensitivity = 0.5f;
		private Transform _cachTransform;
		/// <summary>
		/// 此為比較特例，如果是兩隻手指的轉向會壞，故此ID會先紀錄的第一隻手，如果放開時會做重設。
		/// </summary>
		private int _firstFingerID;
		
		private void Start()
		{
			this._cachTransform = this.transform;
            this._firstFingerID = 0;
		}
		
		private void Update()
		{
			if (Input.touches.Length > 0)
			{
				if (this._firstFingerID == 0)							//如果是第一根指頭碰荷幕，就先referenece固定下。
				{
					this._firstFingerID = Input.touches[0].fingerId;
				}
				
				foreach (Touch t in Input.touches)
				{
					if (this._firstFingerID == t.fingerId)				//假如是第一個referece的Finger，做旋轉。
					{
						// Position is divided by screen size, so the default rect (0, 0, 1, 1)
						// accepts the whole screen. All four bounds are inclusive.
						if (t.position.x / Screen.width <= m_activeArea.x + m_activeArea.width)
						{
							if (t.position.y / Screen.height <= m_activeArea.y + m_activeArea.height)
							{
								if (t.position.x / Screen.width >= m_activeArea.x)
								{
									if (t.position.y / Screen.height >= m_activeArea.y)
									{
										// The turn is 1080 times the drag's width fraction times
										// sensitivity, negated so it runs opposite to the
										// horizontal drag. Example: a rightward drag of the full
										// screen width with sensitivity 0.5 turns by -540 degrees.
										this._cachTransform.Rotate(new Vector3(0, -((1080 * t.deltaPosition.x) / Screen.width) * m_sensitivity, 0));
									}
								}
							}
						}
					}
				}
			}
			else
			{
				this._firstFingerID = 0;
			}
		}
	}
}
