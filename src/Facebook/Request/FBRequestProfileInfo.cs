/*
 * Fetches a user's first and last name from the Graph API and reports them as a ProfileInfo value.
 * The request is sent from a coroutine hosted on the FacebookManager, and its result arrives
 * through an FBAutomateRequestHandle whose two delegates this class takes over in its constructor.
 * A failed attempt is retried after about one second, up to three attempts in total. After that,
 * the error goes to the callback together with an empty ProfileInfo.
 */
namespace Fenrivel.Facebook.Request
{
    using global::Facebook;
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using JsonFx.Json;

    public struct ProfileInfo
    {
        private string _profileName;
        private string _userID;

        public ProfileInfo(string userID, string profileName)
        {
            this._profileName = profileName;
            this._userID = userID;
        }

        public string m_profileName
        {
            get
            {
                return _profileName;
            }
        }

        public string m_userID
        {
            get
            {
                return _userID;
            }
        }
    }

    public class FBRequestProfileInfo : FBRequestBase
    {
        private string _userID;
        private ProfileInfo _profileInfo;
        /// <summary>
        /// Counts the attempts made; it is incremented as each attempt starts.
        /// </summary>
        private int _retryCount;
        private FBAutomateRequestHandle _requestHandle;

        public D_OnFinishRequestProfileInfo md_onFinishRequestProfileInfo { private get; set; }

        public FBRequestProfileInfo(FacebookManager facebookManager, string userID, FBAutomateRequestHandle requestHandle)
            : base(facebookManager)
        {
            this._userID = userID;
            this._requestHandle = requestHandle;
            this._requestHandle.md_onSuccessRequest = OnSuccessRequest;
            this._requestHandle.md_onFBRequestError = OnFBRequestError;
        }

        public string m_requestUserID
        {
            get
            {
                return _userID;
            }
        }

        /// <summary>
        /// Worked trace: attempt 1 fails with the count at 1 and retries, attempt 2 fails at 2 and
        /// retries, attempt 3 fails at 3 and gives up, for three attempts in total.
        /// </summary>
        private bool ShouldWeRetryAgain()
        {
            return _retryCount < 3;
        }

        protected override void InternalStartRequest()
        {
            pm_facebookManager.StartCoroutine(RequestProfileInfo(0f));
        }

        private IEnumerator RequestProfileInfo(float delay)
        {
            _retryCount++;
            // Waits by subtracting each frame's time from the delay. A delay of 0 sends the
            // request immediately, though still inside the coroutine.
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            WWWForm wwwForm = new WWWForm();
            // Email is requested as well, but only the two name fields are read from the response.
            wwwForm.AddField("fields", "first_name,last_name,email");
            // The user ID is used as the Graph path, so the query targets that user's node.
            pm_facebookManager.API(_userID, HttpMethod.GET, _requestHandle.OnFBResultCallBack, wwwForm);
        }

        private void OnFBRequestError(FBRequestError error)
        {
            if (ShouldWeRetryAgain())
            {
                pm_facebookManager.StartCoroutine(RequestProfileInfo(1f));
            }
            else
            {
                if (md_onFinishRequestProfileInfo != null)
                {
                    // A default ProfileInfo has a null name and a null user ID.
                    md_onFinishRequestProfileInfo(error, this._userID, new ProfileInfo());
                }
            }
        }

        private void OnSuccessRequest(FBResult result, Dictionary<string, object> jsonDict)
        {
            if (md_onFinishRequestProfileInfo != null)
            {
                // The name is first_name and last_name joined by one space, so "Ann" and "Lee"
                // give "Ann Lee". _profileInfo is filled only when a callback is set.
                _profileInfo = new ProfileInfo(_userID, jsonDict["first_name"] + " " + jsonDict["last_name"]);
                md_onFinishRequestProfileInfo(null, this._userID, this._profileInfo);
            }
        }
    }
}
