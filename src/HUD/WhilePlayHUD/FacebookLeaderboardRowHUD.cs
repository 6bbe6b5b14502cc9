/*
 * Fills one leaderboard row with a profile picture, score, rank and a name shortened to fit
 * m_max_name_length.
 */
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
	public class FacebookLeaderboardRowHUD : MonoBehaviour 
	{
		public UITexture m_profilePicutre;
		public UILabel m_rankLabel;
		public UILabel m_nameLabel;
		public UILabel m_scoreLabel;

		public int m_max_name_length = 10;

		public void SetHUDInfo(Texture2D profilePicture, int score, int rank, string name)
		{  
			m_profilePicutre.mainTexture = profilePicture;
			m_scoreLabel.text = score.ToString();
			m_rankLabel.text = rank.ToString();

            // Round-tripping through .NET's ASCII encoding replaces characters outside ASCII with
            // '?', so the label only gets ASCII text.
            string textEncoded = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(name));

            if (name.Length < m_max_name_length)
            {
                m_nameLabel.text = textEncoded;
            }
            else
            {
                // Names at or over the limit keep limit-3 characters, trimmed, plus "..."; with 10
                // that is at most 7 characters and the dots.
                m_nameLabel.text = textEncoded.Substring(0, m_max_name_length - 3).Trim() + "...";
            }
		}
	}
}
