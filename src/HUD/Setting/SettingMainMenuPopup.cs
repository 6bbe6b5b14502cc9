/*
 * A settings popup that writes each control change straight into the shared GameSetting and keeps
 * a snapshot to undo them. OnInitialize builds the localized dropdown lookups, fetches the setting
 * and its snapshot, and binds the buttons. Setting refreshes the snapshot, syncs the controls to
 * the stored values and attaches the change handlers. OK saves the live setting to local storage,
 * while Cancel copies the snapshot back over it. Facebook login and logout subscriptions last
 * until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.Scene;
using Fenrivel.Setting;
using Fenrivel.Facebook;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Setting
{
	public class SettingMainMenuPopup : Popup{
        public UISlider m_musicVolume;
        public UISlider m_soundEffectVolume;
        public UIPopupList m_graphicSettingPopup;
        public UICheckbox m_musicCheckBox;
        public UICheckbox m_soundEffectCheckBox;
        public UIPopupList m_inputSettingPopup;
		
		[SerializeField]
		private UICheckbox _alwaysShowControlScreenCheckBox;
		
		[SerializeField]
		private UICheckbox _recordReplayVideoCheckBox;
        
        public GameObject m_creditHUD;
        public GameObject m_graphicSettingHUD;
        public GameObject m_soundSettingHUD;
        public GameObject m_inputSettingHUD;
		
        public ButtonCallBack m_okButtonPress;
        public ButtonCallBack m_cancleButtonPress;

        public ButtonCallBack m_creditButtonPress;
        
        public ButtonCallBack m_facebookLogoutButton	= null;
		public ButtonCallBack m_privacyPolicyButton		= null;
		
		public ButtonCallBack m_openRedeemCodeSubmitButton = null;
		
		public AudioClip m_windowPopupAudioClip;
        
        /// <summary>
        /// The live shared setting; each control handler writes into it as soon as the control
        /// changes.
        /// </summary>
        private GameSetting _gameSetting;
        /// <summary>
        /// Snapshot of the live setting taken when the popup is set up; Cancel copies it back to
        /// undo edits made since.
        /// </summary>
        private GameSetting _cachGameSetting;
        /// <summary>
        /// Keys are translated display labels, so the dropdown shows localized text and the chosen
        /// label maps straight back to an enum value. If two labels translate to the same text, the
        /// initializer throws on the duplicate key.
        /// </summary>
        private Dictionary<string, EGraphicLevel> _stringToGraphicLevel;
        /// <summary>
        /// Reverse lookup, used to preselect the dropdown entry that matches the stored value.
        /// </summary>
        private Dictionary<EGraphicLevel, string> _graphicLevelToString;
        private Dictionary<string, EInputType> _stringToInputType;
        private Dictionary<EInputType, string> _inputTypeToString;
		
		//Facebook Manager
		private FacebookManager _facebookManager = null;

        protected override void OnInitialize()
        {
            //Graphic Setting Drowdown
            _stringToGraphicLevel = new Dictionary<string, EGraphicLevel>
			{
				{GameLocalizationManager.GetTranslateText("Low"), EGraphicLevel.LOW},
				{GameLocalizationManager.GetTranslateText("Medium"), EGraphicLevel.MEDIUM},
				{GameLocalizationManager.GetTranslateText("High"), EGraphicLevel.HIGH}
			};
			// Built from the forward map so both stay in step; for example, MEDIUM maps back to
			// the translated "Medium" label.
			_graphicLevelToString = new Dictionary<EGraphicLevel, string>();
            foreach (KeyValuePair<string, EGraphicLevel> pair in _stringToGraphicLevel)
            {
                _graphicLevelToString.Add(pair.Value, pair.Key);
            }
            // The items are exactly the map's keys, so any selection the dropdown reports is a
            // valid key for OnGraphicsSettingChange.
            m_graphicSettingPopup.items = new List<string>(_stringToGraphicLevel.Keys);

            //Input Setting Dropdown
            _stringToInputType = new Dictionary<string, EInputType>
			{
				{GameLocalizationManager.GetTranslateText("Tilting"), EInputType.TILTING},
				{GameLocalizationManager.GetTranslateText("GamePad"), EInputType.HUD}
			};
			_inputTypeToString = new Dictionary<EInputType, string>();
            foreach (KeyValuePair<string, EInputType> pair in _stringToInputType)
            {
                _inputTypeToString.Add(pair.Value, pair.Key);
            }
            // Same arrangement as the graphics dropdown; OnInputSettingChange relies on these
            // keys.
            m_inputSettingPopup.items = new List<string>(_stringToInputType.Keys);

            _gameSetting = ApplicationFactory.GetGameSetting();
            _cachGameSetting = _gameSetting.Clone();
            
			_facebookManager = ApplicationFactory.GetFacebookManager();
			// These stay subscribed until OnDestroy, not just while the popup is visible.
			_facebookManager.me_onLogout += OnFacebookLogout;
			_facebookManager.me_onFacebookLogin += OnFacebookLogin;
			
			//Initialize UI
			InitializeUI(_gameSetting);
			
			//Bind Events
            m_okButtonPress.m_OnPress = OnOKButtonPress;
            m_cancleButtonPress.m_OnPress = OnCancleButtonPress;

            m_creditButtonPress.m_OnClick = OnCreditButtonClick;
			
			// The checkbox click is routed through a ButtonCallBack on the same object. Without
			// one, toggling the box never reaches the setting.
			ButtonCallBack buttonCallBack = _alwaysShowControlScreenCheckBox.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;
			if(buttonCallBack != null){
				buttonCallBack.m_OnClick = OnControlCheckBoxClick;
			}
			
			// Where recording is unsupported, the replay checkbox is hidden and gets no handler,
			// so the stored flag is left unchanged.
			if(Everyplay.IsRecordingSupported()){
				buttonCallBack = _recordReplayVideoCheckBox.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;
				if(buttonCallBack != null){
					buttonCallBack.m_OnClick = OnVideoReplayCheckBoxClick;
				}
			}
			else{
				_recordReplayVideoCheckBox.gameObject.SetActive(false);
			}
            
			// The optional buttons are null-checked, so layouts without them still initialize.
			if(m_facebookLogoutButton != null){
				m_facebookLogoutButton.m_OnClick += OnLogoutClick;
			}
			
			if(m_privacyPolicyButton != null){
				m_privacyPolicyButton.m_OnClick += OnPrivacyPolicyClick;
			}
			
			if(m_openRedeemCodeSubmitButton != null){
				m_openRedeemCodeSubmitButton.m_OnClick += OnOpenRedeemItemClick;
			}
        }
		
		private void InitializeUI(GameSetting gameSetting){
			// These indexers throw KeyNotFoundException if the stored level or input type has no
			// label in the maps. Every storable enum value therefore needs an entry above.
			m_graphicSettingPopup.selection = _graphicLevelToString[_gameSetting.m_graphicsSetting.m_currentGraphicLevel];
			m_inputSettingPopup.selection = _inputTypeToString[_gameSetting.m_inputSetting.m_inputType];
			
			// The checkboxes mean "on", so they show the inverse of the stored mute flags.
			m_musicCheckBox.isChecked = !_gameSetting.m_audioSetting.m_muteMusic;
            m_soundEffectCheckBox.isChecked = !_gameSetting.m_audioSetting.m_muteSoundEffect;
			
            m_musicVolume.sliderValue = _gameSetting.m_audioSetting.m_baseMusicVolume;
            m_soundEffectVolume.sliderValue = _gameSetting.m_audioSetting.m_baseSoundEffectVolume;
		}
		
		/// <summary>
		/// Connects each control to the handler that writes its value into the live setting;
		/// DetachUIEvent removes the same six.
		/// </summary>
		private void AttachUIEvent(){
            m_musicVolume.onValueChange += OnMusicVolumeChange;
            m_soundEffectVolume.onValueChange += OnSoundEffectVolumneChange;
            m_graphicSettingPopup.onSelectionChange += OnGraphicsSettingChange;
            m_musicCheckBox.onStateChange += OnTurnMusic;
            m_soundEffectCheckBox.onStateChange += OnMuteSoundEffect;
            m_inputSettingPopup.onSelectionChange += OnInputSettingChange;
		}
		
		private void DetachUIEvent(){
            m_musicVolume.onValueChange -= OnMusicVolumeChange;
            m_soundEffectVolume.onValueChange -= OnSoundEffectVolumneChange;
            m_graphicSettingPopup.onSelectionChange -= OnGraphicsSettingChange;
            m_musicCheckBox.onStateChange -= OnTurnMusic;
            m_soundEffectCheckBox.onStateChange -= OnMuteSoundEffect;
            m_inputSettingPopup.onSelectionChange -= OnInputSettingChange;
		}

        public override void Setting(params object[] input)
        {
            // If the fields are still unset, the setting and snapshot are fetched here. Otherwise
            // the snapshot is overwritten with the current values, so Cancel reverts only to the
            // state at this opening.
            if (_gameSetting == null || _cachGameSetting == null)
            {
                _gameSetting = ApplicationFactory.GetGameSetting();
                _cachGameSetting = _gameSetting.Clone();
            }
            else
            {
                _cachGameSetting.CopySetting(_gameSetting);
            }
			InitializeUI(_gameSetting);
			AttachUIEvent();

            // Each opening starts on the settings pages, with the credits page hidden.
            gameObject.SetActive(true);
            m_creditHUD.SetActive(false);
            m_inputSettingHUD.SetActive(true);
            m_soundSettingHUD.SetActive(true);
            m_graphicSettingHUD.SetActive(true);
			
			// The yield null inside the coroutine delays the call by one frame.
			StartCoroutine(DelayUpdateFacebookLogoutButton());
			
			// These two checkboxes are synced here rather than in InitializeUI.
			_alwaysShowControlScreenCheckBox.isChecked = _gameSetting.m_inputSetting.m_alwaysShowControlScreen;
			
			_recordReplayVideoCheckBox.isChecked = _gameSetting.m_otherSetting.m_everyplayEnabled;
			
			// Records an analytics design event every time the settings are opened.
			GA.API.Design.NewEvent("Open:Setting");
        }
		
		private System.Collections.IEnumerator DelayUpdateFacebookLogoutButton(){
			yield return null;
			UpdateFacebookLogoutButton();
		}
		
		private void OnVideoReplayCheckBoxClick(){
			_gameSetting.m_otherSetting.m_everyplayEnabled = _recordReplayVideoCheckBox.isChecked;
		}
		
		private void OnControlCheckBoxClick(){
			_gameSetting.m_inputSetting.m_alwaysShowControlScreen = _alwaysShowControlScreenCheckBox.isChecked;
		}
		
        private void OnChangeLanguageClick()
        {
            Application.LoadLevel(SceneCollection.ChoosingLanguageScene);
        }

        private void OnCreditButtonClick()
        {
            // Graphic and sound pages are set to the opposite of the credits page after its
            // toggle, so opening credits hides them and closing credits shows them. The input page
            // flips its own state instead.
            m_creditHUD.SetActive(!m_creditHUD.activeSelf);
            m_graphicSettingHUD.SetActive(!m_creditHUD.activeSelf);
            m_soundSettingHUD.SetActive(!m_creditHUD.activeSelf);
            m_inputSettingHUD.SetActive(!m_inputSettingHUD.activeSelf);
        }

        private void OnMusicVolumeChange(float volume)
        {
            _gameSetting.m_audioSetting.m_baseMusicVolume = volume;
        }

        private void OnMasterVolumeChange(float volume)
        {
            _gameSetting.m_audioSetting.m_masterVolume = volume;
        }

        private void OnSoundEffectVolumneChange(float volume)
        {
            _gameSetting.m_audioSetting.m_baseSoundEffectVolume = volume;
        }

        private void OnGraphicsSettingChange(string setting)
        {
            // The label comes from the dropdown items, which are this map's keys.
            _gameSetting.m_graphicsSetting.m_currentGraphicLevel = _stringToGraphicLevel[setting];
        }

        private void OnTurnMusic(bool turnOn)
        {
            // A checked box clears the mute flag; unchecking sets it.
            _gameSetting.m_audioSetting.m_muteMusic = !turnOn;
        }

        private void OnMuteSoundEffect(bool turnOn)
        {
            _gameSetting.m_audioSetting.m_muteSoundEffect = !turnOn;
        }

        private void OnInputSettingChange(string setting)
        {
			Debug.Log("Change Setting:"+setting);
            _gameSetting.m_inputSetting.m_inputType = _stringToInputType[setting];
        }

        private void OnOKButtonPress(bool isPress)
        {
            // Persists the live setting. The snapshot is left as it is until the next Setting call
            // refreshes it.
            _gameSetting.SaveToLocalStorage();
            Hide();
        }

        private void OnCancleButtonPress(bool isPress)
        {
            // Detaches the handlers, then copies the snapshot back, undoing every edit made since
            // Setting ran.
            DetachUIEvent();
            _gameSetting.CopySetting(_cachGameSetting);
            Hide();
        }
		
		private void OnPrivacyPolicyClick(){
			Application.OpenURL("http://www.alvato.com/privacypolicy");
		}
		
		private void OnOpenRedeemItemClick(){
			// Opens the redeem-code popup through the popup manager reference used by this popup.
			pm_popUpManager.ShowPopup(typeof(RedeemCodeSubmitPopup));
		}
		
		#region Facebook
		private void OnLogoutClick(){
			_facebookManager.Logout();
		}
		
		private void OnFacebookLogout(){
			UpdateFacebookLogoutButton();
		}
		
		private void OnFacebookLogin(ELoginResult loginResult, FBResult fbResult){
			UpdateFacebookLogoutButton();
		}
		
		private void UpdateFacebookLogoutButton(){
			
		}
		#endregion
		
		/// <summary>
		/// Removes the handlers added in OnInitialize, so the shared Facebook manager no longer
		/// calls into this destroyed popup.
		/// </summary>
		void OnDestroy(){
			_facebookManager.me_onLogout -= OnFacebookLogout;
			_facebookManager.me_onFacebookLogin -= OnFacebookLogin;
		}
    }
}
