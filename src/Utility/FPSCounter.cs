/*
 * Start immediately disables this component. It then destroys either just this component and its
 * GUIText, or its whole GameObject, depending on how many components the object carries. Update
 * skips paused frames and moves the text to the ScreenPosition corner. Every UpdateInterval real
 * seconds it writes the mean of the per-frame FPS values into the GUIText.
 */
using UnityEngine;

namespace Fenrivel.Utility
{
    [RequireComponent(typeof(GUIText))]
    public class FPSCounter : MonoBehaviour
    {
        public float UpdateInterval = 1.0f;
        
        public FPSPos ScreenPosition;
        
        /// <summary>
        /// Real seconds elapsed in the current window, plus the running sums of per-frame rates and
        /// frames that are averaged when the window closes.
        /// </summary>
        float _currentUpdateInterval = 0;
        float _fps = 0;
        float _accumulatedFPS = 0;
        float _accumulatedFrame = 0;
        
        GUIText _thisGUIText;
        Transform _thisTransform;
        
        void Start()
        {
            // With enabled false, Unity stops calling Update on this component.
            this.enabled = false;
            _thisGUIText = null;
            _thisTransform = null;
            
            // other function was attached?
            if( GetComponents(typeof(Component)).Length > 3 )
            {
                // GetComponents returns the Transform, this component and the required GUIText, so
                // more than three means other components remain; only these two are removed.
                Destroy(this);
                Destroy(guiText);
            }
            else
            {
                // Only the three basic components are present, so the whole GameObject is
                // destroyed.
                Destroy(this.gameObject);
            }
        }
        
        /// <summary>
        /// Puts the text in a corner. The transform position is in viewport units, 0 or 1 per axis,
        /// the anchor and alignment face inward, and pixelOffset moves it 10 pixels in horizontally
        /// and 20 vertically.
        /// </summary>
        void SetScreenPos(FPSPos screenPos)
        {
            switch(screenPos)
            {
            case FPSPos.TopLeft:
                _thisGUIText.anchor = TextAnchor.UpperLeft;
                _thisGUIText.alignment = TextAlignment.Left;
                _thisGUIText.pixelOffset = new Vector2(10.0f, -20.0f);
                _thisTransform.position = new Vector3(0.0f, 1.0f, 0.0f);
                break;
            case FPSPos.TopRight:
                _thisGUIText.anchor = TextAnchor.UpperRight;
                _thisGUIText.alignment = TextAlignment.Right;
                _thisGUIText.pixelOffset = new Vector2(-10.0f, -20.0f);
                _thisTransform.position = new Vector3(1.0f, 1.0f, 0.0f);
                break;
            case FPSPos.BottomLeft:
                _thisGUIText.anchor = TextAnchor.LowerLeft;
                _thisGUIText.alignment = TextAlignment.Left;
                _thisGUIText.pixelOffset = new Vector2(10.0f, 20.0f);
                _thisTransform.position = new Vector3(0.0f, 0.0f, 0.0f);
                break;
            case FPSPos.BottomRight:
                _thisGUIText.anchor = TextAnchor.LowerRight;
                _thisGUIText.alignment = TextAlignment.Right;
                _thisGUIText.pixelOffset = new Vector2(-10.0f, 20.0f);
                _thisTransform.position = new Vector3(1.0f, 0.0f, 0.0f);
                break;
            }
        }
        
        void Update()
        {
            //
            // Pause Process
            //
            // Timescale is set zero at ponse
            if( Time.timeScale == 0.0f )
            {
                // Returning here also keeps the divisions by timeScale below from dividing by
                // zero.
                return;
            }
            
            // Runs every frame, so a change to ScreenPosition takes effect at once.
            SetScreenPos(ScreenPosition);
            
            //
            // FPSçv‘ª
            //
            _currentUpdateInterval += Time.deltaTime / Time.timeScale;
            // Dividing deltaTime by timeScale undoes time scaling, so both values are in real
            // time. With timeScale 0.5 and deltaTime 0.008, the interval grows by 0.016 and 62.5
            // is added to the rate sum.
            _accumulatedFPS += Time.timeScale / Time.deltaTime;
            ++ _accumulatedFrame;
            
            if(_currentUpdateInterval >= UpdateInterval)
            {
                // Subtracting instead of zeroing keeps the overshoot: with UpdateInterval 1.0 and
                // 1.02 accumulated, the next window starts at 0.02.
                _currentUpdateInterval -= UpdateInterval;
                
                // The mean of per-frame rates, not frames divided by elapsed time.
                _fps = _accumulatedFPS / _accumulatedFrame;
                _accumulatedFPS = 0.0f;
                _accumulatedFrame = 0.0f;

                _thisGUIText.text = string.Format("FPS : {0:0.00}", _fps);
            }
        }
    }
}
