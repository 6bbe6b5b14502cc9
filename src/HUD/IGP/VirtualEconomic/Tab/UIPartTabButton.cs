/*
 * A tab button that describes the part or set it selects, built as a fresh TabCustomizeInfo on
 * each read.
 */
using Fenrivel.Customization;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab {
	public class UIPartTabButton : UITabButton {
		[SerializeField]
		private EPart _modelPart;
		[SerializeField]
		private ESetType _set;

		/// <summary>
		/// In the editor, choosing any set type clears the part, so a set tab does not also carry a
		/// part.
		/// </summary>
		private void OnValidate() {
			if (_set != 0) {
				_modelPart = EPart.NONE;
			}
		}

		public TabCustomizeInfo m_tabCustomizeInfo {
			get {
				return new TabCustomizeInfo(_modelPart, _set);
			}
		}
	}
}
