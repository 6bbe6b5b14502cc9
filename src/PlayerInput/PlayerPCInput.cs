/*
 * Keyboard and mouse controls for non-phone platforms. Each frame Update polls the axes and keys
 * and turns them into Player calls for sidestep, lateral movement, bend, jump and tricks. It also
 * forwards the left mouse button to the HUD manager as if it were the first touch. Initialize must
 * run before the first Update, since every call goes through the references it stores.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.PlayerInput;
using Fenrivel.Trick;

namespace Fenrivel.PlayerInput
{
public class PlayerPCInput : MonoBehaviour,IPlayerInput
{
    HUDManager _hudManager;
    Player _player;
    
    /// <summary>
    /// Tracks whether the left button is held, so drag events go out only between press and
    /// release.
    /// </summary>
    bool _mousePressed;
    
    /// <summary>
    /// Holds the horizontal axis value from last frame and how much it changed then; both feed the
    /// lateral-move test.
    /// </summary>
    float _diffHorizontal;
    float _prevHorizontal;
    
    float _doublePressCurrentDuration;
    readonly float _doublePressDuration = 0.2f;
    
    public void Initialize(PlayerInputManager inputManager)
    {
        _hudManager = inputManager.m_hudManager;
        _player = inputManager.m_player;
        _mousePressed = false;
    }

    public void HideAll()
    {
    }

    void DoJump()
    {
        _player.Jump();
    }

    void PlayTrick(ETrick trick)
    {
        _player.PlayTrick(trick);
    }

    void Update()
    {
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        if( _diffHorizontal == 0 &&  _prevHorizontal == 0 && horizontal != 0 && _doublePressCurrentDuration <= 0)
        {
            _doublePressCurrentDuration = _doublePressDuration;
        }

        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                _player.SideStepping(ESideStepDir.LEFT);
            }
            
            if (Input.GetKeyDown(KeyCode.C))
            {
                _player.SideStepping(ESideStepDir.RIGHT);
            }

            const float threshold = 0.2f;
            // Moves only when the axis was already past 0.2 last frame, or is swinging back from
            // the other side. Example: axis 0.1 then 0.3 gives no move on the 0.3 frame, since 0.1
            // is neither above 0.2 nor below 0. The move comes on the next frame, once 0.3 is the
            // previous value.
            if ((_prevHorizontal > threshold || (_prevHorizontal < 0 && _diffHorizontal > 0)) && horizontal > 0)
            {
                _player.MoveOffSetX(EOffSetX.RIGHT);
            }
            else if ((_prevHorizontal < -threshold || (_prevHorizontal > 0 && _diffHorizontal < 0)) && horizontal < 0)
            {
                _player.MoveOffSetX(EOffSetX.LEFT);
            }
            
            // Updated after the test, so the checks above always compare against the previous
            // frame.
            _diffHorizontal = horizontal - _prevHorizontal;
            _prevHorizontal = horizontal;
            
            if (vertical < 0)
            {
                _player.Bend();
            }
        }
        
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                DoJump();
            }
            
            // In this else-if chain, when several trick keys go down in one frame only the
            // lowest-numbered trick plays.
            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                _player.PlayTrick(ETrick.TRICK1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                _player.PlayTrick(ETrick.TRICK2);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                _player.PlayTrick(ETrick.TRICK3);
            }
        }
        
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (!_mousePressed)
                {
                    OnMousePressed();
                }
                
                _mousePressed = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseReleased();
                _mousePressed = false;
            }
            else if (_mousePressed)
            {
                OnMouseDragged();
            }
        }


    }


    void OnMousePressed()
    {
        _hudManager.OnFirstTouchPressed(Input.mousePosition);
    }
    
    void OnMouseReleased()
    {
        _hudManager.OnFirstTouchReleased();
    }
    
    void OnMouseDragged()
    {
        _hudManager.OnFirstTouchDragged(Input.mousePosition);
    }
}
}
