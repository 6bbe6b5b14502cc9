/*
 * Keeps the best score in PlayerPrefs next to a check code derived from the device identifier and
 * the score. A read returns the score only when both keys exist and the stored code matches,
 * otherwise 0. The constructor snapshots the high score, and SetLocalHighScore moves the previous
 * best into that snapshot when it writes a higher score.
 */
using System;
using UnityEngine;
namespace Fenrivel
{
    public class LocalScore
    {
        private const string LOCAL_SCORE_KEY = "localScore";
        private const string LOCAL_SCORE_SECURITY_KEY = "localScoreSecurity";

        private int _oldHighScore;
        public LocalScore()
        {
            // Read once at construction; GetOldLocalHighScore returns this until a higher score is
            // set.
            _oldHighScore = GetLocalHighScore();
        }

        public int GetLocalHighScore()
        {
            if (PlayerPrefs.HasKey(LOCAL_SCORE_KEY) && PlayerPrefs.HasKey(LOCAL_SCORE_SECURITY_KEY))
            {
                int score = PlayerPrefs.GetInt(LOCAL_SCORE_KEY);
                int scoreSecurity = PlayerPrefs.GetInt(LOCAL_SCORE_SECURITY_KEY);

                int correctScoreSecurityCode = GetScoreSecurityCode(score);
                // A code that doesn't match the stored score is treated like no save at all,
                // giving 0.
                if (scoreSecurity == correctScoreSecurityCode)
                {
                    return score;
                }
            }
            return 0;
        }

        public int GetOldLocalHighScore()
        {
            return _oldHighScore;
        }

        public void SetLocalHighScore(int score)
        {
            int curLocalHighScore = GetLocalHighScore();
            // Only a strictly higher score is written. For example, with 500 stored, 700 sets the
            // old score to 500 and stores 700 with its code, while 500 or 300 change nothing.
            if (score > curLocalHighScore)
            {
                _oldHighScore = curLocalHighScore;

                PlayerPrefs.SetInt(LOCAL_SCORE_KEY, score);
                PlayerPrefs.SetInt(LOCAL_SCORE_SECURITY_KEY, GetScoreSecurityCode(score));
            }
        }

        /// <summary>
        /// The seed is hashed by its characters, not by string.GetHashCode, which differs from one
        /// process to the next, so a code saved by one start still matches at the next.
        /// </summary>
        private int GetScoreSecurityCode(int score)
        {
            // The score is appended as its decimal text, so the device identifier with 700 and
            // with 7000 gives different seeds.
            string seed = SystemInfo.deviceUniqueIdentifier + score;
            int hash = 0;
            foreach (char c in seed)
                hash = unchecked(hash * 31 + c);
            System.Random seedRandom = new System.Random(hash);
            // A System.Random seeded with the same value yields the same first Next, so a given
            // device and score always give the same code.
            return seedRandom.Next();
        }
    }
}
