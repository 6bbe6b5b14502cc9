using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.MainMenu{
	/// <summary>
	/// Handle home button using in customization screen
	/// </summary>
	public class HomeButton : MonoBehaviour {
		/// <summary>
		/// Returns to the main menu scene when the button is released.
		/// </summary>
		void OnPress (bool isPress) {
			if(isPress == false){
				Application.LoadLevel(SceneCollection.NewMainMenuScene);
			}
		}
	}
}
