/*
 * Runs the main menu panel where the player buys stat upgrades, switches paid boosters on and off,
 * and claims a booster earned by watching a video ad. Clicking an upgrade or booster button only
 * selects that item: the handler records it in the selection fields and fills the shared info
 * panel. The panel's one action button then acts on whatever is selected. Start wires all the
 * click handlers and the ad reward event, and the first Update after each enable redraws every
 * button from the player profile. Purchases and their success or failure go through the player
 * profile, and the affected button and panel are redrawn afterwards.
 */
using UnityEngine;
using Fenrivel.Brooster;
using Fenrivel.Audios;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuBroostAndUpgradeManager : MonoBehaviour {
        [SerializeField] private ButtonCallBack _upgradeScoreButton;
        [SerializeField] private UpgradeAndBroostInfo _scoreUpgradeInfo;
        [SerializeField] private ButtonCallBack _upgradePowerUpTimeButton;
        [SerializeField] private UpgradeAndBroostInfo _trickTimeUpgradeInfo;
        [SerializeField] private ButtonCallBack _upgradeEnergyButton;
        [SerializeField] private UpgradeAndBroostInfo _energyUpgradeInfo;
        /// <summary>
        /// Selection read by OnInfoPanelButtonClick. The ad flag is checked first, then an upgrade
        /// type other than EUT_NONE, and otherwise the booster type. SelectUpgradeInfo and
        /// SelectBroosterInfo each clear the other two kinds.
        /// </summary>
        private BroosterInfo.EBroosterType _selectedBroosterType;
        private UpgradeAndBroostInfo.EUpgradeType _selectedUpgradeType;
        private bool _selectWatchAdd;

        [SerializeField] private ButtonCallBack _broosterDoubleXPButton;
        [SerializeField] private BroosterInfo _broosterDoubleXPInfo;
        [SerializeField] private ButtonCallBack _broosterSecondChanceButton;
        [SerializeField] private BroosterInfo _broosterSecondChanceInfo;
        [SerializeField] private ButtonCallBack _broosterPowerUpTimeButton;
        [SerializeField] private BroosterInfo _broosterPowerUpTimeInfo;
        [SerializeField] private ButtonCallBack _broosterFastStartButton;
        [SerializeField] private BroosterInfo _broosterFastStartInfo;

        [SerializeField] private UpgradeAndBroostInfoPanel _upgradeAndBroostInfoPanel;
        [SerializeField] private ButtonCallBack _watchAdColonyButtonCallback;
        [SerializeField] private ButtonCallBack _rewardBroosterCallback;

        private UIButton _watchAdColonyButton;

        private PlayerProfile _playerProfile;
        private INewMainMenu _newMainMenu;
        private NewMainMenuWatchBroosterAdcolony _watchAdColony;
        private PopupManager _popupManager;
        /// <summary>
        /// False until the first Update after an enable. OnEnable clears it again, so every time
        /// the menu is shown the buttons are rebuilt once, on the next frame.
        /// </summary>
        private bool _init;

        /// <summary>
        /// Must be called before any purchase result or ad reward arrives, because those paths use
        /// _newMainMenu and _popupManager. The popup manager is read once here and kept.
        /// </summary>
        public void SetINewMainMenu (INewMainMenu newMainMenu) {
            _newMainMenu = newMainMenu;
            _popupManager = _newMainMenu.GetPopupManager();
        }

        void Start () {
            _upgradeScoreButton.m_OnClick += OnScoreUpgradeButtonClick;
            _upgradePowerUpTimeButton.m_OnClick += OnTrickTimeUpgradeButtonClick;
            _upgradeEnergyButton.m_OnClick += OnEnergyUpgradeButtonClick;
            _broosterDoubleXPButton.m_OnClick += OnDoubleXPButtonClick;
            _broosterSecondChanceButton.m_OnClick += OnSecondChanceButtonClick;
            _broosterPowerUpTimeButton.m_OnClick += OnPowerUpTimeButtonClick;
            _broosterFastStartButton.m_OnClick += OnFastStartButtonClick;

            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _upgradeAndBroostInfoPanel.AddButtonPressedListener(OnInfoPanelButtonClick);

            // Default selection, so the first refresh in Update fills the info panel with the
            // score upgrade.
            _selectedUpgradeType = UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE;

            _watchAdColonyButton = _watchAdColonyButtonCallback.GetComponent(typeof (UIButton)) as UIButton;
            // The ad helper is built from factory services, and its reward event feeds
            // OnAdColonyReward. OnDestroy passes destruction on to it.
            _watchAdColony = new NewMainMenuWatchBroosterAdcolony(ApplicationFactory.GetAudioSetting(), ApplicationFactory.GetNGUIHelper(), ApplicationFactory.GetAdColonyConfig());
            _watchAdColony.me_onRewardBrooster += OnAdColonyReward;
            _watchAdColonyButtonCallback.m_OnClick += OnWatchAdColonyClick;
            _rewardBroosterCallback.m_OnClick += OnRewardButtonClick;
        }

        void Update() {
            if (!_init) {
                _init = true;
                // Each upgrade button gets the player's current level for that stat from the
                // profile.
                SetUpgradeInfoAtButton (_upgradeEnergyButton, _energyUpgradeInfo, _playerProfile.m_currentEnergyLevel);
                SetUpgradeInfoAtButton (_upgradePowerUpTimeButton, _trickTimeUpgradeInfo, _playerProfile.m_currentTrickTimeLevel);
                SetUpgradeInfoAtButton (_upgradeScoreButton, _scoreUpgradeInfo, _playerProfile.m_currentScoreLevel);
                SetBroosterInfoAtButton (_broosterDoubleXPButton, _broosterDoubleXPInfo);
                SetBroosterInfoAtButton (_broosterSecondChanceButton, _broosterSecondChanceInfo);
                SetBroosterInfoAtButton (_broosterPowerUpTimeButton, _broosterPowerUpTimeInfo);
                SetBroosterInfoAtButton (_broosterFastStartButton, _broosterFastStartInfo);
                var rewardBrooster = _playerProfile.GetBroosterReward ();
                // Exactly one of the two buttons is shown. The reward button appears when the
                // profile holds a booster reward, and the watch-ad button appears when it holds
                // EBT_NONE.
                _rewardBroosterCallback.gameObject.SetActive(rewardBrooster != BroosterInfo.EBroosterType.EBT_NONE);
                _watchAdColonyButtonCallback.gameObject.SetActive(rewardBrooster == BroosterInfo.EBroosterType.EBT_NONE);
                var rewardBrooserInfo = GetBroosterInfo (rewardBrooster);
                // GetBroosterInfo returns null for EBT_NONE, so the reward button is only filled
                // when a reward exists.
                if (rewardBrooserInfo != null) {
                    SetBroosterInfoAtButton (_rewardBroosterCallback, rewardBrooserInfo, EBroostInfoHUDType.REWARD);
                }
                // Re-applies the remembered upgrade selection. If a booster or the ad was selected
                // when the menu was hidden, this value is EUT_NONE, no case matches, and all three
                // selection fields end up cleared.
                SelectUpgradeInfo (_selectedUpgradeType);
            }
        }

        void OnEnable () {
            _init = false;
            _upgradeAndBroostInfoPanel.gameObject.SetActive(true);
        }

        void OnDisable () {
            _upgradeAndBroostInfoPanel.gameObject.SetActive(false);
        }

        void OnDestroy () {
            _watchAdColony.OnDestroy();
        }

        private void SetBroosterInfoAtButton (ButtonCallBack button, BroosterInfo info) {
            SetBroosterInfoAtButton (button, info, EBroostInfoHUDType.DEFAULT);
        }

        /// <summary>
        /// DEFAULT is resolved from the profile: USE when the booster is currently selected by the
        /// user, NOT_USE otherwise. Other types such as REWARD pass through unchanged. A button
        /// without a BroosterButton component is left untouched.
        /// </summary>
        private void SetBroosterInfoAtButton (ButtonCallBack button, BroosterInfo info, EBroostInfoHUDType hudType) {
            if (hudType == EBroostInfoHUDType.DEFAULT) {
                hudType = (_playerProfile.IsBroosterUserSelected (info.m_broosterType)) ? EBroostInfoHUDType.USE : EBroostInfoHUDType.NOT_USE;
            }
            var broosterButton = button.GetComponent(typeof (BroosterButton)) as BroosterButton;
            if (broosterButton != null) {
                broosterButton.SetBroosterInfo (info, hudType);
            }
        }

        /// <summary>
        /// Passes the stat level straight to the button's UpgradeButton component. A button without
        /// that component is skipped.
        /// </summary>
        private void SetUpgradeInfoAtButton (ButtonCallBack button, UpgradeAndBroostInfo info, int level) {
            var upgradeButton = button.GetComponent(typeof (UpgradeButton)) as UpgradeButton;
            if (upgradeButton != null) {
                upgradeButton.SetUpgradeAndBroosterInfo (info, level);
            }
        }

        private void ShowWatchAdInfoPanel() {
            // The panel is told whether the ad helper currently reports a video as available.
            _upgradeAndBroostInfoPanel.SetWatchAdInfo (_watchAdColony.m_isVideoAvailable);
        }

        private void ShowBroosterInfoPanel(BroosterInfo.EBroosterType broosterType, EBroostInfoHUDType hudType) {
            BroosterInfo info = GetBroosterInfo(broosterType);
            if (info != null) {
                ShowBroosterInfoPanel (info, hudType);
            }
        }

        private void ShowBroosterInfoPanel (BroosterInfo bi, EBroostInfoHUDType hudType) {
            _upgradeAndBroostInfoPanel.SetBroosterInfo (bi, hudType);
        }

        private void SelectBroosterInfo(BroosterInfo.EBroosterType broosterType) {
            EBroostInfoHUDType hudType;
            // The panel offers the opposite of the booster's current state: NOT_USE when it is
            // already selected and USE when it is not. This matches the toggle that
            // OnInfoPanelButtonClick performs.
            if (_playerProfile.IsBroosterUserSelected(broosterType))
                hudType = EBroostInfoHUDType.NOT_USE;
            else
                hudType = EBroostInfoHUDType.USE;
            ShowBroosterInfoPanel(broosterType, hudType);
            _selectedBroosterType = broosterType;
            _selectedUpgradeType = UpgradeAndBroostInfo.EUpgradeType.EUT_NONE;
            _selectWatchAdd = false;
        }

        /// <summary>
        /// Maps a booster type to its serialized info. It returns null for EBT_NONE or any unlisted
        /// type, and every caller checks for null.
        /// </summary>
        private BroosterInfo GetBroosterInfo (BroosterInfo.EBroosterType broosterType) {
            switch (broosterType) {
            case BroosterInfo.EBroosterType.EBT_DOUBLE_XP:
                return _broosterDoubleXPInfo;
            case BroosterInfo.EBroosterType.EBT_FAST_START:
                return _broosterFastStartInfo;
            case BroosterInfo.EBroosterType.EBT_POWER_UP_TIME:
                return _broosterPowerUpTimeInfo;
            case BroosterInfo.EBroosterType.EBT_SECOND_CHANCE:
                return _broosterSecondChanceInfo;
            }
            return null;
        }

        /// <summary>
        /// Redraws the chosen upgrade button and fills the panel with that stat's current level.
        /// Even when no case matches, the selection fields are still updated, which clears any
        /// booster or ad selection.
        /// </summary>
        private void SelectUpgradeInfo(UpgradeAndBroostInfo.EUpgradeType upgradeType) {
            switch (upgradeType) {
            case UpgradeAndBroostInfo.EUpgradeType.EUT_ENERGY:
                SetUpgradeInfoAtButton (_upgradeEnergyButton, _energyUpgradeInfo, _playerProfile.m_currentEnergyLevel);
                _upgradeAndBroostInfoPanel.SetUpgradeAndBroosterInfo(_energyUpgradeInfo, _playerProfile.m_currentEnergyLevel);
                break;
            case UpgradeAndBroostInfo.EUpgradeType.EUT_TRICK_TIME:
                SetUpgradeInfoAtButton (_upgradePowerUpTimeButton, _trickTimeUpgradeInfo, _playerProfile.m_currentTrickTimeLevel);
                _upgradeAndBroostInfoPanel.SetUpgradeAndBroosterInfo(_trickTimeUpgradeInfo, _playerProfile.m_currentTrickTimeLevel);
                break;
            case UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE:
                SetUpgradeInfoAtButton (_upgradeScoreButton, _scoreUpgradeInfo, _playerProfile.m_currentScoreLevel);
                _upgradeAndBroostInfoPanel.SetUpgradeAndBroosterInfo(_scoreUpgradeInfo, _playerProfile.m_currentScoreLevel);
                break;
            }
            _selectedBroosterType = BroosterInfo.EBroosterType.EBT_NONE;
            _selectedUpgradeType = upgradeType;
            _selectWatchAdd = false;
        }

        private void OnInfoPanelButtonClick () {
            // The ad selection wins even though the upgrade and booster fields keep their earlier
            // values, because OnWatchAdColonyClick only sets this flag.
            if (_selectWatchAdd) {
                _watchAdColony.WatchAdColony();
                return;
            }
            // For an upgrade, the profile's upgrade method returns false when the purchase fails,
            // and the menu then shows its not-enough-coins response.
            if (_selectedUpgradeType != UpgradeAndBroostInfo.EUpgradeType.EUT_NONE) {
                switch (_selectedUpgradeType) {
                case UpgradeAndBroostInfo.EUpgradeType.EUT_ENERGY:
                    if (_playerProfile.UpgradeEnergy()) {
                        _newMainMenu.ShowPopupMessage("UpgradeCompleted");
                    }else {
                        _newMainMenu.OnNotEnoughCoins();
                    }
                    break;
                case UpgradeAndBroostInfo.EUpgradeType.EUT_TRICK_TIME:
                    if (_playerProfile.UpgradePowerUpTime()) {
                        _newMainMenu.ShowPopupMessage("UpgradeCompleted");
                    }else {
                        _newMainMenu.OnNotEnoughCoins();
                    }
                    break;
                case UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE:
                    if (_playerProfile.UpgradeScoreItem()) {
                        _newMainMenu.ShowPopupMessage("UpgradeCompleted");
                    }else {
                        _newMainMenu.OnNotEnoughCoins();
                    }
                    break;
                }
                // The profile is saved after every attempt, successful or not. Re-selecting the
                // same type then redraws the button and panel with the new level.
                _playerProfile.SaveProfile();
                SelectUpgradeInfo(_selectedUpgradeType);
            } else {
                // Plays the click sound through the scene object named UIAudioManager, which is
                // looked up by name on every press.
                var go = GameObject.Find("UIAudioManager");
                var uiAudioManager = go.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                if (uiAudioManager != null)
                    uiAudioManager.PlayButtonClick();
                // Boosters toggle. A booster that is already selected is un-bought at its price
                // tier; otherwise it is bought, and a failed buy shows the not-enough-coins
                // response. Its button is redrawn either way.
                bool broosterIsUsed = _playerProfile.IsBroosterUserSelected (_selectedBroosterType);
                switch (_selectedBroosterType) {
                case BroosterInfo.EBroosterType.EBT_DOUBLE_XP:
                    if (broosterIsUsed) {
                        _playerProfile.UnBuyBroosterItem (_broosterDoubleXPInfo.m_priceTier, _selectedBroosterType);
                    } else if (!_playerProfile.BuyBroosterItem (_broosterDoubleXPInfo.m_priceTier, _selectedBroosterType)) {
                        _newMainMenu.OnNotEnoughCoins();
                    }
                    SetBroosterInfoAtButton (_broosterDoubleXPButton, _broosterDoubleXPInfo);
                    break;
                case BroosterInfo.EBroosterType.EBT_SECOND_CHANCE:
                    if (broosterIsUsed) {
                        _playerProfile.UnBuyBroosterItem (_broosterSecondChanceInfo.m_priceTier, _selectedBroosterType);
                    } else if (!_playerProfile.BuyBroosterItem (_broosterSecondChanceInfo.m_priceTier, _selectedBroosterType)) {
                        _newMainMenu.OnNotEnoughCoins();
                    }
                    SetBroosterInfoAtButton (_broosterSecondChanceButton, _broosterSecondChanceInfo);
                    break;
                case BroosterInfo.EBroosterType.EBT_POWER_UP_TIME:
                    if (broosterIsUsed) {
                        _playerProfile.UnBuyBroosterItem (_broosterPowerUpTimeInfo.m_priceTier, _selectedBroosterType);
                    } else if (!_playerProfile.BuyBroosterItem (_broosterPowerUpTimeInfo.m_priceTier, _selectedBroosterType)) {
                        _newMainMenu.OnNotEnoughCoins();
                    }
                    SetBroosterInfoAtButton (_broosterPowerUpTimeButton, _broosterPowerUpTimeInfo);
                    break;
                case BroosterInfo.EBroosterType.EBT_FAST_START:
                    if (broosterIsUsed) {
                        _playerProfile.UnBuyBroosterItem (_broosterFastStartInfo.m_priceTier, _selectedBroosterType);
                    } else if (!_playerProfile.BuyBroosterItem (_broosterFastStartInfo.m_priceTier, _selectedBroosterType)) {
                        _newMainMenu.OnNotEnoughCoins();
                    }
                    SetBroosterInfoAtButton (_broosterFastStartButton, _broosterFastStartInfo);
                    break;
                }
                // Re-selecting refreshes the panel, so its USE or NOT_USE label flips to match the
                // new state.
                SelectBroosterInfo (_selectedBroosterType);
            }
        }

        /// <summary>
        /// These handlers only change the selection and the panel; nothing is bought until the
        /// panel's action button is pressed.
        /// </summary>
        private void OnDoubleXPButtonClick () {
            SelectBroosterInfo (BroosterInfo.EBroosterType.EBT_DOUBLE_XP);
        }

        private void OnSecondChanceButtonClick () {
            SelectBroosterInfo (BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
        }

        private void OnFastStartButtonClick () {
            SelectBroosterInfo (BroosterInfo.EBroosterType.EBT_FAST_START);
        }

        private void OnPowerUpTimeButtonClick () {
            SelectBroosterInfo(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME);
        }

        private void OnScoreUpgradeButtonClick () {
            SelectUpgradeInfo (UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE);
        }

        private void OnTrickTimeUpgradeButtonClick () {
            SelectUpgradeInfo (UpgradeAndBroostInfo.EUpgradeType.EUT_TRICK_TIME);
        }

        private void OnEnergyUpgradeButtonClick () {
            SelectUpgradeInfo (UpgradeAndBroostInfo.EUpgradeType.EUT_ENERGY);
        }

        private void OnWatchAdColonyClick () {
            ShowWatchAdInfoPanel ();
            // Set after the panel is filled. The next panel button press starts an ad instead of
            // buying anything.
            _selectWatchAdd = true;
        }

        private void OnRewardButtonClick () {
            // Shows the stored reward booster in REWARD mode. If the profile holds no reward,
            // GetBroosterInfo gives null and the panel is left as it was.
            ShowBroosterInfoPanel (_playerProfile.GetBroosterReward (), EBroostInfoHUDType.REWARD);
        }

        /// <summary>
        /// Reward types with no matching info are ignored. Otherwise the reward is stored in the
        /// profile and a popup shows the booster with its translated name and the value 2f. The
        /// reward button is then filled, swapped in for the watch-ad button and checked, matching
        /// what Update does for a stored reward.
        /// </summary>
        private void OnAdColonyReward (BroosterInfo.EBroosterType brooster) {
            BroosterInfo info = GetBroosterInfo(brooster);
            if (info != null) {
                _playerProfile.SetBroosterReward(brooster);
                var go = _popupManager.ShowPopup (typeof (GetBroosterRewardPopup), new object[0]) as GetBroosterRewardPopup;
                go.Setting (info, GameLocalizationManager.GetTranslateText(info.m_broosterName), 2f);
                SetBroosterInfoAtButton (_rewardBroosterCallback, info, EBroostInfoHUDType.REWARD);
                ShowBroosterInfoPanel (info, EBroostInfoHUDType.REWARD);
                _watchAdColonyButtonCallback.gameObject.SetActive(false);
                _rewardBroosterCallback.gameObject.SetActive(true);
                var checkbox = _rewardBroosterCallback.GetComponent (typeof(UICheckbox)) as UICheckbox;
                checkbox.isChecked = true;
            }
        }
    }
}
