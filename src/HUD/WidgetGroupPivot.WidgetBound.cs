using UnityEngine;

namespace Fenrivel.HUD
{
	public partial class WidgetGroupPivot
	{
#region Method

		/// <summary>
		/// The room an active widget takes in the row: its size, scaled as in UpdatePivot, about
		/// its pivot.
		/// </summary>
		private void	GetActiveWidgetBound( UIWidget widget, out Bounds bound) {
			bound	= new Bounds( Vector3.zero, Vector3.Scale( widget.cachedTransform.localScale, widget.relativeSize));
		}

		/// <summary>
		/// An inactive widget takes no room.
		/// </summary>
		private void	GetInactiveWidgetBound( UIWidget widget, out Bounds bound) {
			bound	= new Bounds( Vector3.zero, Vector3.zero);
		}

#endregion
	}
}
