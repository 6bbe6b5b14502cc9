/*
 * Draws a row's rank badge. Rank 1 gets a golden star, ranks 2–3 get a blue star, and every other
 * rank has no star and a normal header. The rank label switches between a top-3 and a normal
 * position and scale preset. The rank is stored only as label text and is read back by parsing.
 */
using UnityEngine;

namespace Fenrivel.HUD.Friend {
    public class FriendLeaderboardRowHeadHUD : MonoBehaviour {
        public Vector3 m_top3RankLabelPos;
        public Vector3 m_top3RankLabelScale;
        public Vector3 m_normalRankLabelPos;
        public Vector3 m_normalRankLabelScale;
        public UILabel m_rankLabel;
        public UISprite m_headerSprite;
        public UISprite m_starSprite;
        /// <summary>
        /// OnValidate fills this from m_rankLabel. Because it is serialized, the value is saved
        /// with the object rather than looked up at run time.
        /// </summary>
        [SerializeField, HideInInspector] private Transform _rankLabelTransform;
        [HideInInspector] public string m_top3HeaderSpriteName;
        [HideInInspector] public string m_normalHeaderSpriteName;

        [HideInInspector] public string m_goldenStarSpriteName;
        [HideInInspector] public string m_blueStarSpriteName;

        public int m_rank {
            get {
                int rankVal;
                if (m_rankLabel != null && int.TryParse(m_rankLabel.text, out rankVal)) {
                    return rankVal;
                }
                // Returns -1 when the label is missing or its text is not a number.
                return -1;
            }
            set {
                // The setter does nothing unless the label, header and star are all assigned.
                if (m_rankLabel == null || m_headerSprite == null || m_starSprite == null)
                    return;
                m_rankLabel.text = value.ToString();
                if (value == 1) {
                    m_starSprite.enabled = true;
                    _rankLabelTransform.localPosition = m_top3RankLabelPos;
                    _rankLabelTransform.localScale = m_top3RankLabelScale;
                    m_headerSprite.spriteName = m_top3HeaderSpriteName;
                    m_starSprite.spriteName = m_goldenStarSpriteName;
                }
                else if (value == 2 || value == 3) {
                    m_starSprite.enabled = true;
                    _rankLabelTransform.localPosition = m_top3RankLabelPos;
                    _rankLabelTransform.localScale = m_top3RankLabelScale;
                    m_headerSprite.spriteName = m_top3HeaderSpriteName;
                    m_starSprite.spriteName = m_blueStarSpriteName;
                }
                else {
                    // This branch covers ranks of 4 and up, and also 0 and negatives. The star
                    // sprite name is left as it was, because the star is just disabled.
                    m_starSprite.enabled = false;
                    _rankLabelTransform.localPosition = m_normalRankLabelPos;
                    _rankLabelTransform.localScale = m_normalRankLabelScale;
                    m_headerSprite.spriteName = m_normalHeaderSpriteName;

                }
            }
        }

        void OnValidate() {
            if (m_rankLabel != null) {
                _rankLabelTransform = m_rankLabel.transform;
            }
            else {
                _rankLabelTransform = null;
            }
        }
    }

}
