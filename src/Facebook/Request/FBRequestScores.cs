/*
 * Reads the app's score list from the Graph API path "<appID>/scores" with the score and user
 * fields. It turns the list into ranked FBScoreObj entries without pictures. Starting runs a
 * coroutine that sends the request through the shared handle. Errors retry after a one-second
 * wait, for up to three attempts, before the error goes to md_onFinishRequestScores with a null
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

namespace Fenrivel.Facebook.Request {
    public class FBRequestScores : FBRequestBase {
        private List<FBScoreObj> _noProfilePictureScores;
        private int _retryCount;
        private FBAutomateRequestHandle _requestHandle;
	
        // constructor
        public FBRequestScores(FacebookManager facebookManager,
							   FBAutomateRequestHandle requestHandle) : base(facebookManager) {
			// set up data member
			this._retryCount = 0;
			this._requestHandle = requestHandle;
			_requestHandle.md_onSuccessRequest = OnSuccessRequest;
			_requestHandle.md_onFBRequestError = OnFBRequestError;
	    }
	    
	    public D_OnFinishRequestScores md_onFinishRequestScores
	    {
		    set;
		    private get;
	    }

        // Utility
        private bool ShouldWeRetryAgain(){
	        return _retryCount < 3;
        }

        // override
        protected override void InternalStartRequest() {
	        pm_facebookManager.StartCoroutine(InternalRequest(0f));
        }
        
        // Internal use
        private IEnumerator InternalRequest(float delay) {

	        // Raised before sending, so ShouldWeRetryAgain allows retries only after attempts 1
	        // and 2.
	        this._retryCount++;

	        while (delay > 0f) {
		        delay -= Time.deltaTime;
		        yield return null;
	        }

	        pm_facebookManager.API(
                string.Format("{0}/scores?{1}&access_token={2}", pm_facebookManager.m_AppID, "fields=score,user" , pm_facebookManager.m_AccessToken)
                , HttpMethod.GET, _requestHandle.OnFBResultCallBack);
        }

	    private void OnFBRequestError(FBRequestError error) {
		    if (ShouldWeRetryAgain()) {
			    pm_facebookManager.StartCoroutine(InternalRequest(1f));
		    } else {
			    if (md_onFinishRequestScores != null) {
				    md_onFinishRequestScores(error, null);
			    }
		    }
        }
	    
        // event Call back 
	    private void OnSuccessRequest(FBResult result, Dictionary<string, object> jsonDict) {
		    // Parsing runs only when a listener is set. It expects "data" to be an array of
		    // objects, each with a "score" and a "user" that holds "name" and "id".
		    if (md_onFinishRequestScores != null) {
			    object[] scores = jsonDict["data"] as object[];
			    _noProfilePictureScores = new List<FBScoreObj>();

			    int rank = 1;
			    // Starting from int.MinValue lets the first entry keep rank 1.
			    int prevScore = int.MinValue;

			    for (int i=0; i<scores.Length; i++) {
				    Dictionary<string, object> oneScore = scores[i] as Dictionary<string, object>;
				    int score = System.Convert.ToInt32(oneScore["score"]);
				    Dictionary<string, object> user = oneScore["user"] as Dictionary<string, object>;
                    string userName = user["name"] as string;
                    string userID = user["id"] as string;


				    // check if tie
				    if (prevScore > score) {
					    rank = i + 1;
				    }

				    var fbScoreobj = new FBScoreObj(
						    score,
						    rank, // rank
						    userID, // userID
						    userName, // userName
						    null // profilePicture
				    );

				    prevScore = score;
				    _noProfilePictureScores.Add(fbScoreobj);
			    }

                md_onFinishRequestScores(null, _noProfilePictureScores);
            }
        }
    }
}
