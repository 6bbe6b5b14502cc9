/*
 * Lays out the scoreboard background every frame, in the editor too. Its height becomes the UI
 * root height minus the friend bar height and a gap. It is then moved vertically by half the
 * leftover space in camera space, converted into parent space and snapped to a whole unit on y.
 * The transform is written only when a value changes. With m_runOnlyOnce set, the component
 * removes itself after its first pass in play mode.
 */
using UnityEngine;

namespace Fenrivel.HUD.Friend {
    [ExecuteInEditMode]
    public class FriendPanelStretch : MonoBehaviour {
        public UIRoot m_uiRoot;
        public Transform m_friendBarSpriteTrans;
        public Transform m_uiCameraTransform;
        public Transform m_scoreboardBackgroundTransform;
        public float m_gapBetweenFriendBarInPixel = 5;
        public bool m_runOnlyOnce;

        void Update() {
            if (m_uiRoot != null && m_friendBarSpriteTrans != null && m_uiCameraTransform != null && m_scoreboardBackgroundTransform != null) {
                float friendBarYScale = m_friendBarSpriteTrans.localScale.y;
                float activeHeight = m_uiRoot.activeHeight;
                // For example, height 720 with a bar scale of 80 and a gap of 5 gives 720 - 80 - 5
                // = 635, so the offset below is -42.5.
                float scoreboardBgScaleY = activeHeight - friendBarYScale - m_gapBetweenFriendBarInPixel;
                
                // scale it
                if (m_scoreboardBackgroundTransform.localScale.y != scoreboardBgScaleY) {
                    Vector3 scoreboardBgScale = m_scoreboardBackgroundTransform.localScale;
                    scoreboardBgScale.y = scoreboardBgScaleY;
                    m_scoreboardBackgroundTransform.localScale = scoreboardBgScale;
                }

                // position it
                Vector3 scoreboardBgPos = m_uiCameraTransform.InverseTransformPoint(m_scoreboardBackgroundTransform.position);
                // The offset is half the space left above the background, measured in camera
                // space. For 720 and 615 it is 52.5 downwards.
                scoreboardBgPos.y = -0.5f * (activeHeight - scoreboardBgScaleY);
                Vector3 snapGrid = m_uiCameraTransform.TransformPoint(scoreboardBgPos);

                Vector3 newPos = snapGrid;
                if (m_scoreboardBackgroundTransform.parent != null) {
                    newPos = m_scoreboardBackgroundTransform.parent.InverseTransformPoint(snapGrid);
                }
                // If parent space matches camera space, -42.5 becomes -42, because Mathf.Round
                // picks the even neighbour at .5.
                newPos.y = Mathf.Round(newPos.y);
                if (m_scoreboardBackgroundTransform.localPosition != newPos) {
                    m_scoreboardBackgroundTransform.localPosition = newPos;
                }

            }

            // The component is destroyed only in play mode. In edit mode it stays and keeps laying
            // out every frame.
            if (m_runOnlyOnce && Application.isPlaying) {
                Destroy(this);
            }
        }
    }
}
