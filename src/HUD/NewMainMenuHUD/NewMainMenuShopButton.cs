/*
 * Loads the shop scene when this object receives an OnClick message.
 */
using Fenrivel.Factory;
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuShopButton : MonoBehaviour 
	{
		private void OnClick()
		{
			Application.LoadLevel(SceneCollection.ShopScene);
		}
	}
}
