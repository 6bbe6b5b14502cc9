/*
 * Turns a touch on the right half of the screen into a press or release of the jump or duck
 * button, split by a horizontal line midway between the two buttons. Start measures the buttons'
 * screen bounds once after layout. Each frame, Update finds the touch and, only when a button's
 * pressed state changes, sends that button OnPress and raises me_onJumpButtonPress or
 * me_onDuckButtonPress. Disabling either button hides it and suppresses its messages.
 */
using UnityEngine;
using System.Collections;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class JumpAndDuckButtons : MonoBehaviour
    {
        #region PRIVATE FIELDS
        [SerializeField]
        private Transform _jumpButtonTransform;

        [SerializeField]
        private Transform _duckButtonTransform;

        private float _middleYPos;

        private float _jumpBoundYPos;
        private float _duckBoundYPos;

        private bool _isPressJump;
        private bool _isPressDuck;

        private bool _jumpEnabled;
        private bool _duckEnabled;

        #endregion

        #region PUBLIC FIELDS
        public event System.Action<bool> me_onJumpButtonPress;
        public event System.Action<bool> me_onDuckButtonPress;

        public Transform m_jumpButtonTransform
        {
            get
            {
                return _jumpButtonTransform;
            }
        }

        public Transform m_duckButtonTansform
        {
            get
            {
                return _duckButtonTransform;
            }
        }
        #endregion

        #region PRIVATE MEMBER FUNCTIONS

        private void Awake()
        {
            _isPressDuck = false;
            _isPressJump = false;
            _jumpEnabled = true;
            _duckEnabled = true;
        }

        public void EnableJumpInput(bool enableJump)
        {
            _jumpEnabled = enableJump;
            _jumpButtonTransform.gameObject.SetActive(_jumpEnabled);
        }

        public void EnableDuckInput(bool enableDuck)
        {
            _duckEnabled = enableDuck;
            _duckButtonTransform.gameObject.SetActive(_duckEnabled);
        }

        private IEnumerator Start()
        {
            // Waits one frame and then for the end of the next, so the widgets are laid out before
            // being measured. Until then both bounds are 0, neither condition in Update holds, and
            // nothing is pressed.
            yield return null;
            yield return new WaitForEndOfFrame();
            UnityEngine.Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
            Bounds jumpBound = NGUIMath.CalculateAbsoluteWidgetBounds(_jumpButtonTransform);
            Bounds duckBound = NGUIMath.CalculateAbsoluteWidgetBounds(_duckButtonTransform);
            
            // The inner edges are used: jump's bottom and duck's top when jump sits above duck,
            // otherwise jump's top and duck's bottom. For example, a jump bottom at y 400 and a
            // duck top at 200 give a middle of 300.
            if (jumpBound.center.y > duckBound.center.y)
            {
                _jumpBoundYPos = cam.WorldToScreenPoint(jumpBound.min).y;
                _duckBoundYPos = cam.WorldToScreenPoint(duckBound.max).y;
            }
            else
            {
                _jumpBoundYPos = cam.WorldToScreenPoint(jumpBound.max).y;
                _duckBoundYPos = cam.WorldToScreenPoint(duckBound.min).y;
            }
            
            _middleYPos = (_jumpBoundYPos + _duckBoundYPos) / 2.0f;
        }

        private Vector2? FindTouch()
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                // Only touches right of the screen centre count. The first such touch in the list
                // wins and any others are ignored.
                if (touch.position.x > Screen.width * 0.5f)
                {
                    return touch.position;
                }
            }
            return null;
        }

        private void SendPressJumpMessage(bool isPress)
        {
            // While jump is disabled, Update still tracks its pressed state but nothing is sent.
            // Re-enabling it during a held touch therefore sends nothing until the state next
            // changes.
            if (_jumpEnabled)
            {
                // DontRequireReceiver means the button object needs no OnPress handler for this
                // call to go through without an error.
                _jumpButtonTransform.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);
                if (me_onJumpButtonPress != null)
                {
                    me_onJumpButtonPress(isPress);
                }

            }
            
        }

        private void SendPressDuckMessage(bool isPress)
        {
            if (_duckEnabled)
            {
                _duckButtonTransform.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);
                if (me_onDuckButtonPress != null)
                {
                    me_onDuckButtonPress(isPress);
                }
            }
        }

        private void Update()
        {
            Vector2? touchPosition = FindTouch();
            
            bool pressJump = _isPressJump;
            bool pressDuck = _isPressDuck;

            if (touchPosition.HasValue)
            {
                float y = touchPosition.Value.y;
                // With jump above and a middle of 300, y 350 or exactly 300 presses jump, and y
                // 250 presses duck. A touch exactly on the middle goes to jump because only jump
                // uses >= and <=. If the two bound values are equal, neither button is pressed.
                pressJump = (_jumpBoundYPos > _duckBoundYPos && y >= _middleYPos) ||
                            (_jumpBoundYPos < _duckBoundYPos && y <= _middleYPos);

                pressDuck = (_duckBoundYPos > _jumpBoundYPos && y > _middleYPos) ||
                            (_duckBoundYPos < _jumpBoundYPos && y < _middleYPos);
            }
            else
            {
                // When there is no touch on the right half, both buttons are released.
                pressJump = false;
                pressDuck = false;
            }

            // Messages go out only when the state changes, so a held touch does not repeat OnPress
            // every frame.
            if (_isPressJump != pressJump)
            {
                _isPressJump = pressJump;
                SendPressJumpMessage(_isPressJump);
            }

            if (_isPressDuck != pressDuck)
            {
                _isPressDuck = pressDuck;
                SendPressDuckMessage(_isPressDuck);
            }
        }
        #endregion

    }
}
