/*
 * Posts the player's score to the Graph API path "<current user ID>/scores". Starting runs a
 * coroutine on the Facebook manager. The shared handle reports back to OnSuccessRequest or
 * OnRequestError, and both end in md_onUpdateScoreCallback: null on success, the error otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;


namespace Fenrivel.Facebook.Request {
    public class FBRequestUpdateScore : FBRequestBase {
        private FBAutomateRequestHandle _requestHandle;
	    private FBRequestError _error;
	    private int _retryCount;
	    private int _score;
	
        // constructor
        public FBRequestUpdateScore(int score, FBAutomateRequestHandle requestHandle ,FacebookManager facebookManager) : base (facebookManager) {
			this._requestHandle = requestHandle;
			// These assignments replace whatever delegates the handle held, which ties its results
			// to this request.
			_requestHandle.md_onFBRequestError = OnRequestError;
			_requestHandle.md_onSuccessRequest = OnSuccessRequest;
			this._score = score;
			this._retryCount = 0;
	    }
	    
	    public System.Action<FBRequestError?> md_onUpdateScoreCallback
	    {
		    set;
		    private get;
	    }

        // override
        protected override void InternalStartRequest() {
	        pm_facebookManager.StartCoroutine(Request(0));
        }

        // Internal use
        private IEnumerator Request(float delay) {

	        this._retryCount++;

	        while (delay > 0f) {
		        delay -= Time.deltaTime;
		        yield return null;
	        }

	        Dictionary<string, string> data = new Dictionary<string, string>();
	        // The score is sent as its decimal string under the "score" key.
	        data.Add("score", _score.ToString());
	        pm_facebookManager.API(pm_facebookManager.m_UserID + "/scores", HttpMethod.POST, _requestHandle.OnFBResultCallBack, data);

        }

        /// <summary>
        /// Errors are passed on at once; no further attempt is started.
        /// </summary>
        private void OnRequestError(FBRequestError error) {
	        if (md_onUpdateScoreCallback != null) {
		        md_onUpdateScoreCallback(error);
	        }
        }

	    private void OnSuccessRequest(FBResult result, Dictionary<string, object> jsonDict) {
		    if (md_onUpdateScoreCallback != null) {
			    md_onUpdateScoreCallback(null);
		    }
	    }
    }
}
