/*
 * Shows the player's nut coin count and animates the label whenever the profile value differs from
 * the value shown. During the animation the label scales with a tween and turns red for a drop or
 * green for a rise. The number eases toward the target over about half a second, then the label
 * goes back to its default colour. Profile load and unload events set the shown value directly, so
 * those changes do not animate. The plus button forwards to m_onOpenCoinShop.
 */
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuCoinBar : MonoBehaviour {
        [SerializeField] private ButtonCallBack _plusButton;
        [SerializeField] private UILabel _coinLabel;
        /// <summary>
        /// Assigned by other code and invoked without a null check when the plus button is clicked.
        /// </summary>
        [SerializeField] public System.Action m_onOpenCoinShop;
        /// <summary>
        /// The value currently shown on the label, and the starting point for the next animation
        /// step.
        /// </summary>
        private uint _prevCoinCount;
        private PlayerProfile _playerProfile;
        private TweenScale _tweenScale;
        private float _animatedDuration;
        private bool _doingCountAnimated;
        private Color _defaultColor;
        
        private void Start () {
            _defaultColor = _coinLabel.color;
            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _coinLabel.text = _playerProfile.m_nutCoin.ToString("#,0");
            _plusButton.m_OnClick += OnPlusClick;
            _prevCoinCount = _playerProfile.m_nutCoin;
            _tweenScale = _coinLabel.GetComponent (typeof (TweenScale)) as TweenScale;
            _playerProfile.me_onFinishLoadProfileAWS += OnLoadProfile;
            _playerProfile.me_onUnloadedProfileAWS += OnUnloadProfile;
        }

        private void OnLoadProfile (string error, EProfileAWSDataFlag dataFlag, EProfileLoadingFlag loadingFlag, PlayerProfile playerProfile) {
            // Only a load that includes gameplay info updates the count.
            if ((dataFlag & EProfileAWSDataFlag.GAMEPLAY_INFO) > 0) {
                _prevCoinCount = playerProfile.m_nutCoin;
                _coinLabel.text = playerProfile.m_nutCoin.ToString("#,0");
            }
        }

        private void OnUnloadProfile (PlayerProfile playerProfile) {
            _prevCoinCount = playerProfile.m_nutCoin;
            _coinLabel.text = playerProfile.m_nutCoin.ToString("#,0");
        }

        private void OnPlusClick () {
            m_onOpenCoinShop.Invoke();
        }

        private void Update () {
            // Each frame eases from the shown value toward the profile value, with t growing by 2
            // × deltaTime. For example, at 60 fps going from 100 to 200, t is about 0.033 and the
            // shown value becomes 103.3, rounded up to 104. The next frame gives 104 + 96 × 0.067
            // = 110.4, shown as 111. Once t reaches 1 (about 0.5 s), Lerp lands on the target.
            float tempCoinCount = (float)_prevCoinCount;
            float profileCoinCount = (float)_playerProfile.m_nutCoin;
            if (_playerProfile.m_nutCoin != _prevCoinCount) {
                if (!_doingCountAnimated) {
                    _doingCountAnimated = true;
                    _animatedDuration = 0f;
                    _tweenScale.Play(true);
                    // The colour is chosen once, when the animation starts: red if the count is
                    // falling, green if it is rising.
                    if (tempCoinCount > profileCoinCount) {
                        _coinLabel.color = new Color(1, 0.2f, 0);
                    } else {
                        _coinLabel.color = new Color(0.2f, 1, 0);
                    }
                }
                _animatedDuration += Time.deltaTime * 2f;
                tempCoinCount = Mathf.Lerp(tempCoinCount, profileCoinCount, _animatedDuration);
            }else if(_doingCountAnimated){
                _doingCountAnimated = false;
                _tweenScale.Reset();
                _tweenScale.enabled = false;
                _coinLabel.color = _defaultColor;
            }
            // Rounding up means a rising count never stalls below its target. A falling count may
            // stay one above the target until t reaches 1 and Lerp returns the target exactly.
            _prevCoinCount = (uint)Mathf.CeilToInt(tempCoinCount);
            _coinLabel.text = _prevCoinCount.ToString("#,0");
        }

        private void OnDestroy () {
            _playerProfile.me_onFinishLoadProfileAWS -= OnLoadProfile;
            _playerProfile.me_onUnloadedProfileAWS -= OnUnloadProfile;
        }
    }
}
