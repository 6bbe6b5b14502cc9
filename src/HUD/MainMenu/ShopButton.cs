/*
 * Loads the shop scene once the button is released.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.MainMenu{
	public class ShopButton : MonoBehaviour {
		
		
		void OnPress (bool isPress) {
			if(isPress == false){
				Application.LoadLevel(SceneCollection.ShopScene);
			}
		}
	}
}
