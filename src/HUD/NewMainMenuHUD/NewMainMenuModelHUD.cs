/*
 * Shows either a bike model or a humanoid model in the main menu, placing, scaling and hiding them
 * according to the menu state. Two checkboxes let the player switch category. On Start, the
 * category comes from the scene message "ModelCategory", or is picked at random. The matching
 * checkbox and right-hand buttons are then set before the checkbox handlers are subscribed, and
 * the current menu state is applied. Each real category change raises me_onModelCategoryChanged,
 * which the profile panel uses to relabel its caption.
 */
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.BikePlayer;
using Fenrivel.Scene;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuModelHUD : MonoBehaviour
	{
		[SerializeField]							Transform[] 				m_modelTransforms;
		[SerializeField] 							Transform								m_radioButtonTransform;
		[SerializeField]							UIWidget					m_outfitWidget;
		[SerializeField]							Transform 					m_referenceTransform;
		[SerializeField]							GameObject					m_bikeGO;
		[SerializeField]							GameObject					m_humanGO;
		[SerializeField]							PlayerTrickPreviewAnimation m_trickPreviewAnimation;
		[SerializeField]							UICheckbox 					m_bikeCheckBox;
		[SerializeField]							UICheckbox 					m_humanCheckBox;
		[SerializeField]							NewMainMenuRightButtonsPanel m_rightButtonPanel;
		[SerializeField]							NewMainMenuHUD 				m_newMainMenuHUD;
		[SerializeField]							CustomizationControl[] 		m_controls;
		[SerializeField] 							Rect 						m_activeLeaderboardRotationArea;
		[SerializeField] 							Rect 						m_activeOutfitterLeaderboardRotationArea;
													/// <summary>
													/// Captured in Start from the reference transform and
													/// restored for every state except OUTFITSHOP.
													/// </summary>
													Vector3 					m_modelLeaderboardPos;

		#region public properties
		[SerializeField]							Vector3						m_modelNormalScale					= new Vector3(0.8f, 0.8f, 0.8f);
		[SerializeField]							Vector3						m_modelBigScale						= new Vector3(1.0f, 1.0f, 1.0f);
		public event System.Action<EModelCategory> me_onModelCategoryChanged;
		public EModelCategory 					m_modelCategory  					{ get; private set; }
		#endregion

		void Start()
		{
			m_modelCategory = EModelCategory.NONE;
			SceneManager sceneManager = ApplicationFactory.GetSceneManager();

			// Get the last model selected
			object msg = sceneManager.GetMessage("ModelCategory");
			if (msg != null && msg is EModelCategory)
			{
				m_modelCategory = (EModelCategory)msg;
				m_bikeCheckBox.isChecked = m_modelCategory == EModelCategory.BIKE;
			}
			else
			{
				// Random.Range with int arguments excludes the upper bound, so this yields 0 or 1:
				// an even chance of bike or humanoid.
				m_modelCategory = Random.Range(0, 2) == 0 ? EModelCategory.BIKE : EModelCategory.HUMANOID;
			}

			// Emulate button press
			if (m_modelCategory == EModelCategory.BIKE)
			{
				// The checkboxes are set before the handlers are subscribed below, so this initial
				// state does not run OnBikeStateChange or OnHumanStateChange and does not raise
				// the event.
				m_bikeCheckBox.isChecked = true;
				m_rightButtonPanel.SetButtonsForBike();
			}
			else
			{
				m_humanCheckBox.isChecked = true;
				m_rightButtonPanel.SetButtonsForHuman();
			}

			// subscribe when model changes
			m_bikeCheckBox.onStateChange += OnBikeStateChange;
			m_humanCheckBox.onStateChange += OnHumanStateChange;
			m_modelLeaderboardPos = m_referenceTransform.localPosition;

			m_newMainMenuHUD.me_onNewMainMenuStateChange += OnNewMainMenuStateChange;
			UpdateHUD(m_newMainMenuHUD.m_state);
		}

		void ScaleModel(EModelScale scale)
		{
			var modelScale = m_modelNormalScale;
			if (scale == EModelScale.BIG)
			{
				modelScale = m_modelBigScale;
			}
			for (int i = 0; i < m_modelTransforms.Length; ++i)
			{
				m_modelTransforms[i].localScale = modelScale;
			}
		}

		/// <summary>
		/// In the outfit shop, x is placed halfway between the outfit widget's right edge and
		/// orthographicSize * aspect, which is used as the view's right edge. Example: a widget
		/// edge of 0.4 and a right edge of 1.6 give newX 1.0. The result is rounded to whole local
		/// units, and y is fixed at 80.
		/// </summary>
		void OffsetModel(ENewMainMenuState mainMenuState)
		{
			if (mainMenuState == ENewMainMenuState.OUTFITSHOP)
			{
				var bounds = NGUIMath.CalculateAbsoluteWidgetBounds(m_outfitWidget.transform);
				var camera = UICamera.FindCameraForLayer(gameObject.layer);
				var topRight = new Vector3(camera.cachedCamera.orthographicSize * camera.cachedCamera.aspect, 0.0f, 0.0f);
				float newX = bounds.max.x + 0.5f * (topRight.x - bounds.max.x); // half of the remaining space will be the padding
				var newPos = m_referenceTransform.InverseTransformPoint(new Vector3(newX, 0.0f, 0.0f));
				var localPos = m_referenceTransform.localPosition;
				localPos.x = Mathf.Round(newPos.x);
				localPos.y = 80.0f;
				m_referenceTransform.localPosition = localPos;
			}
			else
			{
				m_referenceTransform.localPosition = m_modelLeaderboardPos;
			}
		}

		/// <summary>
		/// Every customization control gets the same rect.
		/// </summary>
		void SetActiveRotationArea(Rect rect)
		{
			for (int i = 0; i < m_controls.Length; ++i)
			{
				m_controls[i].m_activeArea = rect;
			}
		}

		/// <summary>
		/// LEADERBOARD shows the chosen model at normal scale and OUTFITSHOP shows it at big scale.
		/// UPGRADE and the two trick shop states hide both models, and the trick shop states also
		/// show the trick preview. TRICKSHOP_CHOOSE_DECK only turns the preview off and leaves the
		/// models as they were. Any other state only moves the reference transform.
		/// </summary>
		void UpdateHUD(ENewMainMenuState state)
		{
			OffsetModel(state);
			if (state == ENewMainMenuState.LEADERBOARD)
			{
				m_trickPreviewAnimation.EnablePreviewModel(false);
				UpdateModel();
				ScaleModel(EModelScale.NORMAL);
				SetActiveRotationArea(m_activeLeaderboardRotationArea);
			}
			else if (state == ENewMainMenuState.OUTFITSHOP)
			{
				m_trickPreviewAnimation.EnablePreviewModel(false);
				UpdateModel();
				ScaleModel(EModelScale.BIG);
				SetActiveRotationArea(m_activeOutfitterLeaderboardRotationArea);
			}
			else if (state == ENewMainMenuState.UPGRADE)
			{
				m_trickPreviewAnimation.EnablePreviewModel(false);
				m_bikeGO.SetActive(false);
				m_humanGO.SetActive(false);
			}
			else if (state == ENewMainMenuState.TRICKSHOP)
			{
				m_trickPreviewAnimation.EnablePreviewModel(true);
				m_bikeGO.SetActive(false);
				m_humanGO.SetActive(false);
			}
			else if (state == ENewMainMenuState.TRICKSHOP_INVENTORY)
			{
				m_humanGO.SetActive(false);
				m_bikeGO.SetActive(false);

				m_trickPreviewAnimation.EnablePreviewModel(true);
			}
			else if (state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK)
			{
				m_trickPreviewAnimation.EnablePreviewModel(false);
			}
		}

		void OnNewMainMenuStateChange(ENewMainMenuState state)
		{
			UpdateHUD(state);
		}

		/// <summary>
		/// Clearing the event drops all of its subscribers when this object goes away.
		/// </summary>
		void OnDestroy()
		{
			m_bikeCheckBox.onStateChange -= OnBikeStateChange;
			m_humanCheckBox.onStateChange -= OnHumanStateChange;
			me_onModelCategoryChanged = null;
		}

		void OnBikeStateChange(bool choose)
		{
			// The guard ignores uncheck events and reselection of the current category, so the
			// event fires only on an actual change.
			if (choose && m_modelCategory != EModelCategory.BIKE)
			{
				m_modelCategory = EModelCategory.BIKE;
				UpdateModel();
				m_rightButtonPanel.SetButtonsForBike();
				if (me_onModelCategoryChanged != null)
				{
					me_onModelCategoryChanged(EModelCategory.BIKE);
				}
			}
		}

		void OnHumanStateChange(bool choose)
		{
			if (choose && m_modelCategory != EModelCategory.HUMANOID)
			{
				m_modelCategory = EModelCategory.HUMANOID;
				UpdateModel();
				m_rightButtonPanel.SetButtonsForHuman();
				if (me_onModelCategoryChanged != null)
				{
					me_onModelCategoryChanged(EModelCategory.HUMANOID);
				}
			}
		}

		void UpdateModel()
		{
			m_humanGO.SetActive(m_modelCategory == EModelCategory.HUMANOID);
			m_bikeGO.SetActive(m_modelCategory == EModelCategory.BIKE);
		}
	}
}
