/*
 * Before the inherited 3D-to-NGUI positioning runs, each frame it points the reference transform
 * at the character name anchor when that anchor is active in the hierarchy, otherwise at the bike
 * name anchor; if neither is active, the previous reference is kept. It also runs in edit mode.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	[ExecuteInEditMode]
	public class NewMainMenuCharNamePos : AdjustNGUIPosBaseOn3D {
		[SerializeField] private Transform _characterNameReferenceTransform;
		[SerializeField] private Transform _bikeNameReferenceTransform;

		protected override void Update () {
			if (_characterNameReferenceTransform != null && _characterNameReferenceTransform.gameObject.activeInHierarchy) {
				m_ReferenceTransform = _characterNameReferenceTransform;
			}else if (_bikeNameReferenceTransform != null && _bikeNameReferenceTransform.gameObject.activeInHierarchy) {
				m_ReferenceTransform = _bikeNameReferenceTransform;
			}
			base.Update();
		}
	}
}
