/*
 * Loads the control-selection scene when NGUI's OnPress reports that the press was released.
 */
using UnityEngine;
using Fenrivel.Scene;
using Fenrivel.HUD.Loading;

namespace Fenrivel.HUD
{
	public class PlayButton : MonoBehaviour 
	{
		public LoadingSceneHUD m_loadingSceneHUD;

		private void OnPress(bool isPress)
		{
			if (!isPress)
			{
				Application.LoadLevel(SceneCollection.ChoosingControlScene);
			}
		}
	}
}
