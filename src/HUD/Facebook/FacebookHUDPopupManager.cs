/*
 * Drives the popup sequence around a social login. StartFacebookLoginPopupSequence initializes the
 * FacebookManager if needed and shows a wait popup; once the manager is initialized, its event
 * leads to EvaluateShouldWeFinishLogin. That method either finishes the sequence or shows the
 * login popup, or logs in directly when no login popup type is registered. Finishing hides the top
 * popup, raises me_onFBLoginResult and resets the flags. Login, profile and warning events loop
 * back into it through popup hide callbacks. The owner must call Update each frame for the
 * timeout, and OnDestroy to unhook the manager's events.
 */
using System;
using Fenrivel.Facebook;
using Fenrivel.GameLocalization;
using Fenrivel.AWS;
using Fenrivel.Setting;
using UnityEngine;

namespace Fenrivel.HUD.Facebook
{
    public class FacebookHUDPopupManager
    {
        /// <summary>
        /// Raised once when a sequence finishes. It reports SUCCESS whenever the manager says it is
        /// logged in, however the sequence ended.
        /// </summary>
        public event Action<EFBLoginResult> me_onFBLoginResult;

        /// <summary>
        /// Holds a profile event that arrives while the already-login warning is showing, so it can
        /// be replayed when that warning closes.
        /// </summary>
        private struct ProfileCache
        {
            public FBRequestError? m_error;
            public string m_userID;
            public Texture2D m_profilePicture;
            public string m_profileName;

            public ProfileCache(FBRequestError? error, string userID, Texture2D profilePicture, string profileName)
            {
                m_error = error;
                m_userID = userID;
                m_profilePicture = profilePicture;
                m_profileName = profileName;
            }
        }

        private PopupManager _popupManager;
        private OtherSetting _otherSetting;
        private FacebookManager _facebookManager;
        private AWSElasticBeanStalk _awsElasticBeanstalk;
        //Varible that cache this is user has called the login.
        private bool _callLoginYet;
        /// <summary>
        /// Seconds the wait popup has been visible. Update adds to it and resets it to zero
        /// whenever that popup is not showing.
        /// </summary>
        private float _waitTime;
        /// <summary>
        /// Set between StartFacebookLoginPopupSequence and Reset. Init completion and successful
        /// profile loads advance the sequence only while it is set.
        /// </summary>
        private bool _isStartingFBPopup;
        /// <summary>
        /// While this is set, profile events are cached instead of handled; it is cleared only when
        /// the warning is hidden.
        /// </summary>
        private bool _isShowAlreadyLoginWarning;
        private ProfileCache? _profileCache;
        private bool _haveLoginCanclePopup;
        /// <summary>
        /// Set by a failed login with no error text, or by dismissing the login popup. It turns a
        /// finish without login into CANCLE instead of FAIL.
        /// </summary>
        private bool _isUserCancle;
        /// <summary>
        /// The last message popup shown; IsShowWaitPopup inspects its visibility and text.
        /// </summary>
        private FacebookMessagePopup _messagePopup;

        public FacebookHUDPopupManager(
            OtherSetting otherSetting,
            PopupManager popupManager,
            FacebookManager facebookManager,
            AWSElasticBeanStalk awsElasticBeanstalk)
        {
            //Setup value
            _otherSetting = otherSetting;
            _popupManager = popupManager;
            _facebookManager = facebookManager;
            _awsElasticBeanstalk = awsElasticBeanstalk;

            //Setup callback.
            _facebookManager.me_onFacebookInitialize += OnFBCompleteInit;
            _facebookManager.me_onFacebookLogin += OnFBLoginComplete;
            _facebookManager.me_onFacebookLoadCurrentUserProfile += OnGetProfilePictureAndProfileName;

            //Setup Cache.
            _profileCache = null;

            //Reset everything, set up initial data.
            Reset();
        }

        private bool ShouldWeFinishLogin()
        {
            // && binds tighter than ||, so there are three alternatives. The first is logged in
            // with the profile ready. The second is the wait popup having been up for at least 60
            // seconds. The third is the login panel turned off in settings while a
            // FacebookLoginPopup type is registered; dismissing the login popup ends a sequence
            // this way, since OnHideWhenCancleLogin clears that setting.
            return
                _facebookManager.m_isLogin && _facebookManager.m_isProfileReadyYet ||
                (IsShowWaitPopup() && IsWaitingTooLong())
                ||
                !_otherSetting.m_showFBLoginPanel && _popupManager.HavePopupType(typeof(FacebookLoginPopup));
        }

        private bool IsWaitingTooLong()
        {
            return _waitTime >= 60.0f;
        }

        private bool IsShowWaitPopup()
        {
            // The wait popup is recognised by its text matching the translated PleaseWait string,
            // so a visible message popup with other text does not count.
            return _messagePopup != null &&
                _messagePopup.m_show == true &&
                _messagePopup.m_message == GameLocalizationManager.GetTranslateText("PleaseWait");
        }

        /// <summary>
        /// Evaluates if we should we finish login.
        /// </summary>
        private void EvaluateShouldWeFinishLogin()
        {
            if (ShouldWeFinishLogin())
            {
                //if there is a loginSuccessPopup or loginPopup. Hide it.
                if (_popupManager.IsShow(typeof(FacebookLoginPopup)) ||
                    _popupManager.IsShow(typeof(FacebookLoginSuccessPopup)) ||
                    _popupManager.IsShow(typeof(FacebookMessagePopup)) ||
                    _popupManager.IsShow(typeof(FacebookWarningPopup)))
                {
                    // If any of these types is showing, only the most recent popup is hidden, and
                    // only once.
                    _popupManager.HideLastPopup();
                }

                if (me_onFBLoginResult != null)
                {
                    // m_isLogin is checked first, so a timeout or a cancel still reports SUCCESS
                    // when the manager is logged in.
                    if (_facebookManager.m_isLogin)
                        me_onFBLoginResult(EFBLoginResult.SUCCESS);
                    else if (_isUserCancle)
                        me_onFBLoginResult(EFBLoginResult.CANCLE);
                    else
                        me_onFBLoginResult(EFBLoginResult.FAIL);
                }

                // Reset ends the sequence, so later init and successful profile events do nothing
                // until the next start.
                Reset();

                return;
            }


            //open the Popup To Login Facebook.
            if (_popupManager.HavePopupType(typeof(FacebookLoginPopup)))
            {
                // The sequence is not finished. The login popup's accept goes to OnLogin and its
                // dismiss goes to OnHideWhenCancleLogin.
                Action callBack = OnLogin;
                Action onClickHide = OnHideWhenCancleLogin;
                _popupManager.ShowPopup(typeof(FacebookLoginPopup), callBack, onClickHide);
            }
            else
            {
                OnLogin();
            }
        }

        public void StartFacebookLoginPopupSequence()
        {
            // Clearing _callLoginYet means a profile event is acted on only after OnLogin has run,
            // or when the manager is already logged in.
            _callLoginYet = false;
            _isStartingFBPopup = true;

            //If we have initialize, call the step to evaluate shoudl we do it.
            if (_facebookManager.m_isInitialize)
                EvaluateShouldWeFinishLogin();
            else
            {
                // When the manager is not yet initialized, evaluation waits for its init event,
                // which OnFBCompleteInit handles while the sequence is running.
                _facebookManager.Initialize(_awsElasticBeanstalk);
                ShowWaitPopup();
            }
        }
        private void Reset()
        {
            _callLoginYet = false;
            _isStartingFBPopup = false;
            _isUserCancle = false;
            _profileCache = null;
        }

        private void ShowWaitPopup()
        {
            // Nothing happens if the wait popup is already up, so repeated calls do not stack
            // popups.
            if (!IsShowWaitPopup())
            {
                string message = GameLocalizationManager.GetTranslateText("PleaseWait");
                _messagePopup = _popupManager.ShowPopup(typeof(FacebookMessagePopup)) as FacebookMessagePopup;
                _messagePopup.Setting(message);
            }
        }

        private void OnFBCompleteInit()
        {
            if (_isStartingFBPopup)
            {
                EvaluateShouldWeFinishLogin();
            }
        }

        private void OnFBLoginComplete(ELoginResult loginResult, FBResult result)
        {
            //Call show wait popup
            if (loginResult == ELoginResult.SUCCESS)
            {
                // After a successful login with the profile still loading, the wait popup stays up
                // and the profile event continues the sequence.
                if(!_facebookManager.m_isProfileReadyYet)
                    ShowWaitPopup();
            }
            else if (loginResult == ELoginResult.ALREADY_LOGIN)
            {
                // While this warning is open, profile events are cached rather than shown over it,
                // and hiding it replays them.
                _isShowAlreadyLoginWarning = true;
                Action onHideCallBack = OnAlreadyLoginWarningHide;
                _popupManager.ShowPopup(typeof(FacebookWarningPopup), "This account have already Login from other place.", onHideCallBack);
            }
            else
            {
                // A failed result with an empty error is treated as a user cancel; a non-empty
                // error text is shown as it is.
                if (String.IsNullOrEmpty(result.Error))
                {
                    _isUserCancle = true;
                    Action onHideCallBack = OnPopupWarningHide;
                    _popupManager.ShowPopup(typeof(FacebookWarningPopup), "User cancle.", onHideCallBack);
                }
                else
                {
                    Action onHideCallBack = OnPopupWarningHide;
                    _popupManager.ShowPopup(typeof(FacebookWarningPopup), result.Error, onHideCallBack);
                }
            }
        }

        private void OnGetProfilePictureAndProfileName(FBRequestError? error, string userID, Texture2D profilePicture, string profileName)
        {
            // Only the latest event is kept while the warning is up; each new one overwrites the
            // cache.
            if (_isShowAlreadyLoginWarning)
            {
                _profileCache = new ProfileCache(error, userID, profilePicture, profileName);
                return;
            }

            if (error == null)
            {
                // The success popup appears only during a sequence, and only after this sequence
                // asked to log in or when the manager is already logged in. Its hide callback runs
                // the evaluation again, which finishes if the manager reports login and a ready
                // profile.
                if (_callLoginYet || _facebookManager.m_isLogin)
                {
                    if (_isStartingFBPopup)
                    {
                        Action onHideWarningHideCallback = EvaluateShouldWeFinishLogin;
                        _popupManager.ShowPopup(typeof(FacebookLoginSuccessPopup), profilePicture, profileName, onHideWarningHideCallback);
                    }
                }
            }
            else
            {
                Action onHideCallBack = OnPopupWarningHide;
                // Errors are shown even outside a sequence. Hiding the warning returns to the
                // login popup, or runs the evaluation again.
                _popupManager.ShowPopup(typeof(FacebookWarningPopup), error.Value.ToString(), onHideCallBack);
            }
        }

        private void OnAlreadyLoginWarningHide()
        {
            _isShowAlreadyLoginWarning = false;
            // Replays the cached profile event now that the warning is gone, then clears the
            // cache.
            if (_profileCache.HasValue)
            {
                ProfileCache cache = _profileCache.Value;
                OnGetProfilePictureAndProfileName(cache.m_error, cache.m_userID, cache.m_profilePicture, cache.m_profileName);
                _profileCache = null;
            }
        }

        private void OnPopupWarningHide()
        {
            if (_popupManager.HavePopupType(typeof(FacebookLoginPopup)))
            {
                Action callBack = OnLogin;
                Action onClickHide = OnHideWhenCancleLogin;
                _popupManager.ShowPopup(typeof(FacebookLoginPopup), callBack, onClickHide);
            }
            else
            {
                EvaluateShouldWeFinishLogin();
            }
        }

        private void OnLogin()
        {
            _callLoginYet = true;
            // Logs in again unless both login and profile are ready. If both are ready, the stored
            // profile goes straight to the profile handler, which shows the success popup.
            if(!_facebookManager.m_isLogin || !_facebookManager.m_isProfileReadyYet)
            {
                _facebookManager.LoginAndDownloadProfile();
                ShowWaitPopup();
            }
			else if(_facebookManager.m_isProfileReadyYet)
			{
                OnGetProfilePictureAndProfileName(null, _facebookManager.m_UserID, _facebookManager.m_userProfilePicture, _facebookManager.m_userProfileName);
			}
        }

        private void OnHideWhenCancleLogin()
        {
            _isUserCancle = true;
            // Persisting false here makes ShouldWeFinishLogin true, so the evaluation below ends
            // this sequence. It ends with CANCLE unless the manager is logged in, and later
            // sequences also end at once while the setting stays off.
            _otherSetting.m_showFBLoginPanel = false;
            _otherSetting.SaveSettingToLocalStorage();
            EvaluateShouldWeFinishLogin();
        }

        public void OnDestroy()
        {
            //Callback.
            me_onFBLoginResult = null;
            // Clearing the result event and unhooking the manager's events stops callbacks into
            // this object after its owner is gone.
            _facebookManager.me_onFacebookInitialize -= OnFBCompleteInit;
            _facebookManager.me_onFacebookLogin -= OnFBLoginComplete;
            _facebookManager.me_onFacebookLoadCurrentUserProfile -= OnGetProfilePictureAndProfileName;
        }

        public void Update()
        {
            if (IsShowWaitPopup())
            {
                // Time.deltaTime counts scaled game time, so the 60 second limit advances only
                // while the owner calls Update.
                _waitTime += Time.deltaTime;
                if (IsWaitingTooLong())
                    EvaluateShouldWeFinishLogin();
            }
            else
            {
                _waitTime = 0;
            }
        }
    }
}
