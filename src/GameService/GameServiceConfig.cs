/*
 * Stores the leaderboard ids for Google and Apple as an asset filled in the inspector and exposes
 * them read-only. GameServiceManager reads the Google id when it submits scores.
 */
using UnityEngine;

namespace Fenrivel.GameService
{
    public class GameServiceConfig : ScriptableObject
    {
        [SerializeField]
        private string _googleLeaderBoardID = string.Empty;

        [SerializeField]
        private string _appleLeaderBoardID = string.Empty;

        public string m_appleLeaderBoardID
        {
            get
            {
                return _appleLeaderBoardID;
            }
        }

        public string m_googleLeaderBoardID
        {
            get
            {
                return _googleLeaderBoardID;
            }
        }

    }
}
