/*
 * A Unity component that wraps the Facebook SDK's static FB class and ties its login to a
 * companion server reached through AWSElasticBeanStalk. Initialize must be called first. Once
 * FB.Init completes or FB.Login succeeds, the manager loads the current user's name and picture
 * and, alongside that, posts the user ID and access token to /registerLogin. m_isLogin becomes
 * true only when the SDK is logged in and that server call has succeeded, so the profile-loaded
 * event is held back, with its error cached, until registration finishes. Logout and application
 * quit send /unregisterLogin and clear the cached profile; the API and AppRequest members pass
 * straight through to FB.
 */
namespace Fenrivel.Facebook
{
    using global::Facebook;
    using Fenrivel.AWS;
    using Fenrivel.Facebook.Request;
    using System.Collections.Generic;
    using System.Text;
    using JsonFx.Json;
    using UnityEngine;

    public class FacebookManager : MonoBehaviour
    {
        /// <summary>
        /// Set in OnInitializeComplete and never reset.
        /// </summary>
        private bool _isInitialize;
        private bool _isProfileInfoAndPictureReadyYet;
        private Texture2D _userProfilePicture;
        private string _userProfileName;
        private string _userProfileNameAscii;
        private AWSElasticBeanStalk _awsElasticBeanstalk;
        /// <summary>
        /// True only after /registerLogin returned no error, and cleared by Logout. It gates
        /// m_isLogin.
        /// </summary>
        private bool _registerLoginWithAmazon;
        /// <summary>
        /// Makes sure FB.Init is requested at most once, even before its completion callback has
        /// set _isInitialize.
        /// </summary>
        private bool _callInitializeYet;
        /// <summary>
        /// Set when the current user's profile finished loading before server registration did.
        /// OnRegisterLoginWithServer then raises the profile event.
        /// </summary>
        private bool _needToCallLoadProfileCallbackLater;
        /// <summary>
        /// The error from a deferred profile load, replayed with the deferred event. Null means
        /// that load succeeded.
        /// </summary>
        private FBRequestError? _cachLoadProfileError;
        /// <summary>
        /// Blocks overlapping /validateLogin calls until OnValidateLogin clears it.
        /// </summary>
        private bool _isValidating;

        public event D_OnFacebookLoadProfile me_onFacebookLoadCurrentUserProfile;

        public event System.Action<ELoginResult, FBResult> me_onFacebookLogin;

        public event FacebookDelegate me_onFacebookPosted;

        public event System.Action me_onFacebookInitialize;

        public event HideUnityDelegate me_onHideUnity;

        public event System.Action me_onLogout;

        public event System.Action<EValidateLogin> me_onValidateLogin;

        public bool m_isInitialize
        {
            get
            {
                // Also counts as initialized whenever a server-registered login holds, regardless
                // of whether this instance's FB.Init callback has run.
                return _isInitialize || m_isLogin;
            }
        }

        public bool m_isLogin
        {
            get
            {
                // An SDK session alone is not enough; the server registration must also have
                // succeeded.
                return FB.IsLoggedIn && _registerLoginWithAmazon;
            }
        }

        public string m_AppID
        {
            get
            {
                return FB.AppId;
            }
        }

        public string m_UserID
        {
            get
            {
                return FB.UserId;
            }
        }

        public string m_AccessToken
        {
            get
            {
                return FB.AccessToken;
            }
        }

        public bool m_isProfileReadyYet
        {
            get
            {
                // Cached profile data counts as ready only while the server-registered login
                // holds.
                return _isProfileInfoAndPictureReadyYet && m_isLogin;
            }
        }

        public Texture2D m_userProfilePicture
        {
            get
            {
                return _userProfilePicture;
            }
        }

        public string m_userProfileName
        {
            get
            {
                return _userProfileName;
            }
        }

        public string m_userProfileNameAscii
        {
            get
            {
                return _userProfileNameAscii;
            }
        }

        public void Initialize(AWSElasticBeanStalk awsElasticBeanstalk)
        {
            Initialize(awsElasticBeanstalk, null);
        }

        public void Initialize(AWSElasticBeanStalk awsElasticBeanstalk, string authResponse)
        {
            // Later calls are ignored, so the AWS client and authResponse from the first call stay
            // in use.
            if (!_callInitializeYet && !_isInitialize)
            {
                _callInitializeYet = true;
                _awsElasticBeanstalk = awsElasticBeanstalk;
                FB.Init(this.OnInitializeComplete, this.OnHideUnity, authResponse);
            }
        }

        public void LoginAndDownloadProfile()
        {
            LoginAndDownloadProfile(string.Empty);
        }

        public void LoginAndDownloadProfile(string scope)
        {
            // When the SDK is logged out, the login dialog runs and OnFacebookLoginComplete
            // continues the flow. When the SDK is already logged in, only a missing profile is
            // reloaded, and no server registration is sent from this path.
            if (!FB.IsLoggedIn)
            {
                FB.Login(scope, this.OnFacebookLoginComplete);
            }
            else if (!m_isProfileReadyYet)
            {
                LoadCurrentUserProfile();
            }
        }

        public void Logout()
        {
            // The public overload raises me_onLogout only if the server registration had
            // succeeded.
            Logout(_registerLoginWithAmazon);
        }

        /// <summary>
        /// Does nothing unless the SDK is logged in. With serverTokenLogoutOnly set, it notifies
        /// the server and clears local state but keeps the SDK session.
        /// </summary>
        private void Logout(bool callCallback, bool serverTokenLogoutOnly = false)
        {
            if (FB.IsLoggedIn)
            {
                Debug.Log("Logout");

                _registerLoginWithAmazon = false;
                _isProfileInfoAndPictureReadyYet = false;
                _needToCallLoadProfileCallbackLater = false;

                var postForm = new Dictionary<string, string>();
                postForm.Add("user_id", FB.UserId);
                postForm.Add("access_token", FB.AccessToken);
                // No callback is passed, so the server's reply is ignored.
                _awsElasticBeanstalk.API("/unregisterLogin", postForm, null);

                if (_userProfilePicture != null)
                {
                    // Releases the Unity texture that holds the current user's picture.
                    GameObject.Destroy(_userProfilePicture);
                }

                if (_userProfileName != null)
                {
                    _userProfileName = null;
                }

                if (_userProfileNameAscii != null)
                {
                    _userProfileNameAscii = null;
                }

                if (!serverTokenLogoutOnly)
                {
                    FB.Logout();
                }

                if (callCallback && me_onLogout != null)
                {
                    me_onLogout();
                }
            }
        }

        public void PostScreenshot()
        {
            // Copies the currently active render target at full screen size into an RGB24 texture,
            // encodes it as PNG, and destroys the texture before uploading.
            int width = Screen.width;
            int height = Screen.height;
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            byte[] screenshot = tex.EncodeToPNG();
            GameObject.Destroy(tex);

            var wwwForm = new WWWForm();
            wwwForm.AddField("message", "Play now at https://play.example/game");
            wwwForm.AddBinaryData("source", screenshot);

            // Uploads the PNG as the "source" field with a caption. PostCallback forwards the raw
            // result to me_onFacebookPosted.
            FB.API("me/photos", HttpMethod.POST, this.PostCallback, wwwForm);
        }

        private void PostCallback(FBResult response)
        {
            Debug.Log("FB PostCallback Result = " + response.Error + " String = " + response.ToString());
            if (me_onFacebookPosted != null)
            {
                me_onFacebookPosted(response);
            }
        }

        public static void AppRequest(string message,
                                        OGActionType actionType,
                                        string objectId,
                                        string filters = "",
                                        string[] excludeIds = null,
                                        int? maxRecipients = null,
                                        string data = "",
                                        string title = "",
                                        FacebookDelegate callback = null)
        {
            FB.AppRequest(message, actionType, objectId, filters, excludeIds, maxRecipients, data, title, callback);
        }

        public void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
        {
            FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, callback);
        }

        public void API(string query, HttpMethod method)
        {
            API(query, method, null);
        }

        public void API(string query, HttpMethod method, FacebookDelegate callBack)
        {
            // The cast picks the WWWForm overload, because a bare null would be ambiguous between
            // the WWWForm and Dictionary overloads.
            API(query, method, callBack, (WWWForm)null);
        }

        public void API(string query, HttpMethod method, FacebookDelegate callBack, WWWForm formData)
        {
            FB.API(query, method, callBack, formData);
        }

        public void API(string query, HttpMethod method, FacebookDelegate callBack, Dictionary<string, string> formData)
        {
            FB.API(query, method, callBack, formData);
        }

        private void OnInitializeComplete()
        {
            // Set before the event is raised so listeners already see m_isInitialize as true.
            _isInitialize = true;

            if (this.me_onFacebookInitialize != null)
            {
                me_onFacebookInitialize();
            }

            // A session that is already active when FB.Init completes gets the same profile load
            // and server registration as an interactive login.
            if (FB.IsLoggedIn)
            {
                if (!_isProfileInfoAndPictureReadyYet)
                {
                    LoadCurrentUserProfile();
                }
                RegisterLoginToAWS();
            }
        }

        private void OnHideUnity(bool isUnityShow)
        {
            if (me_onHideUnity != null)
            {
                me_onHideUnity(isUnityShow);
            }
        }

        private void OnFacebookLoginComplete(FBResult result)
        {
            // Any login outcome that leaves the SDK logged out is reported at once as ERROR with
            // the SDK result. Success is reported later, from OnRegisterLoginWithServer.
            if (FB.IsLoggedIn)
            {
                if (!_isProfileInfoAndPictureReadyYet)
                {
                    LoadCurrentUserProfile();
                }
                RegisterLoginToAWS();
            }
            else
            {
                if (me_onFacebookLogin != null)
                {
                    me_onFacebookLogin(ELoginResult.ERROR, result);
                }
            }
        }

        private void RegisterLoginToAWS()
        {
            if (FB.IsLoggedIn)
            {
                Dictionary<string, string> postForm = new Dictionary<string, string>();
                postForm.Add("user_id", FB.UserId);
                postForm.Add("access_token", FB.AccessToken);
                // The server's reply decides whether m_isLogin becomes true.
                _awsElasticBeanstalk.API("/registerLogin", postForm, OnRegisterLoginWithServer);
            }
        }

        /// <summary>
        /// Reports NOT_LOGIN straight away when there is no registered login. Otherwise it asks
        /// /validateLogin and reports SUCCESS or ERROR later. A call made while a validation is in
        /// flight is dropped and raises no event.
        /// </summary>
        public void ValidateLogin()
        {
            if (_isValidating)
            {
                return;
            }

            if (m_isLogin)
            {
                _isValidating = true;

                var postForm = new Dictionary<string, string>();
                postForm.Add("user_id", FB.UserId);
                postForm.Add("access_token", FB.AccessToken);
                _awsElasticBeanstalk.API("/validateLogin", postForm, OnValidateLogin);
            }
            else
            {
                if (me_onValidateLogin != null)
                {
                    me_onValidateLogin(EValidateLogin.NOT_LOGIN);
                }
            }
        }

        private void OnValidateLogin(AWSElasticReponse res)
        {
            // Cleared before the listener check, so a later ValidateLogin can run even when nobody
            // is listening.
            _isValidating = false;
            if (me_onValidateLogin == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(res.m_error))
            {
                me_onValidateLogin(EValidateLogin.SUCCESS);
            }
            else
            {
                me_onValidateLogin(EValidateLogin.ERROR);
            }
        }

        private void OnRegisterLoginWithServer(AWSElasticReponse res)
        {
            if (string.IsNullOrEmpty(res.m_error))
            {
                _registerLoginWithAmazon = true;
                if (me_onFacebookLogin != null)
                {
                    // The server's reply body is read as a JSON object. An "AlreadyLogin" key
                    // selects ALREADY_LOGIN, and either way the server text is wrapped in a new
                    // FBResult.
                    var dict = JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;
                    if (dict.ContainsKey("AlreadyLogin"))
                    {
                        me_onFacebookLogin(ELoginResult.ALREADY_LOGIN, new FBResult(res.m_text, null));
                    }
                    else
                    {
                        me_onFacebookLogin(ELoginResult.SUCCESS, new FBResult(res.m_text, null));
                    }
                }

                // Replays the profile event deferred in OnFacebookLoadCurrentUserProfileComplete,
                // now that m_isLogin holds. If nobody is listening, the flag stays set.
                if (_needToCallLoadProfileCallbackLater && me_onFacebookLoadCurrentUserProfile != null)
                {
                    _needToCallLoadProfileCallbackLater = false;
                    me_onFacebookLoadCurrentUserProfile(_cachLoadProfileError, m_UserID, m_userProfilePicture, m_userProfileName);
                    _cachLoadProfileError = null;
                }
            }
            else
            {
                // A failed registration also signs the user out of Facebook. Logout() raises
                // me_onLogout only if an earlier registration had succeeded.
                if (FB.IsLoggedIn)
                {
                    Logout();
                    if (me_onFacebookLogin != null)
                    {
                        me_onFacebookLogin(ELoginResult.ERROR, new FBResult(null, res.m_error));
                    }
                }
            }
        }

        private void LoadCurrentUserProfile()
        {
            LoadProfile(m_UserID, this.OnFacebookLoadCurrentUserProfileComplete);
        }

        public void LoadProfile(string userID, D_OnFacebookLoadProfile callback)
        {
            // A fresh request object is built for each call, because StartRequest fires only once
            // per instance.
            var request = FBRequestFactory.BuildFBRequestProfilePictureAndName(this, userID, callback);
            request.StartRequest();
        }

        private void OnFacebookLoadCurrentUserProfileComplete(FBRequestError? error, string userID, Texture2D profilePicture, string profileName)
        {
            if (FB.IsLoggedIn)
            {
                // Only the first successful load is cached. Later loads still reach the listener
                // but leave the cached name and picture as they are.
                if (!_isProfileInfoAndPictureReadyYet && error == null)
                {
                    _isProfileInfoAndPictureReadyYet = true;
                    _userProfilePicture = profilePicture;
                    _userProfileName = profileName;
                    // ASCII encoding replaces each non-ASCII character with '?', so "Zoë" becomes
                    // "Zo?".
                    _userProfileNameAscii = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(profileName));
                }
            }
            else
            {
                // The SDK session ended during the load. m_isLogin is then false as well, so no
                // listener receives this texture.
                GameObject.Destroy(profilePicture);
            }

            if (me_onFacebookLoadCurrentUserProfile != null)
            {
                // Send callback only when login success...
                if (m_isLogin)
                {
                    Debug.Log("Callback profile picture.");
                    _needToCallLoadProfileCallbackLater = false;
                    _cachLoadProfileError = null;
                    me_onFacebookLoadCurrentUserProfile(error, userID, profilePicture, profileName);
                }
                else
                {
                    // The SDK is logged in but server registration is still pending, so the error
                    // is stored and OnRegisterLoginWithServer raises the event later. If the SDK
                    // is logged out, the event is never raised.
                    if (FB.IsLoggedIn)
                    {
                        Debug.Log("Delay callback profile picture.");
                        _needToCallLoadProfileCallbackLater = true;
                        _cachLoadProfileError = error;
                    }
                }
            }
        }

        private void OnApplicationQuit()
        {
            // On quit, this notifies the server and clears local state without signing out of the
            // SDK or raising me_onLogout.
            Logout(false, true);
        }

        private void OnDestroy()
        {
            // Drops the event subscribers so the destroyed component no longer refers to its
            // listeners.
            me_onFacebookLoadCurrentUserProfile = null;
            me_onFacebookLogin = null;
            me_onFacebookPosted = null;
            me_onFacebookInitialize = null;
            me_onHideUnity = null;
            me_onLogout = null;
        }
    }
}
