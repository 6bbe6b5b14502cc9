/*
 * Shows the time left until the leaderboard scores reset. The countdown is built on the AWS
 * service from the factory. The label reads "Loading..." until the countdown reports ready, and
 * after that it is rewritten every frame.
 */
using System;
using UnityEngine;
using Fenrivel.AWS;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Friend {
    public class FriendLeaderboardResetCountDownHUD : MonoBehaviour {
        public UILabel m_countDownLabel;

        private bool _isInitialized;
        private ResetScoreCountDown _countDown;

        void Awake() {
            AWSElasticBeanStalk awsEBS = ApplicationFactory.GetAWSElasticBeanStalk();
            _countDown = new ResetScoreCountDown(awsEBS);
            m_countDownLabel.text = "Loading...";
        }

        void Update() {
            if (_countDown == null || _countDown.m_isReady == false) {
                return;
            }

            TimeSpan remainTime = _countDown.m_timeTillReset;
            // 2 days, 3 hours, 4 minutes and 5 seconds becomes "2 Days 03:04:05"; the day count is
            // not padded.
            m_countDownLabel.text = string.Format("{0} Days {1:00}:{2:00}:{3:00}", 
                                                    remainTime.Days, 
                                                    remainTime.Hours,
                                                    remainTime.Minutes,
                                                    remainTime.Seconds);
        }
    }
}
