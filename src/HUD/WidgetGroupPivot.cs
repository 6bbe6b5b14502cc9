/*
 * Lays out a group of NGUI widgets in one row centred on the local origin, in the editor as well
 * as in play. UpdatePivot sums the widths of the counted widgets, places each centre left to right
 * with _gap between them, and then calls UpdateWidgetBounds to fill the bound cache. Update
 * re-runs the layout whenever IsWidgetChanged finds the cache missing, sized differently or
 * different from a widget's current bound. OnValidate re-runs it when the gap is edited.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
	[ExecuteInEditMode]
	public partial class WidgetGroupPivot : MonoBehaviour
	{
#region Field

		//	Serialized
		#region	Serialized

		[SerializeField]
		private EWidgetGroupPivot		_position;

		[SerializeField]
		private UIWidget[]				_widgets;

		[SerializeField]
		private float					_gap	= 10f;

		/// <summary>
		/// When set, widgets that are disabled or inactive in the hierarchy take no space in the
		/// row.
		/// </summary>
		[SerializeField]
		private bool					_hideInactive;

		#endregion

		/// <summary>
		/// Parallel to _widgets; null until the first UpdatePivot, and a length mismatch forces a
		/// rebuild.
		/// </summary>
		private Bounds[]				_widgetLocalBounds;
		/// <summary>
		/// Starts equal to _gap's default, so OnValidate only re-lays out when the value really
		/// changes.
		/// </summary>
		private float					_previousGap	= 10f;

#endregion

#region Method

		private void OnValidate() {
			if( _previousGap != _gap) {
				_previousGap	= _gap;
				UpdatePivot();
			}
		}

		private void	Start() {
			UpdatePivot();
		}

		private void	UpdateWidgetBounds() {
			if(		_widgetLocalBounds == null
				||	_widgetLocalBounds.Length != _widgets.Length) {
				_widgetLocalBounds	= new Bounds[_widgets.Length];
				for( int i = 0; i < _widgets.Length; ++i) {
					// Null entries keep a default Bounds in the cache.
					if( _widgets[i] != null) {
						if(		!_hideInactive
							||	_widgets[i].enabled && _widgets[i].gameObject.activeInHierarchy) {
							GetActiveWidgetBound( _widgets[i], out _widgetLocalBounds[i]);
						}
						else {
							GetInactiveWidgetBound( _widgets[i], out _widgetLocalBounds[i]);
						}
					}
				}
			}
		}

		private bool	IsWidgetChanged() {
			if(		_widgetLocalBounds == null
				||	_widgetLocalBounds.Length != _widgets.Length) {
				return true;
			}

			for( int i = 0; i < _widgets.Length; ++i) {
				if( _widgets[i] != null) {
					// Each widget is checked against the bound that matches its current enabled
					// and active status, so toggling or resizing a widget triggers a re-layout.
					bool	active		= _widgets[i].enabled && _widgets[i].gameObject.activeInHierarchy;
					Bounds	activeBound;
					GetActiveWidgetBound( _widgets[i], out activeBound);
					Bounds	inactiveBound;
					GetInactiveWidgetBound( _widgets[i], out inactiveBound);

					if(		(		active
								&&	(	_widgetLocalBounds[i] != activeBound))
						||	(	!active
								&&	(	_widgetLocalBounds[i] != inactiveBound))) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Snaps positions to whole units; Mathf.Round sends .5 to the even neighbour, so 2.5
		/// becomes 2.
		/// </summary>
		private void	Round( ref Vector3 vec) {
			vec.x		= Mathf.Round( vec.x);
			vec.y		= Mathf.Round( vec.y);
			vec.z		= Mathf.Round( vec.z);
		}

		private void	UpdatePivot() {
			if( _widgets != null && _widgets.Length > 0) {
				// Only HORIZONTAL_LEFT moves widgets; other values just refresh the bound cache.
				if( _position == EWidgetGroupPivot.HORIZONTAL_LEFT) {
					int		widgetCount		= 0;
					float	groupWidth		= 0;
					for( int i = 0; i < _widgets.Length; ++i) {
						if( _widgets[i] == null) {
							// A null entry ends UpdatePivot before any widget moves or any bound
							// is cached.
							return;
						}

						if( _hideInactive && !(_widgets[i].enabled && _widgets[i].gameObject.activeInHierarchy)) {
							continue;
						}
						++widgetCount;
						groupWidth			+= _widgets[i].cachedTransform.localScale.x * _widgets[i].relativeSize.x;
					}
					groupWidth				= groupWidth + _gap * (widgetCount - 1);	//	All widget and gap between they.

					// With widths 100 and 50 and a gap of 10, groupWidth is 160 and positionX
					// starts at -80. The centres land at -30 and then 55, so the row spans -80 to
					// 80.
					float	positionX		= 0.5f * -groupWidth;
					for( int i = 0; i < _widgets.Length; ++i) {
						if( _hideInactive && !(_widgets[i].enabled && _widgets[i].gameObject.activeInHierarchy)) {
							continue;
						}
						float			width		= _widgets[i].cachedTransform.localScale.x * _widgets[i].relativeSize.x;
						// y is forced to 0 and the widget's own z is kept.
						Vector3			localPos	= new Vector3( positionX + width * 0.5f, 0f, _widgets[i].cachedTransform.localPosition.z);
						Round( ref localPos);

						//	Set widget position.
						_widgets[i].cachedTransform.localPosition	= localPos;

						//	Position next widget.
						positionX				+= width + _gap;
					}
				}

				//	Cache the widgets bound to check widget state change.
				UpdateWidgetBounds();
			}
		}

		private void	Update() {
			if( IsWidgetChanged()) {
				UpdatePivot();
			}
		}

#endregion
	}
}
