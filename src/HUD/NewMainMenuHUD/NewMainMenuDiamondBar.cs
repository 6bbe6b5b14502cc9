/*
 * Shows the player's wrench coin count and animates it the same way the coin bar animates nut
 * coins. When the profile value differs from the shown value, the label scales with a tween, turns
 * red for a drop or green for a rise, and eases toward the new value over about half a second.
 * Profile load and unload events set the shown value directly, so those changes do not animate.
 * The plus button forwards to m_onOpenDiamondShop.
 */
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuDiamondBar : MonoBehaviour {
        [SerializeField] private ButtonCallBack _plusButton;
        [SerializeField] private UILabel _diamondLabel;
        private uint _prevDiamondCount;
        private PlayerProfile _playerProfile;
        private bool _doingCountAnimated;
        private float _animatedDuration;
        private TweenScale _tweenScale;
        /// <summary>
        /// Assigned by other code and invoked without a null check when the plus button is clicked.
        /// </summary>
        public System.Action m_onOpenDiamondShop;
        private Color _defaultColor;

        private void Start () {
            _defaultColor = _diamondLabel.color;
            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            // Written without a thousands separator here; the first Update rewrites it in the
            // "#,0" format.
            _diamondLabel.text = _playerProfile.m_wrenchCoin.ToString();
            _plusButton.m_OnClick += OnPlusClick;
            _prevDiamondCount = _playerProfile.m_wrenchCoin;
            _doingCountAnimated = false;
            _animatedDuration = 0f;
            _tweenScale = _diamondLabel.GetComponent (typeof (TweenScale)) as TweenScale;
            _playerProfile.me_onFinishLoadProfileAWS += OnFinishLoadProfileAWS;
            _playerProfile.me_onUnloadedProfileAWS += OnUnloadProfile;
        }

        private void OnFinishLoadProfileAWS (string err, EProfileAWSDataFlag awsDataStatus, EProfileLoadingFlag loadingFlag, PlayerProfile playerProfile) {
            // Only a load that includes gameplay info updates the count.
            if ((awsDataStatus & EProfileAWSDataFlag.GAMEPLAY_INFO) > 0) {
                _prevDiamondCount = playerProfile.m_wrenchCoin;
                _diamondLabel.text = playerProfile.m_wrenchCoin.ToString("#,0");
            }
        }

        private void OnUnloadProfile (PlayerProfile playerProfile) {
            _prevDiamondCount = playerProfile.m_wrenchCoin;
            _diamondLabel.text = playerProfile.m_wrenchCoin.ToString("#,0");
        }

        private void OnDestroy () {
            _playerProfile.me_onFinishLoadProfileAWS -= OnFinishLoadProfileAWS;
            _playerProfile.me_onUnloadedProfileAWS -= OnUnloadProfile;
        }

        private void OnPlusClick () {
            m_onOpenDiamondShop.Invoke();
        }

        private void Update () {
            // Same easing as the coin bar: t grows by 2 × deltaTime each frame from the last shown
            // value. For example, going from 10 to 4 at 60 fps, the first frame gives 10 − 6 ×
            // 0.033 = 9.8, shown as 10. The count then falls frame by frame and lands on 4 once t
            // reaches 1.
            float tempDiamondCount = (float)_prevDiamondCount;
            float profileDiamondCount = (float)_playerProfile.m_wrenchCoin;
            if (_playerProfile.m_wrenchCoin != _prevDiamondCount) {
                if (!_doingCountAnimated) {
                    _doingCountAnimated = true;
                    _animatedDuration = 0f;
                    _tweenScale.Play(true);
                    // The colour is chosen once, when the animation starts: red if the count is
                    // falling, green if it is rising.
                    if (tempDiamondCount > profileDiamondCount) {
                        _diamondLabel.color = new Color (1, 0.2f, 0);
                    } else {
                        _diamondLabel.color = new Color (0.2f, 1, 0);
                    }
                }
                _animatedDuration += Time.deltaTime * 2f;
                tempDiamondCount = Mathf.Lerp(tempDiamondCount, profileDiamondCount, _animatedDuration);
            }else if(_doingCountAnimated){
                _doingCountAnimated = false;
                _tweenScale.Reset();
                _tweenScale.enabled = false;
                _diamondLabel.color = _defaultColor;
            }
            // Rounding up means a rising count never stalls below its target. A falling count may
            // stay one above the target until t reaches 1 and Lerp returns the target exactly.
            _prevDiamondCount = (uint)Mathf.CeilToInt(tempDiamondCount);
            _diamondLabel.text = _prevDiamondCount.ToString("#,0");
        }
	}
}
