/*
 * Queues and shows one popup for each gesture pattern that a level-up newly unlocked, driven by an
 * Update call each frame. After the first one-second delay, a fresh level-up flag on the profile
 * makes Update compare the unlock lists of the previous and current level, queue the differences
 * and clear the flag. Later calls show the head of the queue when no loading screen or other popup
 * is active, waiting three seconds between popups. Once nothing is pending, the static flag is set
 * and Update does nothing until a new instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrivel.HUD.Loading;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.Trick;
using Fenrivel.Audio;

namespace Fenrivel.HUD.ContentNoticeHUD
{
    public class ContentNotice
    {
        private PopupManager                        _popupManager;
        private LoadingSceneHUD                     _loadingSceneHUD;
        private BikePlayer.Profile.PlayerProfile    _playerProfile;
        /// <summary>
        /// Static, so it is shared by all instances and reset by each constructor; once it is true,
        /// every instance's Update skips all work.
        /// </summary>
        private static bool                         _alreadyShowNotice = false;
        /// <summary>
        /// Seconds left to wait before Update acts. It counts down by frame time, starts at one
        /// second and is reset to three after each popup.
        /// </summary>
        private float                               _delayLeft = 1.0f;
        List<GesturePattern>                        _pendingNewUnlockedGesturePattern = new List<GesturePattern>();

        public ContentNotice(PopupManager popupManager, LoadingSceneHUD loadingSceneHUD)
        {
            _alreadyShowNotice = false;
            _popupManager = popupManager;
            _loadingSceneHUD = loadingSceneHUD;
            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
        }

        public void Update()
        {
            // Anything that need delay
            float sec = UnityEngine.Time.deltaTime;
            if (_delayLeft > 0)
            {
                _delayLeft -= sec;
                return;
            }

            if (_alreadyShowNotice != true)
            {
                if (_playerProfile.m_newLeveledUp == true)
                {
                    // Assumes a level-up raises the level by exactly one; for example, current
                    // level 5 compares the unlock lists of levels 4 and 5.
                    int oldLevel = _playerProfile.m_currentLevel - 1;

                    List<GesturePattern> oldUnlockList;
                    List<GesturePattern> newUnlockList;

                    TrickDataManager trickDataMgr = ApplicationFactory.GetTrickDataManager();

                    trickDataMgr.GetUnlockTricksAtLevel(oldLevel, out oldUnlockList);
                    trickDataMgr.GetUnlockTricksAtLevel(_playerProfile.m_currentLevel, out newUnlockList);

                    GesturePattern newUnlockGesturePattern = null;
                    // Every pattern in the new list that is missing from the old one is queued, so
                    // if several tricks unlock at the same level each gets its own popup.
                    if (newUnlockList.Count > oldUnlockList.Count)
                    {
                        for (int i = 0; i < newUnlockList.Count; ++i)
                        {
                            if (oldUnlockList.Contains(newUnlockList[i]) == false)
                            {
                                newUnlockGesturePattern = newUnlockList[i];
                                _pendingNewUnlockedGesturePattern.Add(newUnlockGesturePattern);
                            }
                        }
                    }

                    // Clearing the flag here means the next Update goes on to the pending-queue
                    // branch, or marks the notice done if nothing was queued.
                    _playerProfile.m_newLeveledUp = false;
                }
                else if (_pendingNewUnlockedGesturePattern.Count > 0)
                {
                    if (_loadingSceneHUD == null || _loadingSceneHUD.m_isLoading == false)
                    {
                        if (_popupManager.IsShowAnyPopup() == false && _alreadyShowNotice == false)
                        {
                            GesturePattern gesturePattern = _pendingNewUnlockedGesturePattern[0];
                            string trickName = GameLocalizationManager.GetTranslateText(gesturePattern.name);

                            UnityEngine.Debug.Log(" Name = " + gesturePattern.name + "   Localized = " + GameLocalizationManager.GetTranslateText(gesturePattern.name));


                            _popupManager.ShowPopup(typeof(TrickGetPopUp), trickName, 2.0f, _pendingNewUnlockedGesturePattern[0]);

                            _pendingNewUnlockedGesturePattern.RemoveAt(0);

                            _delayLeft = 3.0f;

                        }
                    }
                }
                else
                {
                    _alreadyShowNotice = true;
                }
            }
        }
    }
}
