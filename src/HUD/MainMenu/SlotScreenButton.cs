/*
 * Loads the slot scene once the button is released.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.MainMenu{
	public class SlotScreenButton : MonoBehaviour {
		
		private void OnPress(bool isPress){
			if(isPress == false){
				Application.LoadLevel(SceneCollection.SlotScene);
			}
		}
	}
}
