/*
 * Phone controls built from on-screen widgets: a thumbstick steers the player, and jump and duck
 * buttons drive Jump and Bend. Initialize, called by the input manager, wires the button events
 * and stores references. Start subscribes to tutorial events that enable the widgets one by one.
 * Each Update hides the HUD during a trick, steers while play is running, and forwards the first
 * touch to the HUD manager.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.PlayerInput;
using Fenrivel.Utility;
using Fenrivel.Events;

namespace Fenrivel.PlayerInput
{
public class PlayerPhoneHUDInput : EventMonoBehavior, IPlayerInput
{
    HUDManager _hudManager;
    GameManager _gameManager;
    Player _player;
    
    JumpAndDuckButtons _jumpAndDuckButtons;
    bool _isLeftButtonPress;
    bool _isRightButtonPress;
    
    /// <summary>
    /// Finger id of the touch being forwarded to the HUD manager; -1 means no finger is tracked.
    /// </summary>
    int _firstFingerID;
    
    ThumbstickHUD _thumbstickHUD;
    private GameObject _inputHudGo;

    /// <summary>
    /// Makes the thumbstick reset once per stop rather than on every frame while play is halted.
    /// </summary>
    private bool _alreadyResetHUD;

    public void Initialize(PlayerInputManager inputManager)
    {
        _player = inputManager.m_player;
        _hudManager = inputManager.m_hudManager;
        _gameManager = inputManager.m_gameManager;
        
        _jumpAndDuckButtons = inputManager.m_jumpAndDuckButtons;
        
        _jumpAndDuckButtons.me_onDuckButtonPress += OnBendButtonPress;
        _jumpAndDuckButtons.me_onJumpButtonPress += OnJumpButtonPress;
        
        _thumbstickHUD = inputManager.m_thumbstickHUD;

        _inputHudGo = inputManager.m_inputHUDGo;

        _alreadyResetHUD = false;
    }

    void Start()
    {
        InitializeEventClient();

        RegisterCallBackForEvent(OnShowAllHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_ALL);
        RegisterCallBackForEvent(OnHideAllHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_HIDE_ALL);
        RegisterCallBackForEvent(OnShowDuckHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_DUCK);
        RegisterCallBackForEvent(OnShowJumpHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_JUMP);
        RegisterCallBackForEvent(OnShowThumbStick, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_THUMB);
    }

    void OnShowAllHUD()
    {
        _thumbstickHUD.EnableInput(true);
        _jumpAndDuckButtons.EnableDuckInput(true);
        _jumpAndDuckButtons.EnableJumpInput(true);
    }

    void OnHideAllHUD()
    {
        _thumbstickHUD.EnableInput(false);
        _jumpAndDuckButtons.EnableDuckInput(false);
        _jumpAndDuckButtons.EnableJumpInput(false);
    }

    void OnShowDuckHUD()
    {
        _jumpAndDuckButtons.EnableDuckInput(true);
    }

    void OnShowJumpHUD()
    {
        _jumpAndDuckButtons.EnableJumpInput(true);
    }

    void OnShowThumbStick()
    {
        _thumbstickHUD.EnableInput(true);
    }
    
    void OnJumpButtonPress(bool isPress)
    {
        // Both buttons act only on the press edge and are ignored while a trick is playing.
        if (isPress && !_player.IsDuringTrick())
            _player.Jump();
    }
    
    void OnBendButtonPress(bool isPress)
    {
        if (isPress && !_player.IsDuringTrick())
            _player.Bend();
    }
    
    void Update()
    {
        // The input HUD is hidden for the whole trick and shown again once it ends.
        _inputHudGo.SetActive(!_player.IsDuringTrick());
        if (!_player.IsDuringTrick() && !_gameManager.m_isPausing && !_gameManager.m_isCountingDown)
        {
            _alreadyResetHUD = false;
            _player.MoveOffSetX(_thumbstickHUD.m_moveDirection);
        }
        else
        {
            // A trick, pause or countdown resets the thumbstick once. The flag clears on the next
            // steering frame, so the next stop resets it again.
            if(!_alreadyResetHUD)
            {
                _alreadyResetHUD = true;
                _thumbstickHUD.Reset();
            }
        }

        UpdateTouchData();
    }
    
    void UpdateTouchData()
    {
        //In case the phone can handle touch input.
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                
                // Only one finger is followed. The first touch seen while none is tracked becomes
                // the tracked one, later fingers are ignored, and release is reported only once
                // every touch has lifted.
                if (_firstFingerID == touch.fingerId)
                {
                    _hudManager.OnFirstTouchDragged(touch.position);
                }
                else if (_firstFingerID == -1)
                {
                    _hudManager.OnFirstTouchPressed(touch.position);
                    _firstFingerID = touch.fingerId;
                }
            }
        }
        else
        {
            if (_firstFingerID != -1)
            {
                _hudManager.OnFirstTouchReleased();
            }
            
            _firstFingerID = -1;
        }
    }
}
}
