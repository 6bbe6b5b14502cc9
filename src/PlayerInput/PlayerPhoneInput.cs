/*
 * Tilt-based phone controls: the device's sideways acceleration steers, and vertical swipes
 * anywhere on screen trigger jump or bend. Touch movement from all fingers adds up in one vector,
 * which is checked against a distance threshold. The vector is cleared after an action or when
 * every finger lifts. The first touch is also forwarded to the HUD manager, as in the HUD scheme.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.PlayerInput;
using Fenrivel.Trick;
using Fenrivel.Events;

namespace Fenrivel.PlayerInput
{
public class PlayerPhoneInput : EventMonoBehavior, IPlayerInput
{
    HUDManager _hudManager;
    GameManager _gameManager;
    Player _player;
    
    Vector2 _totalTouchDelta;
    
    float _dragCentimeter = 0.25f;
    
    float PPCM;
    float JUMP_EXPECTED_DRAG;
    float DUCK_EXPECTED_DRAG;
    
    int _firstFingerID;
    
    
    public void Initialize(PlayerInputManager inputManager)
    {
        // Pixels per centimetre are dpi times 1/2.54, or 128 when Screen.dpi reports 0. Example:
        // at 326 dpi this is about 128.3, so a jump needs about 32 pixels of upward drag (0.25
        // cm).
        PPCM = (Screen.dpi == 0) ? 128f : 0.39370078f * Screen.dpi;
        InitializeEventClient();
        _player = inputManager.m_player;
        _hudManager = inputManager.m_hudManager;
        _gameManager = inputManager.m_gameManager;
        
        JUMP_EXPECTED_DRAG = _dragCentimeter * PPCM;
        DUCK_EXPECTED_DRAG = -JUMP_EXPECTED_DRAG;
    }

    public void HideAll()
    {
    }
    
    void DoJump()
    {
        _player.Jump();
    }

    void PlayTrick(ETrick trickType)
    {
        _player.PlayTrick(trickType);
    }
    
    void UpdateTurn()
    {
        // Tilting past 0.05 g either way steers; smaller readings leave lateral movement alone.
        if (Input.acceleration.x > 0.05f)
        {
            _player.MoveOffSetX(EOffSetX.RIGHT);
        }
        else if (Input.acceleration.x < -0.05f)
        {
            _player.MoveOffSetX(EOffSetX.LEFT);
        }
    }
    
    void UpdateBend()
    {
        if (!_player.m_IsBending && _totalTouchDelta.y <= DUCK_EXPECTED_DRAG)
        {
            _player.Bend();
            
            ClearTotalTouchData();
        }
    }
    
    void UpdateJump()
    {
        // The gathered drag is used up even when m_CanJump is false, so a swipe made at the wrong
        // moment does not fire later.
        if (!_player.IsDuringTrick() && _totalTouchDelta.y >= JUMP_EXPECTED_DRAG)
        {
            if(_player.m_CanJump)
                DoJump();
            ClearTotalTouchData();
        }
    }
    
    void ClearTotalTouchData()
    {
        _totalTouchDelta = Vector3.zero;
    }
    
    void UpdateTouchData()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                
                if (touch.deltaTime != 0)
                {
                    // Scales each touch's movement to this frame's duration when the touch's own
                    // sample time differs.
                    _totalTouchDelta += touch.deltaPosition * (Time.deltaTime / touch.deltaTime);
                }
                else
                {
                    _totalTouchDelta += touch.deltaPosition;
                }
                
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
            
            ClearTotalTouchData();
            _firstFingerID = -1;
        }
    }
    
    void Update()
    {
        // Actions test the drag gathered in earlier frames before this frame's touches are added.
        if (!_gameManager.m_isPausing && !_gameManager.m_isCountingDown)
        {
            UpdateTurn();
            UpdateJump();
            UpdateBend();
        }

        UpdateTouchData();
    }
}
}
