/*
 * Shows a bike's current and next upgrade level side by side: energy, special skills, coin price
 * and localized name, all passed by position to Setting. OnInitialize must run first, because it
 * fetches the TweenAlpha on each skill label and wires the two buttons. When a level has several
 * skills, its label fades. Each time the next-level fade finishes, OnAlphaTweenFinished advances
 * one shared index, swaps both labels and restarts both fades. Pressing upgrade hides the popup
 * and passes the stored bike frame key to the callback given to SetUpgradeButtonCallback; close
 * only hides.
 */
namespace Fenrivel.HUD
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Fenrivel.GameLocalization;

    public class BikeUpgradePopup : Popup
    {
        [SerializeField]
        private UITexture m_bikePicture;

        [SerializeField]
        private UILabel _currentLevelEnergyLabel;

        [SerializeField]
        private UILabel _currentLevelSkillLabel;

        /// <summary>
        /// Fetched from the current skill label's GameObject in OnInitialize, not set in the
        /// inspector; if the component is absent, the cast yields null and the first Reset throws.
        /// </summary>
        private TweenAlpha _currentSpecialLabelAlphaTween;

        [SerializeField]
        private UILabel _nextLevelEnergyLabel;

        [SerializeField]
        private UILabel _nextLevelSkillLabel;

        private TweenAlpha _nextSpecialLabelAlphaTween;

        /// <summary>
        /// One index shared by both skill lists. It wraps at the next list's count, and the current
        /// label changes only while the index is inside the current list.
        /// </summary>
        private int _specialBonusIdx;

        private List<string> _currentSpecialSkillList;

        private List<string> _nextSpecialSkillList;

        [SerializeField]
        private ButtonCallBack _upgradeButtonCallBack;

        [SerializeField]
        private ButtonCallBack _closeButtonCallBack;

        [SerializeField]
        private UILabel _bikeName;

        [SerializeField]
        private UILabel _coinPrice;
        
        private string _bikeFrameKey;

        /// <summary>
        /// Must be set through SetUpgradeButtonCallback before upgrade is released, since it is
        /// invoked with no null check.
        /// </summary>
        private Action<string> _upgradeCallback;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _currentSpecialLabelAlphaTween = _currentLevelSkillLabel.gameObject.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
            _nextSpecialLabelAlphaTween = _nextLevelSkillLabel.gameObject.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
            // Only the next-level tween drives the cycle, so both labels switch together once
            // per fade.
            _nextSpecialLabelAlphaTween.onFinished += OnAlphaTweenFinished;
            // Both handlers act only on release, when isPress is false.
            _upgradeButtonCallBack.m_OnPress += OnUpgradeButtonClick;
            _closeButtonCallBack.m_OnPress += OnClosePopupClick;
        }

        /// <summary>
        /// Expects, in order: current energy (int), current skills (List&lt;string&gt;), next energy
        /// (int), next skills (List&lt;string&gt;), coin price (uint), bike frame key (string),
        /// bike name key (string). A wrong type throws on cast.
        /// </summary>
        public override void Setting(params object[] setting)
        {
            base.Setting(setting);
            // Both fades are stopped and both labels forced to full opacity first, so a popup
            // reused with fewer skills does not keep a half-faded label from the previous call.
            _nextSpecialLabelAlphaTween.Reset();
            _nextSpecialLabelAlphaTween.enabled = false;
            _nextLevelSkillLabel.alpha = 1.0f;

            _currentSpecialLabelAlphaTween.Reset();
            _currentSpecialLabelAlphaTween.enabled = false;
            _currentLevelSkillLabel.alpha = 1.0f;

            int currentLevelEnergy = (int)setting[0];
            _currentLevelEnergyLabel.text = currentLevelEnergy.ToString();

            object skillAtCurrentLevel = setting[1];
            _currentSpecialSkillList = (List<string>)skillAtCurrentLevel;
            // An empty list shows the localized "None" text and leaves the fade stopped; a single
            // skill is shown without fading.
            if (_currentSpecialSkillList.Count == 0)
            {
                _currentLevelSkillLabel.text = GameLocalizationManager.GetTranslateText("None");
            }
            else
            {
                _currentLevelSkillLabel.text = _currentSpecialSkillList[0];
                if (_currentSpecialSkillList.Count > 1)
                {
                    _currentSpecialLabelAlphaTween.Reset();
                    // The current fade is only started when the current level has two or more skills.
                    _currentSpecialLabelAlphaTween.Play(true);
                }
            }
            
            int nextLevelEnergy = (int)setting[2];
            _nextLevelEnergyLabel.text = nextLevelEnergy.ToString();

            object skillAtNextLevel = setting[3];
            _nextSpecialSkillList = (List<string>)skillAtNextLevel;
            if (_nextSpecialSkillList.Count == 0)
            {
                _nextLevelSkillLabel.text = GameLocalizationManager.GetTranslateText("None");
            }
            else
            {
                _nextLevelSkillLabel.text = _nextSpecialSkillList[0];
                // With two current skills but fewer than two next skills, no finish event ever
                // fires, so the current label fades but never moves past its first entry.
                if (_nextSpecialSkillList.Count > 1)
                {
                    _nextSpecialLabelAlphaTween.Reset();
                    _nextSpecialLabelAlphaTween.Play(true);
                }
            }

            // Unboxing needs the exact type: a boxed int at index 4 throws InvalidCastException
            // instead of converting.
            uint requestCoin = (uint)setting[4];
            _coinPrice.text = requestCoin.ToString();

            _bikeFrameKey = (string)setting[5];

            _bikeName.text = GameLocalizationManager.GetTranslateText((string)setting[6]);
        }

        public void SetUpgradeButtonCallback(Action<string> bikeUpgradeClick)
        {
            _upgradeCallback = bikeUpgradeClick;
        }

        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
        }

        private void OnUpgradeButtonClick(bool isPress)
        {
            if (!isPress)
            {
                Hide(true);
                _upgradeCallback(_bikeFrameKey);
            }
        }

        private void OnClosePopupClick(bool isPress)
        {
            if (!isPress)
            {
                Hide();
            }
        }

        /// <summary>
        /// Example with next skills [A,B,C], current [X,Y] and index 0: the first finish shows B
        /// and Y, the second C with the current label left on Y, the third wraps to A and X.
        /// </summary>
        public void OnAlphaTweenFinished(UITweener tweener)
        {
            // Nothing to cycle when the next level has no skills.
            if (_nextSpecialSkillList.Count == 0)
            {
                return;
            }

            _specialBonusIdx++;
            if (_specialBonusIdx >= _nextSpecialSkillList.Count)
            {
                _specialBonusIdx = 0;
            }

            _nextLevelSkillLabel.text = _nextSpecialSkillList[_specialBonusIdx];
            if (_specialBonusIdx < _currentSpecialSkillList.Count)
            {
                _currentLevelSkillLabel.text = _currentSpecialSkillList[_specialBonusIdx];
            }
            
            _nextSpecialLabelAlphaTween.Reset();
            _nextSpecialLabelAlphaTween.Play(true);

            _currentSpecialLabelAlphaTween.Reset();
            _currentSpecialLabelAlphaTween.Play(true);
        }
    }
}
