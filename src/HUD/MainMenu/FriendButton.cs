/*
 * Loads the new main menu scene when the button is released.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.MainMenu{
	public class FriendButton : MonoBehaviour {
		
		void OnPress (bool isPress) {
			if(isPress == false){
				Application.LoadLevel(SceneCollection.NewMainMenuScene);
			}
		}
	}
}
