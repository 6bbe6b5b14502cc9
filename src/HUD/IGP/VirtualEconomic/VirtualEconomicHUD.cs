/*
 * Entry point of the customization scene. Start gathers the shared services, builds a
 * CustomizationHUDData over the model, color and outfit panels, initializes them in a fixed order,
 * and then wires the save, reset, exit and random buttons. Save and reset go through a confirm
 * popup whose callback does the work; exit asks about saving only when there are unsaved changes.
 * Leaving stores the current model category as a "ModelCategory" message for the main menu, and on
 * entry a message under the same key, if present, picks the starting category.
 */
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic {
    public class VirtualEconomicHUD : EventMonoBehavior {
        [SerializeField]
        private PopupManager _popupManager;
        [SerializeField]
        private ColorPanel _colorPanel;
        [SerializeField]
        private ModelPanel _modelPanel;
        [SerializeField]
        private OutfitPanel _outfitPanel;
        [SerializeField]
        private CustomizeSerialization _customizeSerialization;

        [SerializeField]
        private ButtonCallBack _saveCallback;
        [SerializeField]
        private ButtonCallBack _resetCallback;
        [SerializeField]
        private ButtonCallBack _exitCallback;
        [SerializeField]
        private ButtonCallBack _randomCallback;

        private CustomizationHUDData _customizationHUDData;
        void Start() {
            VirtualEconomicManager virtualMerchandiseManager = ApplicationFactory.GetVirtualEconomicManager();
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            CustomizeAssetCollection customizeAssetCollection = ApplicationFactory.GetCustomizeAssetCollection();

            _customizationHUDData = new CustomizationHUDData(virtualMerchandiseManager, playerProfile, customizeAssetCollection, _customizeSerialization, _modelPanel, _colorPanel, _outfitPanel);

            EModelCategory startModelCategory = EModelCategory.HUMANOID;

            SceneManager sceneManager = ApplicationFactory.GetSceneManager();
            // A null message leaves HUMANOID as the start. A non-null one must be a boxed
            // EModelCategory for the unboxing cast to succeed.
            object modelCategory = sceneManager.GetMessage("ModelCategory");
            if (modelCategory != null) {
                startModelCategory = (EModelCategory)modelCategory;
            }

            // The model panel receives the starting category before
            // _customizationHUDData.Initialize runs; the popup manager and the outfit and color
            // panels are set up afterwards.
            _modelPanel.Initialize(_customizationHUDData, playerProfile, _customizeSerialization, customizeAssetCollection, startModelCategory);
            _customizationHUDData.Initialize();

            _popupManager.Initialize();
            _outfitPanel.Initialize(_customizationHUDData, virtualMerchandiseManager);
            _colorPanel.Initialize(_customizationHUDData, virtualMerchandiseManager);

            _saveCallback.m_OnClick += SaveClick;
            _resetCallback.m_OnClick += ResetClick;
            _exitCallback.m_OnClick += ExitClick;
            _randomCallback.m_OnClick += RandomCustomization;
        }
        private void SaveClick() {
            // Nothing is saved here; saving happens only in SaveConfirm, after the player accepts
            // the popup.
            SimpleCustomizeConfirmPopup saveConfirmPopup = _popupManager.ShowPopup(typeof(SimpleCustomizeConfirmPopup), new object[0]) as SimpleCustomizeConfirmPopup;
            saveConfirmPopup.Set(SaveConfirm, GameLocalizationManager.GetTranslateText("Save"), GameLocalizationManager.GetTranslateText("CustomizeSaveAsk"), string.Empty);
        }

        private void SaveConfirm() {
            _customizationHUDData.SaveCurrentCustomization();
        }

        /// <summary>
        /// Used as the Save choice of the unsaved-changes popup: it saves first and then leaves the
        /// scene.
        /// </summary>
        private void SaveConfirmAndExit() {
            _customizationHUDData.SaveCurrentCustomization();
            Exit();
        }

        /// <summary>
        /// Escape, which Unity also reports for the Android back key, closes the most recent popup
        /// if one is shown. Otherwise it acts like the exit button, including the unsaved-changes
        /// prompt.
        /// </summary>
        private void Update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (_popupManager.IsShowAnyPopup()) {
                    _popupManager.HideLastPopup();
                }
                else {
                    ExitClick();
                }
            }
        }

        /// <summary>
        /// Stores the category before loading, so the main menu receives it; leaves without saving.
        /// </summary>
        private void Exit() {
            SceneManager sceneManager = ApplicationFactory.GetSceneManager();
            sceneManager.StoreMessage("ModelCategory", SceneCollection.NewMainMenuScene, _customizationHUDData.m_currentModelCategory);
            Application.LoadLevel(SceneCollection.NewMainMenuScene);
        }

        private void ExitClick() {
            if (_customizationHUDData.m_IsThereUnsavedChange) {
                AdvanceCustomizeConfirmPopup popup = _popupManager.ShowPopup(typeof(AdvanceCustomizeConfirmPopup), new object[0]) as AdvanceCustomizeConfirmPopup;
                // Save runs SaveConfirmAndExit and Ignore runs Exit, so both choices leave the
                // scene.
                popup.Set(SaveConfirmAndExit, Exit, GameLocalizationManager.GetTranslateText("Save"), GameLocalizationManager.GetTranslateText("Ignore"), GameLocalizationManager.GetTranslateText("CustomizeWarning"), string.Empty);
            }
            else {
                Exit();
            }
        }
        /// <summary>
        /// The reset is applied only after the player confirms in the popup.
        /// </summary>
        private void ResetClick() {
            SimpleCustomizeConfirmPopup resetConfirmPopup = _popupManager.ShowPopup(typeof(SimpleCustomizeConfirmPopup), new object[0]) as SimpleCustomizeConfirmPopup;
            resetConfirmPopup.Set(ResetConfirm, GameLocalizationManager.GetTranslateText("Reset"), GameLocalizationManager.GetTranslateText("CustomizeResetAsk"), string.Empty);
        }
        private void ResetConfirm() {
            _customizationHUDData.Reset();
        }

        private void RandomCustomization() {
            _customizationHUDData.RandomCustomization();
        }
    }
}
