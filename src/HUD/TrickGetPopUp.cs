/*
 * Popup announcing a newly gained trick. It shows the trick name, reveals the card once the show
 * tween ends, and hides itself after the given duration has counted down.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    public class TrickGetPopUp : Popup
    {
        [SerializeField]
        private TrickCard _trickCard;

        [SerializeField]
        private UILabel _itemName;
        
        private float _duration;

        private bool _finishShowing;

        private GesturePattern _pattern;
        
        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        public override void Setting(params object[] setting)
        {
            string itemName = setting[0] as string;
            // Expects the settings in the order name, duration, pattern; the duration must be a
            // boxed float for this cast.
            float duration = (float) setting[1];
            GesturePattern pattern = setting[2] as GesturePattern;
            Setting(itemName, duration, pattern);
        }

        public void Setting(string itemName, float duration,GesturePattern pattern)
        {
            _duration = duration;
            _itemName.text = itemName;
            _pattern = pattern;
            
            // Clears the countdown flag, so Setting must run before the show tween ends for the
            // timer to start.
            _finishShowing = false;
        }
        

        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
            // m_show tells whether the tween that just ended was showing or hiding; when hiding,
            // the card is turned off and the countdown stops.
            if (m_show)
            {
                _finishShowing = true;
                _trickCard.gameObject.SetActive(true);
                _trickCard.SetGesturePattern(_pattern);
            }
            else
            {
                _trickCard.gameObject.SetActive(false);
                _finishShowing = false;
            }
        }

        void Update()
        {
            if (_finishShowing)
            {
                // A duration of 0 or less never auto-hides. With 2.0, the popup hides on the first
                // frame after about two seconds of accumulated deltaTime.
                if (_duration > 0.0f)
                {
                    _duration -= Time.deltaTime;

                    if (_duration <= 0.0f)
                    {
                        Hide();
                    }
                }
            }
        }
    }    
}
