/*
 * Connects two buttons, the add-friend button and the friend bar, to one shared handler. On every
 * press change the handler sets the sprites of both image buttons together, so they look pressed
 * as one. On release it sends an invite app request through the FacebookManager. Initialize takes
 * effect once, and OnDestroy removes both subscriptions.
 */
using UnityEngine;
using Facebook;
using Fenrivel.Facebook;

namespace Fenrivel.HUD.Friend {
    public class FriendAddButton : MonoBehaviour {
        public ButtonCallBack m_friendAddButtonCallback;
        public ButtonCallBack m_friendBarCallback;
        public UIImageButton m_friendAddImageButton;
        public UIImageButton m_friendBarImageButton;

        private FacebookManager _facebookManager;
        private bool _isInitialize;

        public void Initialize(FacebookManager facebookManager) {
            if (_isInitialize == false) {
                _facebookManager = facebookManager;
                // The _isInitialize guard keeps repeated Initialize calls from subscribing twice,
                // which would send two invites per release.
                m_friendAddButtonCallback.m_OnPress += OnFriendPress;
                m_friendBarCallback.m_OnPress += OnFriendPress;
                _isInitialize = true;
            }
        }

        private void OnFriendPress(bool isPress) {
            UpdateImageButton(m_friendAddImageButton, isPress);
            UpdateImageButton(m_friendBarImageButton, isPress);
            if (isPress == false) {
                if (_isInitialize == true) {
                    // The filter argument is a JSON array that limits the request dialog to
                    // friends who do not use the app yet.
                    _facebookManager.AppRequest("Invite you to play Xcited Mountain Bike", null, "[\"app_non_users\"]", null, null, string.Empty, "Invite");
                }
            }
        }

        /// <summary>
        /// This sets the sprite by hand: pressed while held, hover or normal on release depending
        /// on highlight, and disabled when the button is not enabled.
        /// </summary>
        private void UpdateImageButton(UIImageButton imageButton, bool isPress) {
            if (isPress == true) {
                imageButton.target.spriteName = imageButton.pressedSprite;
            }
            else if (imageButton.isEnabled == true) {
                imageButton.target.spriteName = UICamera.IsHighlighted(imageButton.gameObject) ? imageButton.hoverSprite : imageButton.normalSprite;
            }
            else {
                imageButton.target.spriteName = imageButton.disabledSprite;
            }
        }

        private void OnDestroy(){
            if (m_friendBarCallback != null){
                m_friendBarCallback.m_OnPress -= OnFriendPress;
            }
            if (m_friendAddButtonCallback != null) {
                m_friendAddButtonCallback.m_OnPress -= OnFriendPress;
            }
            _facebookManager = null;
        }
    }
}
