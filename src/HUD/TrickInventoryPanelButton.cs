/*
 * One trick entry in the inventory grid. It instantiates its own card, shows the lock state and a
 * buy button priced from m_wrenchPrice, and forwards select, buy and use clicks, each with its
 * trick, through three public delegates. SetTrickInfo may be called before Start: the pattern is
 * stored and applied once Start has created the card. The owning panel subscribes the delegates
 * and decides which entries get a buy button.
 */
using UnityEngine;
using System;
using Fenrivel.Trick;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;


namespace Fenrivel.HUD
{
    public class TrickInventoryPanelButton : MonoBehaviour
    {
        [SerializeField]
        private TrickCard _cardPrefab;

        [SerializeField]
        private GameObject _cardParent;

        [SerializeField]
        private ButtonCallBack _panelButtonCallback;

        [SerializeField]
        private UICheckbox _lightCheckBox;

        [SerializeField]
        private UISprite _frameBackgroundSprite;

        [SerializeField]
        private UISprite _selectionBackgroundSprite;

        [SerializeField]
        private string _normalFrameSpriteName;

        [SerializeField]
        private string _inUsedFrameSpritteName;

        [SerializeField]
        private string _normalDimLightBgSpriteName;

        [SerializeField]
        private string _inusedDimLightBgSpriteName;




        [SerializeField]
        private GameObject _inUsedLabelGO;

        [SerializeField]
        private LockPanel _lockPanel;

        [SerializeField]
        private OutfitBuyButtonHUD _buyButton;

        [SerializeField]
        private ButtonCallBack _buyButtonCallback;

        public Action<ETrick> m_onUseTrickCallback;
        public Action<ETrick> m_onSelectTrickCallback;
        public Action<ETrick> m_onBuyTrickCallback;

        
        private TrickCard _trickCard;
        private bool _started;
        private GesturePattern _pattern;

        /// <summary>
        /// Reads the stored pattern, so SetTrickInfo must have been called first.
        /// </summary>
        public ETrick m_trick
        {
            get
            {
                return _pattern.m_trick;
            }
        }


        public void SetIsInUsedInAnotherSlot(bool used)
        {
            // The frame and the checkbox's child sprite both switch between the normal and in-use
            // sprite names; the child sprite is skipped when the checkbox has none.
            _frameBackgroundSprite.spriteName = used ? _inUsedFrameSpritteName : _normalFrameSpriteName;
            UISprite sprite = _lightCheckBox.GetComponentInChildren(typeof(UISprite)) as UISprite;
            if (sprite)
            {
                sprite.spriteName =  used? _inusedDimLightBgSpriteName : _normalDimLightBgSpriteName;
            }
        }

        public void OnSelectTrick(bool selected)
        {
            _lightCheckBox.isChecked = selected;
            _selectionBackgroundSprite.gameObject.SetActive(selected);
        }


        void Awake()
        {
            // The buy button starts hidden, and only ShowBuyButton makes it visible.
            HideBuyButton();
        }

        void Start()
        {
            _buyButton.Initialize(null);
            _buyButtonCallback.m_OnClick += OnBuyButtonClick;
            GameObject obj = Instantiate(_cardPrefab.gameObject) as GameObject;
            obj.transform.parent = _cardParent.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            _trickCard = obj.GetComponent<TrickCard>();

            _panelButtonCallback.m_OnClick += new Action(OnPanelButtonClick);
            _started = true;
            // Applies a pattern that was set before Start, when the card did not exist yet.
            if (_pattern != null)
            {
                SetTrickInfo(_pattern);
            }
        }

        public void SetTrickInfo(GesturePattern pattern)
        {
            _pattern = pattern;
            _lockPanel.EnableResultInfoLabel(false);
            // Before Start, only the pattern is stored and the result label turned off. The card,
            // lock panel and price are applied later from Start.
            if (_started)
            {
                _trickCard.SetGesturePattern(pattern);
                // The lock panel is shown only when the pattern carries lock info and reports
                // itself locked.
                if (pattern != null && pattern.m_contentLockInfo != null)
                {
                    _lockPanel.SetLockDetail(pattern.m_contentLockInfo);
                    _lockPanel.gameObject.SetActive(pattern.isLocked());
                }
                else
                {
                    _lockPanel.gameObject.SetActive(false);
                }
                _buyButton.SetPrice(pattern.m_wrenchPrice.ToString());
            }
        }

        public void ShowBuyButton()
        {
            // Unlocked tricks never show the buy button, even when the panel requests it.
            if (_pattern.isLocked())
            {
                _buyButton.gameObject.SetActive(true);
            }
        }

        public void HideBuyButton()
        {
            _buyButton.gameObject.SetActive(false);
        }

        public void UnlockHUD()
        {
            // Used after a purchase: it hides the lock, restores the normal sprites and removes
            // the buy button.
            _lockPanel.gameObject.SetActive(false);
            SetIsInUsedInAnotherSlot(false);
            HideBuyButton();
        }

        void OnBuyButtonClick()
        {
            // The delegates are invoked directly, so the panel must subscribe before any click
            // arrives.
            m_onBuyTrickCallback(m_trick);
        }


        void OnPanelButtonClick()
        {
            m_onSelectTrickCallback(m_trick);
        }

        void OnUseButtonClick()
        {
            m_onUseTrickCallback(m_trick);
        }
    }
}
