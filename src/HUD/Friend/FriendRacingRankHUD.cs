/*
 * Shows a racer's profile picture and rank badge. Rank 1 gets a golden star, ranks 2–3 get a blue
 * star, and any other rank gets a circle, each with its own sprite scale and rank-label position.
 * The rank is read back by parsing the label. Awake collects every UIWidget below this object,
 * inactive ones included, so that OffsetDepth can shift all of their depths by one delta.
 */
using Fenrivel.Facebook;
using UnityEngine;

namespace Fenrivel.HUD.Friend {
    public class FriendRacingRankHUD : MonoBehaviour {
        /// <summary>
        /// By default the star is exactly twice the circle's size: 66x70 against 33x35.
        /// </summary>
        public Vector3 m_circleSpriteScale = new Vector3(33, 35, 1);
        public Vector3 m_starSpriteScale = new Vector3(66, 70, 1);

        public UITexture m_uiProfilePicture;
        public UILabel m_rankLabel;
        public UISprite m_rankBackgroundSprite;
        public Transform m_rankTransform;
        public Vector3 m_starSpriteLocalPos;
        public Vector3 m_circleLocalPos;

        public Texture2D m_profilePicture {
            get {
                // This returns null when the texture is not a Texture2D, because of the "as" cast.
                return m_uiProfilePicture.mainTexture as Texture2D;
            }
            set {
                if (m_uiProfilePicture != null) {
                    m_uiProfilePicture.mainTexture = value;
                }
            }
        }

        public int m_rank {
            get {
                int rankVal;
                int rank = 0;
                // Returns the parsed label value, or 0 when the label is missing or not a number.
                if (m_rankLabel != null && int.TryParse(m_rankLabel.text, out rankVal)) {
                    rank = rankVal;
                    return rankVal;
                }
                return rank;
            }
            set {
                // The setter does nothing unless the label, background sprite and rank transform
                // are all assigned.
                if (m_rankLabel == null || m_rankBackgroundSprite == null || m_rankTransform == null)
                    return;
                m_rankLabel.text = value.ToString();
                if (value == 1) {
                    m_rankBackgroundSprite.spriteName = m_goldenStarSpriteName;
                    m_rankBackgroundSprite.cachedTransform.localScale = m_starSpriteScale;
                    m_rankTransform.localPosition = m_starSpriteLocalPos;
                }
                else if (value >= 2 && value <= 3) {
                    m_rankBackgroundSprite.spriteName = m_blueStarSpriteName;
                    m_rankBackgroundSprite.cachedTransform.localScale = m_starSpriteScale;
                    m_rankTransform.localPosition = m_starSpriteLocalPos;
                }
                else {
                    //Circle
                    m_rankBackgroundSprite.spriteName = m_circleSpriteName;
                    // The circle branch also covers 0 and negative ranks.
                    m_rankBackgroundSprite.cachedTransform.localScale = m_circleSpriteScale;
                    m_rankTransform.localPosition = m_circleLocalPos;
                }
            }
        }

        [HideInInspector]
        public string m_goldenStarSpriteName;
        [HideInInspector]
        public string m_blueStarSpriteName;
        [HideInInspector]
        public string m_circleSpriteName;

        private UIWidget []_uiWidgets;

        void Awake() {
            // Passing true includes inactive children, so widgets that are currently hidden still
            // get their depths shifted.
            Component[] components = GetComponentsInChildren(typeof(UIWidget), true);
            _uiWidgets = new UIWidget[components.Length];
            for (int i = 0; i < _uiWidgets.Length; ++i) {
                _uiWidgets[i] = components[i] as UIWidget;
            }
        }

        void Destroy() {
            _uiWidgets = null;
        }

        /// <summary>
        /// The delta is added to each widget's current depth, so calls add up. For example, two
        /// calls with 10 move a depth-2 widget to 22. Awake must run first so the array exists.
        /// </summary>
        public void OffsetDepth(int depth) {
            for (int i = 0; i < _uiWidgets.Length; ++i) {
                _uiWidgets[i].depth += depth;
            }
        }
    }
}
