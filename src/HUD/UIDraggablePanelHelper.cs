using UnityEngine;

namespace Fenrivel.HUD
{
	public static class UIDraggablePanelHelper
	{
		/// <summary>
		/// Get the normalize pos x, which mean the pos x is in the range of [0, 1].
		/// [0,1] are two edges. If the value is 0 mean that content is completely on left.
		/// If the value is [1] mean that current content is completely on right.
		/// If the value is [0.5] mean that current content is at the center.
		/// </summary>
		public static float GetNormalizePosX(UIDraggablePanel uiDraggablePanel)
		{
			UIPanel panel = uiDraggablePanel.panel;
			Bounds b = uiDraggablePanel.bounds;	
			
			Vector4 clip = uiDraggablePanel.panel.clipRange;
			float hx = clip.z * 0.5f;
			float left = b.min.x + hx;
			float right = b.max.x - hx;

			// Soft clipping lets content scroll further by the softness on each side, so the range
			// widens by it.
			if (panel.clipping == UIDrawCall.Clipping.SoftClip)
			{
				left -= panel.clipSoftness.x;
				right += panel.clipSoftness.x;
			}

			// Equal limits mean the content is exactly as wide as the view, so the division would
			// be by zero; 0 is returned instead.
			if (left != right)
			{
				// Maps the clip centre from the left limit to the right limit. Example: bounds x
				// in [0, 1000], clip width 400 gives limits 200 and 800, so a centre of 500
				// returns 0.5.
				return (clip.x - left) / (right - left) ;
			}
			else
			{
				return 0f;
			}
		}

		/// <summary>
		/// Similar to the Normalize pos x. This method calculate the normalize pos y.
		/// </summary>
		public static float GetNormalizePosY(UIDraggablePanel uiDraggablePanel)
		{
			UIPanel panel = uiDraggablePanel.panel;
			Bounds b = uiDraggablePanel.bounds;	
			
			Vector4 clip = uiDraggablePanel.panel.clipRange;
			float hy = clip.w * 0.5f;
			float top = b.min.y + hy;
			float bottom = b.max.y - hy;
			
			if (panel.clipping == UIDrawCall.Clipping.SoftClip)
			{
				top -= panel.clipSoftness.y;
				bottom += panel.clipSoftness.y;
			}
			
			// Equal limits would make the division by zero; 0 is returned instead.
			if (top != bottom)
			{
				// Measured from the upper limit, so content scrolled fully to one end gives 0 and
				// the other end gives 1, mirroring the x axis.
				return (clip.y - bottom) / (top - bottom) ; 
			}
			else
			{
				return 0f;
			}
		}

		/// <summary>
		/// Check whether current scroll panel/list can move horizontal. 
		/// </summary>
		public static bool CanPanelMoveHorizontal(UIDraggablePanel uiDraggablePanel)
		{ 
			// A zero drag scale means dragging cannot move the content on that axis even when the
			// panel allows it.
			return uiDraggablePanel.shouldMoveHorizontally && !Mathf.Approximately(uiDraggablePanel.scale.x, 0f);  
		} 
		
		/// <summary>
		/// Check whether current scroll panel/list can move vertically. 
		/// </summary>
		public static bool CanPanelMoveVertical(UIDraggablePanel uiDraggablePanel)
		{ 
			return uiDraggablePanel.shouldMoveVertically && !Mathf.Approximately(uiDraggablePanel.scale.y, 0f);  
		} 
		 
		/// <summary>
		/// Check if the is content fit within the panel/list.
		/// If the content fit, return true.
		/// Else return false.
		/// You can ignore the out of bound error when checking.
		/// <para>For example: with <value>allowOutOfBoundError</value> "0.1f" means that, 
		/// bound's position + (1 + 0.1f) * bound's extend
		/// </para>
		/// </summary>
		public static bool IsContentFit(UIDraggablePanel uiDraggablePanel, float allowOutOfBoundError)
		{
			Bounds b = uiDraggablePanel.bounds;
			
			Vector4 clip = uiDraggablePanel.panel.clipRange;
			// A zero clip size means no clipping; the full screen size is then used as the half
			// extent, so the check is deliberately loose.
			float hx = clip.z == 0f ? Screen.width : clip.z * 0.5f;
			float hy = clip.w == 0f ? Screen.height : clip.w * 0.5f;
			
			// A positive error grows the bounds before the test, making the fit stricter; a
			// negative one shrinks them.
			Vector3 boundMin = b.center - (1 + allowOutOfBoundError) * b.extents;
			Vector3 boundMax = b.center + (1 + allowOutOfBoundError) * b.extents;	
			
			if (boundMin.x < clip.x - hx)
				return false;
			if (boundMax.x > clip.x + hx)
				return false;
			if (boundMin.y < clip.y - hy)
				return false;
			if (boundMax.y > clip.y + hy)
				return false;
			return true;
		}
	}
}
