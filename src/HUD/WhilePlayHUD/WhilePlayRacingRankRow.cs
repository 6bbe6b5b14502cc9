/*
 * One leaderboard row in the race HUD, pairing a profile picture with a score. m_score caches the
 * integer and writes its text to the label, while m_profilePicture reads and writes the
 * UITexture's main texture and does nothing when there is no UITexture.
 */
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class WhilePlayRacingRankRow : MonoBehaviour
    {
        public UITexture m_uiProfilePicture;
        public UILabel m_scoreLabel;

        private int _cachScore;

        public Texture2D m_profilePicture
        {
            get { return m_uiProfilePicture == null ? null : m_uiProfilePicture.mainTexture as Texture2D; }
            set
            {
                if (m_uiProfilePicture != null)
                {
                    m_uiProfilePicture.mainTexture = value;
                }
            }
        }

        public int m_score
        {
            get { return _cachScore; }
            set
            {
                _cachScore = value;
                m_scoreLabel.text = value.ToString();
            }
        }
    }
}
