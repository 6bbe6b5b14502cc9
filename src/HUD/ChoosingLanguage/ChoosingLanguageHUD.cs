/*
 * Lets the player pick a language, or skips the choice. With no previous scene recorded and a
 * language already saved, it goes straight to the splash scene. Otherwise it shows the buttons,
 * and when reached from another scene it returns there afterwards. Each button stores a fixed
 * language name, saves the game setting, switches localization and loads the next scene.
 */
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD.ChoosingLanguage
{
    public class ChoosingLanguageHUD : MonoBehaviour
    {
        [SerializeField]
        private GameObject _hudParent;
        [SerializeField]
        private ButtonCallBack _englishButton;
        [SerializeField]
        private ButtonCallBack _malayButton;

        private string _nextScene;
        private Fenrivel.Setting.GameSetting _gameSetting;

        private void Start()
        {
            _englishButton.m_OnClick += OnEnglishButtonClick;
            _malayButton.m_OnClick += OnMalayButtonClick;

            _gameSetting = Factory.ApplicationFactory.GetGameSetting();
            SceneManager sceneManager = Factory.ApplicationFactory.GetSceneManager();
            // This is the default target; it is replaced by the previous scene when this screen
            // was opened from elsewhere.
            _nextScene = SceneCollection.SplashScene;
            // With no previous scene, a non-null stored language skips the menu entirely. A null
            // language means none has been chosen yet, so the buttons are shown.
            if (sceneManager.m_previousScene == null)
            {
                if (Factory.ApplicationFactory.GetGameSetting().m_otherSetting.m_selectedLanguage != null)
                {
                    GotoNextScene();
                }
                else
                {
                    _hudParent.SetActive(true);
                }
            }
            else
            {
                _hudParent.SetActive(true);
                _nextScene = sceneManager.m_previousScene;
            }
        }

        private void GotoNextScene()
        {
            Application.LoadLevel(_nextScene);
        }
        
        private void OnEnglishButtonClick()
        {
            // Saving here is what lets Start skip this screen on the next launch, because Start
            // checks for a non-null stored language.
            _gameSetting.m_otherSetting.m_selectedLanguage = "ENGLISH";
            _gameSetting.SaveToLocalStorage();
            GameLocalization.GameLocalizationManager.ChangeLanguage(_gameSetting.m_otherSetting.m_selectedLanguage);
            GotoNextScene();
        }
        
        private void OnMalayButtonClick()
        {
            _gameSetting.m_otherSetting.m_selectedLanguage = "BAHASA MELAYU";
            _gameSetting.SaveToLocalStorage();
            GameLocalization.GameLocalizationManager.ChangeLanguage(_gameSetting.m_otherSetting.m_selectedLanguage);
            GotoNextScene();
        }
    }
}
