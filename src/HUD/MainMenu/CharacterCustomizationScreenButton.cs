/*
 * Loads the customization scene when the button is released, acting on the release rather than the
 * initial press.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.MainMenu{
	/// <summary>
	/// Handle character customize button
	/// </summary>
	public class CharacterCustomizationScreenButton : MonoBehaviour {
		
		void OnPress(bool isPress){
			if(isPress == false){
				Application.LoadLevel(SceneCollection.CustomizationScene);
			}
		}
	}
}
