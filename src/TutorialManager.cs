/*
 * Tracks whether the tilt and HUD tutorials still need to play, one flag per input type, and
 * switches the level into tutorial mode. Instances come only from Deserialize, which starts both
 * flags true and replaces each with the profile's m_playTutorial when its key is present.
 * Initialize must then run, because m_isPlayingTutorial reads _inputSetting. While a tutorial
 * plays, difficulty updates are off and the level constructor starts with the tutorial. The
 * success event clears both flags and restores both settings, and Serialize writes the flags under
 * the same keys.
 */
using Fenrivel.Events;
using Fenrivel.Events.Trigger;
using Fenrivel.Factory;
using Fenrivel.Items;
using Fenrivel.Level;
using Fenrivel.Setting;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Fenrivel
{
    public class TutorialManager
    {
        private const string TUTORIAL_TILT_SERIALIZE_KEY = "PlayTutorialTilt";
        private const string TUTORIAL_HUD_SERIALIZE_KEY = "PlayTutorialHUD";

        private TutorialManager()
        {
            _playTutorialTilt = true;
            _playTutorialHUD = true;
        }

        /// <summary>
        /// Only the flag for the current input type counts. For example, with the tilt flag
        /// cleared, the HUD flag set and tilting input, this is false.
        /// </summary>
        public bool m_isPlayingTutorial { get { return (_playTutorialTilt && _inputSetting.m_inputType == EInputType.TILTING) || (_playTutorialHUD && _inputSetting.m_inputType == EInputType.HUD); } }

        public ETutorialType m_playingTutorialType
        {
            get
            {
                // Any input type other than HUD or TILTING, or a finished tutorial, yields NONE.
                if (m_isPlayingTutorial)
                {
                    if (_inputSetting.m_inputType == EInputType.HUD)
                    {
                        return ETutorialType.HUD;
                    }
                    else if (_inputSetting.m_inputType == EInputType.TILTING)
                    {
                        return ETutorialType.TILT;
                    }
                }
                return ETutorialType.NONE;
            }
        }

        public void Initialize(IGameDifficultyInfo iGameDifficultyInfo, LevelConstructor levelConstructor, EventMonoBehavior parentEventMonoBehaviour,
            InputSetting inputSetting, bool tutorialDisable)
        {
            // Runs once only. The checkpoint list is created here, before the event callbacks that
            // use it are registered.
            if (!_isInitialize)
            {
                _registeredCheckPoints = new List<TriggerCheckPointEvent.ECheckPointName>();
                _isInitialize = true;
                _iGameDifficultyInfo = iGameDifficultyInfo;
                _levelConstructor = levelConstructor;
                parentEventMonoBehaviour.RegisterCallBackForEvent(OnTutorialSuccessful, EMTBEventType.TURTORIAL_SUCCESSFUL);
                parentEventMonoBehaviour.RegisterCallBackForIntEvent(OnCheckPointStart, EMTBEventType.CHECK_POINT_START);
                _inputSetting = inputSetting;

                if (tutorialDisable)
                {
                    // Clearing both flags here also means a later Serialize stores false for both.
                    _playTutorialHUD = false;
                    _playTutorialTilt = false;
                }

                if (m_isPlayingTutorial)
                {
                    StartTutorial();
                }
            }
        }
        public void SetTutorialTricks(Trick.ETrick[] tutorialTricks)
        {
            // The cursor restarts at 0 whenever a new array is set.
            _tutorialTrickIndex = 0;
            _tutorialTricks = tutorialTricks;
        }

        public Trick.ETrick GetNextTutorialTrick()
        {
            // Cycles through the array; with three tricks, calls return indexes 0, 1, 2, 0 and so
            // on. The array must be set and non-empty first, or indexing fails.
            if (_tutorialTrickIndex >= _tutorialTricks.Length)
            {
                _tutorialTrickIndex = 0;
            }
            return _tutorialTricks[_tutorialTrickIndex++];
        }

        private void OnCheckPointStart(int checkPointInt)
        {
            var checkPointName = (TriggerCheckPointEvent.ECheckPointName)checkPointInt;
            // Each checkpoint is sent to analytics once per manager instance; repeated starts of
            // the same checkpoint are ignored.
            if (!_registeredCheckPoints.Contains(checkPointName))
            {
                _registeredCheckPoints.Add(checkPointName);
                GA.API.Design.NewEvent("Tutorial:" + checkPointName.ToString());
            }
        }

        private void StartTutorial()
        {
            // Repeats the check so the difficulty switch and level setup happen only while a
            // tutorial is due.
            if (m_isPlayingTutorial)
            {
                _iGameDifficultyInfo.m_enableUpdateDifficultyInfo = false;
                _levelConstructor.SetStartWithTutorial();
            }
        }

        public static void Deserialize(Dictionary<string, object> serializeDictionary, out TutorialManager tutorialManager)
        {
            var playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            tutorialManager = new TutorialManager();
            // Only the key's presence is checked; the stored value is ignored and the profile's
            // m_playTutorial is used. A null dictionary leaves both flags true.
            if (serializeDictionary != null && serializeDictionary.ContainsKey(TUTORIAL_TILT_SERIALIZE_KEY))
            {
                tutorialManager._playTutorialTilt = playerProfile.m_playTutorial;
            }

            if (serializeDictionary != null && serializeDictionary.ContainsKey(TUTORIAL_HUD_SERIALIZE_KEY))
            {
                tutorialManager._playTutorialHUD = playerProfile.m_playTutorial;
            }
        }

        public static void Serialize(TutorialManager tutorialManager, Dictionary<string, object> serializeDictionary)
        {
            // Dictionary.Add throws if a key already exists, so the dictionary must not hold these
            // keys yet.
            serializeDictionary.Add(TUTORIAL_TILT_SERIALIZE_KEY, tutorialManager._playTutorialTilt);
            serializeDictionary.Add(TUTORIAL_HUD_SERIALIZE_KEY, tutorialManager._playTutorialHUD);
        }

        private void OnTutorialSuccessful()
        {
            // Both flags are cleared whichever input type was used, so finishing one tutorial also
            // skips the other.
            _iGameDifficultyInfo.m_enableUpdateDifficultyInfo = true;
            if (_playTutorialTilt)
            {
                _playTutorialTilt = false;
            }
            if (_playTutorialHUD)
            {
                _playTutorialHUD = false;
            }
            _levelConstructor.UnsetStartWithTutorial();
        }

        private LevelConstructor _levelConstructor;
        private bool _playTutorialTilt;
        private bool _playTutorialHUD;
        private IGameDifficultyInfo _iGameDifficultyInfo;
        private InputSetting _inputSetting;
        private bool _isInitialize;
        private List<TriggerCheckPointEvent.ECheckPointName> _registeredCheckPoints;
        private Trick.ETrick[] _tutorialTricks;
        /// <summary>
        /// Index of the next trick to return; GetNextTutorialTrick wraps it back to 0 at the
        /// array's end.
        /// </summary>
        private int _tutorialTrickIndex;
    }
}
