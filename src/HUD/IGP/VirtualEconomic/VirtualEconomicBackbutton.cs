/*
 * On click, passes the currently chosen model category to the main menu scene as a stored
 * "ModelCategory" message, then loads that scene. VirtualEconomicHUD.Exit does the same with its
 * own category.
 */
using UnityEngine;
using Fenrivel.Scene;
using Fenrivel.Factory;
using Fenrivel.Customization;

namespace Fenrivel.HUD.IGP.VirtualEconomic {
	public class VirtualEconomicBackbutton : MonoBehaviour {

		[SerializeField]
		private ModelCategoryButton _modelCategoryButton;

		private void OnClick() {
			SceneManager sceneManager = ApplicationFactory.GetSceneManager();
			// The message is stored before the load call so that the next scene can read it.
			sceneManager.StoreMessage(
				"ModelCategory", 
				SceneCollection.NewMainMenuScene, 
				_modelCategoryButton.m_currentModelCategory
				);
			Application.LoadLevel(SceneCollection.NewMainMenuScene);
		}
	}
}
