/*
 * Plays all player-side audio, driven by game events and by the player's state each frame. Start
 * registers the event callbacks, finds the music and riding sources among the child AudioSources,
 * and clones one prefab into four pools plus a separate looping effect source. It then applies the
 * audio settings and subscribes to their changes. One-shot sounds take an idle source from a
 * pool's unused list, or else restart a busy source that already holds the same clip, and park it
 * in that pool's using list; Update moves finished sources back each frame. The single riding
 * source is shared by the surface loop and the jump, land and skid one-shots, and a small state
 * machine in Update decides when the loop may start again.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Factory;
using Fenrivel.Events;
using Fenrivel.Level;
using Fenrivel.Setting;

namespace Fenrivel.Audios
{
    /// <summary>
    /// Every handler and setting callback reads sources assigned in Start, so both named child
    /// sources must exist; if either is missing, the first setting update in Start already throws.
    /// </summary>
    public class PlayerAudioManager : EventMonoBehavior
    {
        /// <summary>
        /// IDLE waits for grounded speed, RIDING keeps the loop matched to the surface, and
        /// DURING_TRICK holds silent. Any other state waits for the riding source to finish its
        /// one-shot, then falls back to IDLE.
        /// </summary>
        enum ERidingSoundState
        {
            IDLE,
            DURING_TRICK,
            RIDING,
            SKIDING,
            JUMPING,
            LANDING,
            CRASHING,

        }

        /// <summary>
        /// Cloned once for each pooled source and once for the effect source. A clone without an
        /// AudioSource is left out of its pool, so that pool ends up smaller.
        /// </summary>
        public GameObject m_soundSourcePrefab;
        public AudioClip m_coinCollectedClip;
        public AudioClip m_musicClip;
        public AudioClip m_winClip;
        public AudioClip m_gameOverClip;
        public AudioClip m_bikeCrashedClip;
        public AudioClip m_bikeTurningClip;
        public AudioClip m_bikeDropClip;
        public AudioClip m_bikeRidingDirtClip;
        public AudioClip m_bikeTakeOffClip;
        public AudioClip m_bikeRidingGrassClip;
        public AudioClip m_bikeRidingWoodClip;
        public AudioClip m_bikeTurningWoodClip;
        public AudioClip m_trickStartClip;
        public AudioClip m_trickActivatedClip;
        public AudioClip m_trickTargetHitClip;
        public AudioClip m_trickInputSuccessClip;
        /// <summary>
        /// One clip is picked at random per success. An empty array plays nothing.
        /// </summary>
        public AudioClip[] m_trickSuccessClips;

        public AudioClip m_trickFailedClip;
        public AudioClip m_invicibleSmashedClip;
        public AudioClip m_invincibleClip;
        public AudioClip m_magnetEffectClip;
        public AudioClip m_countdownBeepClip;
        public AudioClip m_countdownGoClip;
        public AudioClip m_energyRegenClip;
        public AudioClip m_scoreItemClip;

        /// <summary>
        /// Scales the sound-effect volume for the coin and score-item pools only; with an effect
        /// volume of 0.8 these play at 0.8 * 0.5 = 0.4.
        /// </summary>
        [SerializeField]
        private float _coinVolumeRatio = 0.5f;


        /// <summary>
        /// Must hold at least one clip, because PlayBikeCrashedSound indexes it at random without
        /// checking the length.
        /// </summary>
        public AudioClip[] m_maleHurtClips;

        /// <summary>
        /// Read every frame for grounded state, speed and the current surface.
        /// </summary>
        public Player m_player;
        /// <summary>
        /// While its m_isPausing flag is set, Update returns at once.
        /// </summary>
        public GameManager m_gameInformaiton;

        private AudioSource _gameMusicAudioSource;
        /// <summary>
        /// Shared by the looping surface sound and the non-looping jump, land and skid clips;
        /// whichever was started last replaces the other.
        /// </summary>
        private AudioSource _bikeRidingAudioSource;

        /// <summary>
        /// Each pool is a pair of lists, and every pooled source sits in exactly one of the two.
        /// "using" holds sources handed out by a Play helper, and UpdatePool or OnGameReset moves
        /// them back to "unused".
        /// </summary>
        private List<AudioSource> _usingItemScoreAudioSourcePool;
        private List<AudioSource> _unusedItemScoreAudioSourcePool;

        private List<AudioSource> _usingCoinAudioSourcePool;
        private List<AudioSource> _unusedCoinAudioSourcePool;

        private List<AudioSource> _usingUIAudioSourcePool;
        private List<AudioSource> _unusedUIAudioSourcePool;

        private List<AudioSource> _usingGeneralAudioSourcePool;
        private List<AudioSource> _unusedGeneralAudioSourcePool;

        /// <summary>
        /// A single looping source shared by the magnet and invincible effects, so turning one on
        /// replaces the other.
        /// </summary>
        private AudioSource _gameEffectAudioSource;

        /// <summary>
        /// Counts coins collected in the current chain and raises the pitch of the next one. It is
        /// reset to 0 once _coinCollectedLastExpireTime runs out.
        /// </summary>
        private int _coinCollectedConnectedCount;
        /// <summary>
        /// Seconds left in the current coin chain. It is refilled to COIN_EXPIRE_TIME on every coin
        /// and counted down in Update.
        /// </summary>
        private float _coinCollectedLastExpireTime;

        /// <summary>
        /// The player's speed must be strictly greater than this, while grounded, before the riding
        /// loop starts.
        /// </summary>
        private const float START_SPEED_FOR_RIDING_SOUND = 2.0f;

        /// <summary>
        /// Size of both the item-score pool and the coin pool.
        /// </summary>
        private const int AUDIO_SOURCE_POOL_NUMBER = 4;

        private const int UI_AUDIO_SOURCE_POOL_NUMBER = 4;
        private const int GENERAL_AUDIO_SOURCE_POOL_NUMBER = 4;

        /// <summary>
        /// Coins collected less than 0.25 s apart keep the chain, and its rising pitch, going.
        /// </summary>
        private const float COIN_EXPIRE_TIME = 0.25f;

        /// <summary>
        /// Pitch is 0.8 + count * 0.0125: the first coin plays at 0.8, the fifth at 0.85 and the
        /// seventeenth at 1.0. The code sets no upper cap while the chain lasts.
        /// </summary>
        private const float COIN_PITCH_INCREMENT = 0.0125f;

        /// <summary>
        /// Volumes are read from here at each play, and its change events keep the sources in step.
        /// </summary>
        private MTBAudioSettingContainer _audioSetting;

        /// <summary>
        /// The surface the riding clip was last chosen for. NONE forces the next UpdateSoundSurface
        /// call to see a change.
        /// </summary>
        private ColliderInfo.ESurfaceType _currentSurfaceForSound;

        /// <summary>
        /// State of the riding-sound machine run in Update; the jump, land, skid, trick and pause
        /// handlers also set it.
        /// </summary>
        private ERidingSoundState _ridingSoundState;

        // Use this for initialization
        void Start()
        {

            // Starting from NONE makes the first grounded ride pick a clip.
            _currentSurfaceForSound = ColliderInfo.ESurfaceType.NONE;

            // The lists must exist before the settings are applied below, because the mute and
            // volume updates walk every list.
            _usingItemScoreAudioSourcePool = new List<AudioSource>();
            _unusedItemScoreAudioSourcePool = new List<AudioSource>();

            _usingUIAudioSourcePool = new List<AudioSource>();
            _unusedUIAudioSourcePool = new List<AudioSource>();

            _usingGeneralAudioSourcePool = new List<AudioSource>();
            _unusedGeneralAudioSourcePool = new List<AudioSource>();

            _usingCoinAudioSourcePool = new List<AudioSource>();
            _unusedCoinAudioSourcePool = new List<AudioSource>();

            InitializeEventClient();
            RegisterCallBackForIntEvent(PlayCoinCollectedSound, EMTBEventType.COIN_COLLECTED);
            RegisterCallBackForEvent(PlayScoreItemCollectedSound, EMTBEventType.SCORE_COLLECTED);

            RegisterCallBackForEvent(OnGamePaused, EMTBEventType.GAME_PAUSE);
            RegisterCallBackForEvent(OnGameResumed, EMTBEventType.GAME_RESUME_FROM_PAUSE);

            // Death and hurt both play the crash clip plus a random hurt clip.
            RegisterCallBackForEvent(PlayBikeCrashedSound, EMTBEventType.BIKE_DEAD);
            RegisterCallBackForEvent(PlayBikeCrashedSound, EMTBEventType.PLAYER_HURT);
            // The skid sound plays when a turning event succeeds.
            RegisterCallBackForEvent(OnBikeSkidSound, EMTBEventType.BIKE_TURNING_EVENT_SUCCESS);
            RegisterCallBackForEvent(OnBikeLandSound, EMTBEventType.BIKE_LAND);
            RegisterCallBackForEvent(OnBikeJump, EMTBEventType.JUMP);

            RegisterCallBackForEvent(OnTrickStart, EMTBEventType.BEGIN_TRICK_EVENT);
            RegisterCallBackForEvent(OnTrickActivated, EMTBEventType.TRICK_INPUT_ACTIVATED);
            RegisterCallBackForEvent(OnTrickTargetHit, EMTBEventType.TRICK_INPUT_TARGET_HIT);

            RegisterCallBackForEvent(OnGameReset, EMTBEventType.GAME_RESET);
            RegisterCallBackForEvent(OnTrickFailed, EMTBEventType.TRICK_EVENT_FAILED);

            RegisterCallBackForEvent(OnTutorialSuccess, EMTBEventType.TURTORIAL_SUCCESSFUL);

            RegisterCallBackForEvent(OnGameOver, EMTBEventType.GAME_CONTINUE_TIMEOUT);

            RegisterCallBackForEvent(OnMagnetEffectOn, EMTBEventType.MAGNET_EFFECT_ON);
            RegisterCallBackForEvent(OnMagnetEffectOff, EMTBEventType.MAGNET_EFFECT_OFF);
            RegisterCallBackForEvent(OnInvincibleEffectOn, EMTBEventType.INVINCIBLE_EFFECT_ON);
            RegisterCallBackForEvent(OnInvincibleEffectOff, EMTBEventType.INVINCIBLE_EFFECT_OFF);
            RegisterCallBackForEvent(OnRegenEnergy, EMTBEventType.ENERGY_REGEN_EFFECT);
            RegisterCallBackForEvent(OnTrickInputSuccess, EMTBEventType.TRICK_INPUT_SUCESS);
            RegisterCallBackForVector3fEvent(OnInvincibleSmashed, EMTBEventType.GENERATE_ITEMS_ON_SMASHED);

            // The int argument picks beep or "go"; the PLAY_TRICK argument is not used by its
            // handler.
            RegisterCallBackForIntEvent(OnCountDownBeep, EMTBEventType.PLAY_COUNT_DOWN_BEEP);
            RegisterCallBackForIntEvent(OnPlayTrickSuccess, EMTBEventType.PLAY_TRICK);

            _ridingSoundState = ERidingSoundState.IDLE;


            // This runs before the pools are built, so only sources already under this object are
            // matched, and only by GameObject name. Sources with other names are ignored.
            Component[] allAudioSource = GetComponentsInChildren(typeof(AudioSource));

            foreach (AudioSource audioSource in allAudioSource)
            {
                switch (audioSource.name)
                {
                    // Music starts as soon as its source is found.
                    case "MusicAudioSource":
                        _gameMusicAudioSource = audioSource;
                        _gameMusicAudioSource.clip = m_musicClip;
                        PlayMusic();
                        break;
                    case "BikeRidingSource":
                        _bikeRidingAudioSource = audioSource;
                        // Dirt is the default clip until a surface is known.
                        _bikeRidingAudioSource.clip = m_bikeRidingDirtClip;
                        break;
                }
            }

            // The four loops below are identical except for the target list. Each clone is
            // parented to this transform.
            for (int i = 0; i < AUDIO_SOURCE_POOL_NUMBER; ++i)
            {
                GameObject soundSourceObject = Instantiate(m_soundSourcePrefab) as GameObject;
                soundSourceObject.transform.parent = transform;
                AudioSource soundSource = soundSourceObject.GetComponent(typeof(AudioSource)) as AudioSource;
                if (soundSource)
                {
                    _unusedItemScoreAudioSourcePool.Add(soundSource);
                }
            }


            for (int i = 0; i < AUDIO_SOURCE_POOL_NUMBER; ++i)
            {
                GameObject soundSourceObject = Instantiate(m_soundSourcePrefab) as GameObject;
                soundSourceObject.transform.parent = transform;
                AudioSource soundSource = soundSourceObject.GetComponent(typeof(AudioSource)) as AudioSource;
                if (soundSource)
                {
                    _unusedCoinAudioSourcePool.Add(soundSource);
                }
            }

            for (int i = 0; i < UI_AUDIO_SOURCE_POOL_NUMBER; ++i)
            {
                GameObject soundSourceObject = Instantiate(m_soundSourcePrefab) as GameObject;
                soundSourceObject.transform.parent = transform;
                AudioSource soundSource = soundSourceObject.GetComponent(typeof(AudioSource)) as AudioSource;
                if (soundSource)
                {
                    _unusedUIAudioSourcePool.Add(soundSource);
                }
            }

            for (int i = 0; i < GENERAL_AUDIO_SOURCE_POOL_NUMBER; ++i)
            {
                GameObject soundSourceObject = Instantiate(m_soundSourcePrefab) as GameObject;
                soundSourceObject.transform.parent = transform;
                AudioSource soundSource = soundSourceObject.GetComponent(typeof(AudioSource)) as AudioSource;
                if (soundSource)
                {
                    _unusedGeneralAudioSourcePool.Add(soundSource);
                }
            }

            // Unlike the pooled clones, this one is not parented to this transform and is never
            // added to a pool.
            GameObject effectObject = Instantiate(m_soundSourcePrefab) as GameObject;
            _gameEffectAudioSource = effectObject.GetComponent(typeof(AudioSource)) as AudioSource;

            // Fetched after every pool exists, since the update calls below touch every list and
            // the effect source.
            _audioSetting = ApplicationFactory.GetAudioSetting();

            // The current values are applied once here; the subscriptions that follow apply later
            // changes as they happen.
            UpdateMusicVolume(_audioSetting.m_musicVolume);
            UpdateSoundEffectVolume(_audioSetting.m_soundEffectVolume);
            UpdateMuteSoundEffect(_audioSetting.m_muteSoundEffect);
            UpdateMuteMusic(_audioSetting.m_muteMusic);

            _audioSetting.me_onMusicVolumeChange += UpdateMusicVolume;
            _audioSetting.me_onSoundEffectVolumeChange += UpdateSoundEffectVolume;
            _audioSetting.me_onMuteMusicChange += UpdateMuteMusic;
            _audioSetting.me_onMuteSoundEffectChange += UpdateMuteSoundEffect;
        }

        /// <summary>
        /// Music is muted separately from the sound effects.
        /// </summary>
        void UpdateMuteMusic(bool mute)
        {
            _gameMusicAudioSource.mute = mute;
        }

        /// <summary>
        /// Both lists of a pair are muted, so a source keeps the right mute state as it moves
        /// between them.
        /// </summary>
        void MuteSoundEffectPool(List<AudioSource> pool, bool mute)

        {
            for (int i = 0; i < pool.Count; ++i)
            {
                pool[i].mute = mute;
            }
        }

        /// <summary>
        /// Covers every effect source: the riding source, all eight pool lists and the effect
        /// source.
        /// </summary>
        void UpdateMuteSoundEffect(bool mute)
        {
            _bikeRidingAudioSource.mute = mute;

            MuteSoundEffectPool(_usingItemScoreAudioSourcePool, mute);
            MuteSoundEffectPool(_unusedItemScoreAudioSourcePool, mute);

            MuteSoundEffectPool(_usingCoinAudioSourcePool, mute);
            MuteSoundEffectPool(_unusedCoinAudioSourcePool, mute);

            MuteSoundEffectPool(_usingUIAudioSourcePool, mute);
            MuteSoundEffectPool(_unusedUIAudioSourcePool, mute);

            MuteSoundEffectPool(_usingGeneralAudioSourcePool, mute);
            MuteSoundEffectPool(_unusedGeneralAudioSourcePool, mute);

            _gameEffectAudioSource.mute = mute;
           
        }

        void UpdateMusicVolume(float musicVolume)
        {
            _gameMusicAudioSource.volume = musicVolume;
        
        }

        void UpdateSoundEffectVolumePool(List<AudioSource> pool, float soundEffectVolume)

        {
            for (int i = 0; i < pool.Count; ++ i)
            {
                pool[i].volume = soundEffectVolume;
            }
        }

        /// <summary>
        /// The coin and score-item pools get the scaled volume; the UI, general, riding and effect
        /// sources get the full value. The Play helpers set the same values again on each play.
        /// </summary>
        void UpdateSoundEffectVolume(float soundEffectVolume)
        {
            _bikeRidingAudioSource.volume = soundEffectVolume;

            UpdateSoundEffectVolumePool(_usingItemScoreAudioSourcePool, soundEffectVolume * _coinVolumeRatio);
            UpdateSoundEffectVolumePool(_unusedItemScoreAudioSourcePool, soundEffectVolume * _coinVolumeRatio);

            UpdateSoundEffectVolumePool(_usingCoinAudioSourcePool, soundEffectVolume * _coinVolumeRatio);
            UpdateSoundEffectVolumePool(_unusedCoinAudioSourcePool, soundEffectVolume * _coinVolumeRatio);

            UpdateSoundEffectVolumePool(_unusedUIAudioSourcePool, soundEffectVolume);
            UpdateSoundEffectVolumePool(_usingUIAudioSourcePool, soundEffectVolume);

            UpdateSoundEffectVolumePool(_unusedGeneralAudioSourcePool, soundEffectVolume);
            UpdateSoundEffectVolumePool(_usingGeneralAudioSourcePool, soundEffectVolume);

            _gameEffectAudioSource.volume = soundEffectVolume;
        }

        /// <summary>
        /// Removes the four setting handlers added in Start. The null check covers destruction
        /// before Start ran.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (_audioSetting != null)
            {

                _audioSetting.me_onMusicVolumeChange -= UpdateMusicVolume;
                _audioSetting.me_onSoundEffectVolumeChange -= UpdateSoundEffectVolume;
                _audioSetting.me_onMuteMusicChange -= UpdateMuteMusic;
                _audioSetting.me_onMuteSoundEffectChange -= UpdateMuteSoundEffect;
            }
        }

        /// <summary>
        /// Acts only when the player's surface differs from the one last handled. A real surface
        /// restarts the riding loop with a matching clip, and NONE stops it.
        /// </summary>
        void UpdateSoundSurface()
        {
            if (_currentSurfaceForSound != m_player.m_currentSurface)
            {
                if (m_player.m_currentSurface != ColliderInfo.ESurfaceType.NONE)
                {
                    PlayBikeRidingSound(m_player.m_currentSurface);
                }
                else
                {
                    _bikeRidingAudioSource.Stop();
                }
                
                _currentSurfaceForSound = m_player.m_currentSurface;
            }
        }

        /// <summary>
        /// The first argument is the list that finished sources return to. The list is compacted in
        /// place, and i advances only when an entry stays, because RemoveAt shifts the next entry
        /// into slot i. Example: [A playing, B done, C done] keeps A at 0, removes B at 1, then
        /// removes C, which has moved to 1.
        /// </summary>
        void UpdatePool(List<AudioSource> usedPool, List<AudioSource> usingPool)
        {
            for (int i = 0; i < usingPool.Count; )
            {
                if (usingPool[i].isPlaying == false)
                {
                    AudioSource coinSource = usingPool[i];
                    if (coinSource.isPlaying == false)
                    {
                        // The clip is cleared before the source goes back to the unused list.
                        coinSource.clip = null;
                        usingPool.RemoveAt(i);
                        usedPool.Add(coinSource);
                        continue;
                    }
                }

                ++ i;
            }
        }

        /// <summary>
        /// Music is paused rather than stopped. The riding loop is stopped and the state is set to
        /// IDLE, so after resuming, Update starts the loop again once the player is grounded and
        /// fast enough.
        /// </summary>
        void OnGamePaused()
        {
            _gameMusicAudioSource.Pause();
            //check if the riding sound is stil playing
            if (_bikeRidingAudioSource.isPlaying)
            {
                _bikeRidingAudioSource.Stop();

                _ridingSoundState = ERidingSoundState.IDLE;
            }
        }

        void OnGameResumed()
        {
            _gameMusicAudioSource.Play();
        }

        // Update is called once per frame
        void Update()
        {
            // While paused, nothing below runs: not pool recycling, the riding machine or the coin
            // timer.
            if (m_gameInformaiton.m_isPausing)
            {
                return;
            }

            // Finished sources are recycled before this frame's events and state changes can ask
            // for more.
            UpdatePool(_unusedItemScoreAudioSourcePool, _usingItemScoreAudioSourcePool);
            UpdatePool(_unusedUIAudioSourcePool, _usingUIAudioSourcePool);
            UpdatePool(_unusedGeneralAudioSourcePool, _usingGeneralAudioSourcePool);
            UpdatePool(_unusedCoinAudioSourcePool, _usingCoinAudioSourcePool);

            switch (_ridingSoundState)
            {
                // UpdateSoundSurface starts the loop only when the surface has changed. After a
                // jump on the same surface it does nothing, and the isPlaying check below starts
                // the loop with the surface already recorded. When the surface did change, the
                // check keeps the loop from being restarted a second time.
                case ERidingSoundState.IDLE:
                {

                    if (m_player.m_IsGrounded && m_player.m_Speed > START_SPEED_FOR_RIDING_SOUND)
                    {
                        UpdateSoundSurface();
                        _ridingSoundState = ERidingSoundState.RIDING;


                            if (!IsBikeRidingSoundPlaying())
                            {
                                PlayBikeRidingSound(_currentSurfaceForSound);
                            }
                    }

                     break;
                }

                // Leaving the ground stops the loop and returns to IDLE. Staying grounded only
                // swaps the clip if the surface changes.
                case ERidingSoundState.RIDING:
                {
                        if (m_player.m_IsGrounded == false)
                        {
                            _bikeRidingAudioSource.Stop();
                            _ridingSoundState = ERidingSoundState.IDLE;
                        }
                        else
                        {
                            UpdateSoundSurface();
                        }

                     break;
                }

                // Update never leaves this state by itself. Only the jump, land and skid handlers,
                // or a pause while the riding source is playing, move it on.
                case ERidingSoundState.DURING_TRICK:
                    break;

                // Covers the one-shot states: once the jump, land or skid clip finishes, IDLE lets
                // the loop start again.
                default:
                    {
                         if (_bikeRidingAudioSource.isPlaying == false)
                         {
                             _ridingSoundState = ERidingSoundState.IDLE;
                            _bikeRidingAudioSource.pan = 0.0f;
                     }
                     break;
                    }
            }

            // Counts down the coin chain. For coins at t = 0, 0.1 and 0.2 the pitches are 0.8,
            // 0.8125 and 0.825; a coin at t = 0.5 starts again at 0.8.
            if (_coinCollectedConnectedCount > 0)
            {
                _coinCollectedLastExpireTime -= Time.deltaTime;

                if (_coinCollectedLastExpireTime <= 0.0f)
                {
                    _coinCollectedConnectedCount = 0;
                }
            }
        }

        /// <summary>
        /// Takes the last unused source, which is cheap to remove. If none is free, it stops and
        /// reuses the first busy source holding the same clip. If every busy source holds a
        /// different clip, the sound is dropped and a message is printed. Volume, loop and pitch
        /// are set again on each play, so values left over from an earlier sound don't carry over.
        /// </summary>
        void PlayGeneralSound(AudioClip clip, bool loop, float pitch)
        {
            AudioSource usableAudioSource = null;
            if (_unusedGeneralAudioSourcePool.Count > 0)
            {
                usableAudioSource = _unusedGeneralAudioSourcePool[_unusedGeneralAudioSourcePool.Count - 1];
                _unusedGeneralAudioSourcePool.RemoveAt(_unusedGeneralAudioSourcePool.Count - 1);
            }

            if (usableAudioSource == null)
            {
                if (_usingGeneralAudioSourcePool.Count > 0)
                {
                    //reuse a source playing the same clip
                    for (int i = 0; i < _usingGeneralAudioSourcePool.Count; ++i)
                    {
                        if (_usingGeneralAudioSourcePool[i].clip == clip)
                        {
                            usableAudioSource = _usingGeneralAudioSourcePool[i];
                            usableAudioSource.Stop();
                            _usingGeneralAudioSourcePool.RemoveAt(i);
                            break;
                        }
                    }



                }
            }

            if (usableAudioSource != null)
            {
                usableAudioSource.clip = clip;

                usableAudioSource.volume = _audioSetting.m_soundEffectVolume;
                usableAudioSource.Play();
                usableAudioSource.loop = loop;
                usableAudioSource.pitch = pitch;
                _usingGeneralAudioSourcePool.Add(usableAudioSource);
            }
            else
            {
                print("Can find !!! usableAudioSource ");
            }
        }


        /// <summary>
        /// Same policy as PlayGeneralSound, applied to the UI pool at the full effect volume.
        /// </summary>
        void PlayUISound(AudioClip clip, bool loop, float pitch)
        {
            AudioSource usableAudioSource = null;
            if (_unusedUIAudioSourcePool.Count > 0)
            {
                usableAudioSource = _unusedUIAudioSourcePool[_unusedUIAudioSourcePool.Count - 1];
                _unusedUIAudioSourcePool.RemoveAt(_unusedUIAudioSourcePool.Count - 1);
            }

            if (usableAudioSource == null)
            {
                if (_usingUIAudioSourcePool.Count > 0)
                {
                    //reuse a source playing the same clip
                    for (int i = 0; i < _usingUIAudioSourcePool.Count; ++i)
                    {
                        if (_usingUIAudioSourcePool[i].clip == clip)
                        {
                            usableAudioSource = _usingUIAudioSourcePool[i];
                            usableAudioSource.Stop();
                            _usingUIAudioSourcePool.RemoveAt(i);
                            break;
                        }
                    }



                }
            }

            if (usableAudioSource != null)
            {
                usableAudioSource.clip = clip;
                usableAudioSource.volume = _audioSetting.m_soundEffectVolume;

                usableAudioSource.Play();
                usableAudioSource.loop = loop;
                usableAudioSource.pitch = pitch;
                _usingUIAudioSourcePool.Add(usableAudioSource);
            }
            else
            {
                print("Can find !!! usableAudioSource ");
            }
        }
         
        /// <summary>
        /// Same policy, applied to the coin pool at the scaled volume. Because every coin uses one
        /// clip, a fifth coin arriving while four still play restarts the first of them in the
        /// using list.
        /// </summary>
        void PlayCoinSoundEffect(AudioClip clip, bool loop, float pitch)
        {
            AudioSource usableAudioSource = null;
            if (_unusedCoinAudioSourcePool.Count > 0)
            {
                usableAudioSource = _unusedCoinAudioSourcePool[_unusedCoinAudioSourcePool.Count - 1];
                _unusedCoinAudioSourcePool.RemoveAt(_unusedCoinAudioSourcePool.Count - 1);
            }

            if (usableAudioSource == null)
            {
                if (_usingCoinAudioSourcePool.Count > 0)
                {
                    //reuse a source playing the same clip
                    for (int i = 0; i < _usingCoinAudioSourcePool.Count; ++i)
                    {
                        if (_usingCoinAudioSourcePool[i].clip == clip)
                        {
                            usableAudioSource = _usingCoinAudioSourcePool[i];
                            usableAudioSource.Stop();
                            _usingCoinAudioSourcePool.RemoveAt(i);
                            break;
                        }
                    }

                }
            }

            if (usableAudioSource != null)
            {
                usableAudioSource.clip = clip;
                usableAudioSource.volume = _audioSetting.m_soundEffectVolume * _coinVolumeRatio;

                usableAudioSource.Play();
                usableAudioSource.loop = loop;
                usableAudioSource.pitch = pitch;
                _usingCoinAudioSourcePool.Add(usableAudioSource);
            }
            else
            {
                print("Can find !!! usableAudioSource ");
            }
        }

        /// <summary>
        /// Same policy, applied to the score-item pool at the scaled volume.
        /// </summary>
        void PlayItemScoreSoundEffect(AudioClip clip, bool loop, float pitch)
        {
            AudioSource usableAudioSource = null;
            if (_unusedItemScoreAudioSourcePool.Count > 0)
            {
                usableAudioSource = _unusedItemScoreAudioSourcePool[_unusedItemScoreAudioSourcePool.Count - 1];
                _unusedItemScoreAudioSourcePool.RemoveAt(_unusedItemScoreAudioSourcePool.Count - 1);
            }

            if (usableAudioSource == null)
            {
                if (_usingItemScoreAudioSourcePool.Count > 0)
                {
                    //reuse a source playing the same clip
                    for (int i = 0; i < _usingItemScoreAudioSourcePool.Count; ++i)
                    {
                        if (_usingItemScoreAudioSourcePool[i].clip == clip)
                        {
                            usableAudioSource = _usingItemScoreAudioSourcePool[i];
                            usableAudioSource.Stop();
                            _usingItemScoreAudioSourcePool.RemoveAt(i);
                            break;
                        }
                    }



                }
            }

            if (usableAudioSource != null)
            {
                usableAudioSource.clip = clip;
                usableAudioSource.volume = _audioSetting.m_soundEffectVolume * _coinVolumeRatio;

                usableAudioSource.Play();
                usableAudioSource.loop = loop;
                usableAudioSource.pitch = pitch;
                _usingItemScoreAudioSourcePool.Add(usableAudioSource);
            }
            else
            {
                print("Can find !!! usableAudioSource ");
            }
        }

        bool IsBikeRidingSoundPlaying()
        {
            return _bikeRidingAudioSource.isPlaying;
        }

        /// <summary>
        /// Stops the source first so the new clip takes effect, and always plays it as a loop. A
        /// surface other than dirt, dirt-and-grass or wood keeps whatever clip is already on the
        /// source.
        /// </summary>
        void PlayBikeRidingSound(ColliderInfo.ESurfaceType surfaceType)
        {
            _bikeRidingAudioSource.Stop();

            switch (surfaceType)
            {
                case ColliderInfo.ESurfaceType.DIRT_AND_GRASS:
                case ColliderInfo.ESurfaceType.DIRT_ONLY:
                    _bikeRidingAudioSource.clip = m_bikeRidingDirtClip;
                    break;

                case ColliderInfo.ESurfaceType.WOOD:
                    _bikeRidingAudioSource.clip = m_bikeRidingWoodClip;
                    break;


            }

            _bikeRidingAudioSource.loop = true;
            _bikeRidingAudioSource.Play();
        }

        /// <summary>
        /// A positive number plays the beep, and 0 or below plays "go": 3, 2 and 1 beep, then 0
        /// plays "go".
        /// </summary>
        void OnCountDownBeep(int number)
        {
            if(number > 0)
            {
                PlayUISound(m_countdownBeepClip, false, 1.0f);
            }
            else
            {
                PlayUISound(m_countdownGoClip, false, 1.0f);
            }
        }

        void OnMagnetEffectOn()
        {
            PlayGameEffectEffectEnabled(m_magnetEffectClip, true);
        }

        void OnMagnetEffectOff()
        {
            PlayGameEffectEffectEnabled(m_magnetEffectClip, false);
        }

        void OnRegenEnergy()
        {
            // Energy regen plays at 1.5 times the normal pitch.
            PlayGeneralSound(m_energyRegenClip, false, 1.5f);
        }

        void OnInvincibleEffectOn()
        {
            PlayGameEffectEffectEnabled(m_invincibleClip, true);
        }

        void OnInvincibleEffectOff()
        {
            PlayGameEffectEffectEnabled(m_invincibleClip, false);
        }

        /// <summary>
        /// Both effects share one source, so switching either off stops whichever loop is playing.
        /// </summary>
        void PlayGameEffectEffectEnabled(AudioClip clip, bool enabled)
        {
            if(enabled)
            {
                _gameEffectAudioSource.Stop();
                _gameEffectAudioSource.clip = clip;
                _gameEffectAudioSource.volume = _audioSetting.m_soundEffectVolume;
                _gameEffectAudioSource.loop = true;
                _gameEffectAudioSource.pitch = 1.0f;
                _gameEffectAudioSource.Play();
            }
            else
            {
                _gameEffectAudioSource.Stop();
            }
        }
        /// <summary>
        /// The pitch uses the count before it is incremented, so the first coin of a chain is
        /// always 0.8.
        /// </summary>
        void PlayCoinCollectedSound(int numValue)
        {
            if (m_coinCollectedClip != null)
            {
                float pitch = 0.8f + _coinCollectedConnectedCount * COIN_PITCH_INCREMENT;
                PlayCoinSoundEffect(m_coinCollectedClip, false, pitch);

                _coinCollectedLastExpireTime = COIN_EXPIRE_TIME;
                ++_coinCollectedConnectedCount;
            }
        }

        void PlayScoreItemCollectedSound()
        {
            if (m_scoreItemClip != null)
            {
                PlayItemScoreSoundEffect(m_scoreItemClip, false, 1.0f);
            }
        }

        /// <summary>
        /// Takes two general sources per call. Random.Range with ints excludes its upper bound, so
        /// the index stays within the array.
        /// </summary>
        void PlayBikeCrashedSound()
        {
            PlayGeneralSound(m_bikeCrashedClip, false, 1.0f);

            PlayGeneralSound(m_maleHurtClips[Random.Range(0, m_maleHurtClips.Length)], false, 1.0f);

        }

        void OnTrickFailed()
        {
            if (m_trickFailedClip != null)
            {
                PlayUISound(m_trickFailedClip, false, 1.0f);
            }
        }

        /// <summary>
        /// Reuses the trick-success path, whose argument is ignored.
        /// </summary>
        void OnTutorialSuccess()
        {
            OnPlayTrickSuccess(0);
        }

        void OnPlayTrickSuccess(int trickInt)
        {

            if (m_trickSuccessClips.Length > 0)
            {
                PlayGeneralSound(m_trickSuccessClips[Random.Range(0, m_trickSuccessClips.Length)], false, 1.0f);
            }
        }

        void OnInvincibleSmashed(Vector3 position)
        {
            if (m_invicibleSmashedClip != null)
            {
                PlayGeneralSound(m_invicibleSmashedClip, false, 1.0f);
            }
        }

        /// <summary>
        /// Resetting the surface to NONE makes the next ride pick its clip again, and Stop then
        /// Play restarts the music from its start. Busy sources are added to their unused lists
        /// inside the loops, and the using lists are cleared only afterwards, because a list can't
        /// be changed while foreach walks it.
        /// </summary>
        void OnGameReset()
        {
            _currentSurfaceForSound = ColliderInfo.ESurfaceType.NONE;

            _gameMusicAudioSource.Stop();
            _gameMusicAudioSource.Play();

            _bikeRidingAudioSource.Stop();

            _coinCollectedConnectedCount = 0;
            _coinCollectedLastExpireTime = 0.0f;

            foreach (AudioSource audioSource in _usingItemScoreAudioSourcePool)
            {
                //recycle all the AudioSource in the using pool
                audioSource.Stop();
                _unusedItemScoreAudioSourcePool.Add(audioSource);
            }

            foreach (AudioSource audioSource in _usingUIAudioSourcePool)
            {
                //recycle all the AudioSource in the using pool
                audioSource.Stop();
                _unusedUIAudioSourcePool.Add(audioSource);
            }

            foreach (AudioSource audioSource in _usingCoinAudioSourcePool)
            {
                //recycle all the AudioSource in the using pool
                audioSource.Stop();
                _unusedCoinAudioSourcePool.Add(audioSource);
            }

            foreach (AudioSource audioSource in _usingGeneralAudioSourcePool)
            {
                //recycle all the AudioSource in the using pool
                audioSource.Stop();
                _unusedGeneralAudioSourcePool.Add(audioSource);
            }

            _usingItemScoreAudioSourcePool.Clear();
            _usingUIAudioSourcePool.Clear();
            _usingCoinAudioSourcePool.Clear();
            _usingGeneralAudioSourcePool.Clear();
        }

        /// <summary>
        /// DURING_TRICK stops Update from restarting the riding loop while the trick runs. The
        /// trick-start clip plays at half pitch.
        /// </summary>
        void OnTrickStart()
        {
            if (m_trickStartClip)
            {
                PlayUISound(m_trickStartClip, false, 0.5f);
            }

            _ridingSoundState = ERidingSoundState.DURING_TRICK;
            _bikeRidingAudioSource.Stop();
        }

        /// <summary>
        /// Plays when the continue prompt times out.
        /// </summary>
        void OnGameOver()
        {
            if (m_gameOverClip != null)
            {
                PlayUISound(m_gameOverClip, false, 1.0f);
            }
        }
        void OnTrickActivated()
        {
            if (m_trickActivatedClip)
            {
                PlayUISound(m_trickActivatedClip, false, 1.0f);
            }

        }

        void OnTrickTargetHit()
        {
            if (m_trickTargetHitClip)
            {
                PlayUISound(m_trickTargetHitClip, false, 1.0f);
            }
        }

        void OnTrickInputSuccess()
        {
            if (m_trickInputSuccessClip)
            {
                PlayUISound(m_trickInputSuccessClip, false, 1.0f);
            }
        }

        /// <summary>
        /// Takes over the riding source for a single take-off clip. Without that clip, nothing
        /// changes here, and the RIDING state stops the loop once the player leaves the ground.
        /// </summary>
        void OnBikeJump()
        {
            if (m_bikeTakeOffClip)
            {
                _bikeRidingAudioSource.Stop();
                _bikeRidingAudioSource.clip = m_bikeTakeOffClip;
                _bikeRidingAudioSource.loop = false;
                _bikeRidingAudioSource.Play();
                _ridingSoundState = ERidingSoundState.JUMPING;
            }
        }

        /// <summary>
        /// Once the drop clip ends, the default case returns to IDLE, and the loop restarts if the
        /// player is moving.
        /// </summary>
        void OnBikeLandSound()
        {
            if (m_bikeDropClip)
            {
                _bikeRidingAudioSource.Stop();
                _bikeRidingAudioSource.clip = m_bikeDropClip;
                _bikeRidingAudioSource.loop = false;
                _bikeRidingAudioSource.Play();
                _ridingSoundState = ERidingSoundState.LANDING;
            }
        }

        /// <summary>
        /// Only m_bikeTurningClip is checked here; on a wood surface the wood turning clip is used
        /// in its place.
        /// </summary>
        void OnBikeSkidSound()
        {
            if (m_bikeTurningClip != null)
            {
                _bikeRidingAudioSource.Stop();
                if (_currentSurfaceForSound == ColliderInfo.ESurfaceType.WOOD)
                {
                    _bikeRidingAudioSource.clip = m_bikeTurningWoodClip;
                }
                else
                {
                    _bikeRidingAudioSource.clip = m_bikeTurningClip;
                }
                _bikeRidingAudioSource.loop = false;
                _bikeRidingAudioSource.Play();
                _ridingSoundState = ERidingSoundState.SKIDING;
            }
        }

        /// <summary>
        /// Starts the music if its source has been found.
        /// </summary>
        void PlayMusic()
        {
            if (_gameMusicAudioSource != null)
            {
                _gameMusicAudioSource.Play();
            }
        }
    }
}
