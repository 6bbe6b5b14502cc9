/*
 * A button that loads the new main menu scene on release and keeps pulsing. When a scale tween
 * finishes, a coroutine waits for the end of the frame and then sets the TweenScale on this object
 * to a 0.75 second ping-pong between 95% and full size with an easing curve, and plays it.
 */
using System.Collections;
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD
{
    public class EnterGameButton : MonoBehaviour
    {
        private void OnPress(bool isPress)
        {
            // OnPress(false) is the release, so the scene loads when the finger lifts rather than
            // on touch.
            if(!isPress)
                Application.LoadLevel(SceneCollection.NewMainMenuScene);
        }

        private IEnumerator StartInfiniteTweenScale()
        {
            yield return new WaitForEndOfFrame();
            TweenScale tweenScale = gameObject.GetComponent(typeof(TweenScale)) as TweenScale;
            if (tweenScale != null)
            {
                tweenScale.enabled = true;
                tweenScale.delay = 0f;
                tweenScale.duration = 0.75f;
                tweenScale.style = UITweener.Style.PingPong;
                tweenScale.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
                tweenScale.from.Set(0.95f, 0.95f, 1f);
                tweenScale.to.Set(1f, 1f, 1f);
                tweenScale.Play(true);
            }
        }

        private void FinishedTweenScale()
        {
            StartCoroutine(StartInfiniteTweenScale());
        }
    }
}
