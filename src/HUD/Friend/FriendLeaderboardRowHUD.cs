/*
 * One leaderboard row. Each property reads from and writes to its UI widget. A missing widget
 * makes the setter do nothing and the getter return a default. Rank is handed on to the row-head
 * component.
 */
using UnityEngine;

namespace Fenrivel.HUD.Friend {
    public class FriendLeaderboardRowHUD : MonoBehaviour {
        public UILabel m_nameLabel;
        public UILabel m_scoreLabel;
        public UITexture m_profilePictureUI;
        public FriendLeaderboardRowHeadHUD m_rowHeadHUD;
        public readonly int MAX_NAME_LENGTH = 10;
        public int m_rank {
            get {
                if (m_rowHeadHUD != null) {
                    return m_rowHeadHUD.m_rank;
                }

                // This returns 0 when there is no head component, while the head's own getter
                // returns -1 for an unreadable label.
                return 0;
            }
            set {
                if (m_rowHeadHUD != null) {
                    m_rowHeadHUD.m_rank = value;
                }
            }
        }

        public int m_score {
            get {
                int scoreVal;
                // The score is parsed back from the label text, so it returns 0 when the label is
                // missing or the text is not a number.
                if (m_scoreLabel != null && int.TryParse(m_scoreLabel.text, out scoreVal)) {
                    return scoreVal;
                }
                return 0;
            }
            set {
                if (m_scoreLabel != null) {
                    m_scoreLabel.text = value.ToString();
                }
            }
        }

        public string m_name {
            get {
                if (m_nameLabel != null) {
                    return m_nameLabel.text;
                }
                return string.Empty;
            }
            set {
                
                if (m_nameLabel != null) {
                    // Names up to 10 characters are kept. Longer names keep their first 7
                    // characters, trimmed, plus "...". For example, "Christopher" becomes
                    // "Christo..." and "Alexis Smith" becomes "Alexis...".
                    if (value.Length <= MAX_NAME_LENGTH){
                        m_nameLabel.text = value;    
                    }
                    else{
                        m_nameLabel.text = value.Substring(0, MAX_NAME_LENGTH - 3).Trim() + "...";
                    }
                }
            }
        }

        public Texture m_profilePicture {
            get {
                if (m_profilePictureUI != null) {
                    return m_profilePictureUI.mainTexture;
                }
                return null;
            }
            set {
                if (m_profilePictureUI != null) {
                    m_profilePictureUI.mainTexture = value;
                }
            }
        }
    }
}
