/*
 * Shows an immediate-mode debug overlay for the gesture HUD. It displays whether GestureHUD
 * reports a touch, offers a show or hide button depending on the HUD's current visibility, and
 * offers a play or stop button for the gesture point's animation. Each control appears only while
 * its target is assigned and active.
 */
using UnityEngine;
using Fenrivel.HUD;

namespace Fenrivel.Test
{
    public class TestGestureHUD : MonoBehaviour
    {
        public GestureHUD m_gestureHUD;

        public GesturePoint m_gesturePoint;

        void OnGUI()
        {
            if (m_gestureHUD!=null)
            {
                if (m_gestureHUD.gameObject.activeSelf)
                {
                    // IS_TOUCH is static, so the label reflects the class-wide touch flag and not
                    // this particular HUD instance.
                    if (GestureHUD.IS_TOUCH)
                    {
                        GUILayout.Label("Touch Count : 1");
                    }
                    else
                    {
                        GUILayout.Label("Touch Count : 0");
                    }

                    if (m_gestureHUD.m_showUI)
                    {
                        // GUILayout.Button returns true only in the event pass where the click
                        // happens, so each click toggles once.
                        if (GUILayout.Button("Hide Gesture HUD"))
                        {
                            m_gestureHUD.HideHUD();
                        }
                    }
                    else
                    {
                        if (GUILayout.Button("Show Gesture HUD"))
                        {
                            m_gestureHUD.ShowHUD();
                        }
                    }
                }
            }
            if (m_gesturePoint!=null)
            {
                if (m_gesturePoint.gameObject.activeSelf)
                {
                    if (m_gesturePoint.m_isPlayingAnimation)
                    {
                        if (GUILayout.Button("Stop Animation"))
                        {
                            m_gesturePoint.StopAnimation();
                        }
                    }
                    else
                    {
                        if (GUILayout.Button("Play Animation"))
                        {
                            m_gesturePoint.PlayAnimation(false);
                        }
                    }
                }
            }
        }
    }
}
