/*
 * Loads the control-selection scene when this object is clicked.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuPlayButton : MonoBehaviour
	{
		void OnClick()
		{
			Application.LoadLevel(SceneCollection.ChoosingControlScene);
		}
	}
}
