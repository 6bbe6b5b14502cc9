/*
 * Shows a warning text with an OK button and keeps a frame sprite fitted around the content.
 * Because it has ExecuteInEditMode, Update calls AdjustFrame every frame in the editor as well as
 * in play. AdjustFrame resizes and moves the frame only when the text, the label width or the
 * content bounds have changed, or when an inspector value was edited. Setting clears the cached
 * text and width so the next frame refits. OK hides the popup and then calls the hide callback
 * straight away.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD.Facebook {
	[ExecuteInEditMode]
	public class FacebookWarningPopup:Popup {
		public UILabel m_warningLabel;
		public ButtonCallBack m_okButtonCallback;

		[SerializeField] private Vector2 _offsetScaleFrame = new Vector2(20f, 20f);
		[SerializeField] private Vector2 _offsetPosFrame = new Vector2(0f, 10f);
		[SerializeField] private UISprite _spriteFrame;
		[SerializeField] private Transform _rootContextBound;

		#region private
		private Action _onHide;
		private string _cachText;
		private int _cachLabelWidth;
		private Bounds _prevBound = new Bounds();
		#endregion
		
		#region overrideMethod
		public override bool m_dontShowOtherUntilHideThis {
			get {
				return true;
			}
		}
		
		protected override void OnInitialize(){
			base.OnInitialize ();
			m_okButtonCallback.m_OnPress = OnPressOKButton;
		}

		public override void Setting (params object[] setting){
			base.Setting (setting);
			m_warningLabel.text = setting[0] as string;
			_onHide = setting[1] as Action;
			
			//Clear for cache
			_cachText = null;
			_cachLabelWidth = 0;
		}
		
		/// <summary>
		/// When selected in the editor, this draws the absolute bounds of the content root, which
		/// helps when lining up the frame.
		/// </summary>
		private void OnDrawGizmosSelected(){
			if (_rootContextBound != null){
				Bounds szBound = NGUIMath.CalculateAbsoluteWidgetBounds(_rootContextBound);
				Gizmos.DrawWireCube(szBound.center, szBound.size);
			}
		}
		#endregion
		
		#region private method
		private void OnValidate(){
			AdjustFrame(true);
		}
		
		private void AdjustFrame(bool isSerializeChange){
			Bounds szBound = NGUIMath.CalculateRelativeWidgetBounds(_rootContextBound);
			
			if (_spriteFrame != null){
				if (m_warningLabel != null){
					//Check Parameter
					if (_rootContextBound != null){
						// Any one of these four triggers forces a refit. For example, editing an
						// offset in the inspector arrives through OnValidate with
						// isSerializeChange true, even if the text is unchanged.
						if (m_warningLabel.text != _cachText || m_warningLabel.lineWidth != _cachLabelWidth || isSerializeChange == true || _prevBound != szBound){
							_cachText = m_warningLabel.text;
							_cachLabelWidth = m_warningLabel.lineWidth;
							//Adjust frame
							Transform cachTrans = _spriteFrame.cachedTransform;
							Vector3 localScale = cachTrans.localScale;
							// The frame size is the content size plus the offset, so 300x80
							// content with the default 20x20 offset gives a 320x100 frame. Its
							// position is the content centre shifted by the default (0,10).
							localScale.x = szBound.size.x + _offsetScaleFrame.x;
							localScale.y = szBound.size.y + _offsetScaleFrame.y;
							cachTrans.localScale = localScale;
							
							Vector3 localPos = cachTrans.localPosition;
							localPos.x = szBound.center.x + _offsetPosFrame.x;
							localPos.y = szBound.center.y + _offsetPosFrame.y;
							cachTrans.localPosition = localPos;
						}
					}
				}
			}	

			// The bounds are saved even when no refit happened, so the comparison is always
			// against the previous frame.
			_prevBound = szBound;
		}
		
		void Update(){
			AdjustFrame(false);
		}
		
		private void OnPressOKButton(bool isPress){
			if (isPress == false){
				Hide(true);	
				// The callback runs as soon as Hide returns. It does not wait for a tween-finish
				// override.
				if (_onHide != null){
					_onHide();
				}
			}
		}
		#endregion
	}
}
