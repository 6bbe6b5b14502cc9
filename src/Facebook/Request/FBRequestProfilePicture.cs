/*
 * Fetches one user's profile picture from the Graph API path "<userID>/picture" and hands the
 * texture to a single callback. Starting runs a coroutine on the Facebook manager that builds the
 * query and sends it. The shared request handle routes the outcome to OnSuccessRequest or
 * OnFBRequestError, which the constructor wires up. A failure restarts the coroutine after a
 * one-second wait until three attempts are used; after that the error is reported with a null
 * texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

namespace Fenrivel.Facebook.Request {
    public class FBRequestProfilePicture : FBRequestBase {

	    private Texture2D _profilePicture;
	    private string _userID;
	    private int _retryCount;
	    private EFBPictureSize _pictureSize;
	    private int _restrictWidth;
	    private int _restrictHeight;
	    private FBAutomateRequestHandle _requestHandle;
	
        // constructor
        public FBRequestProfilePicture(FacebookManager facebookManager,
									   FBAutomateRequestHandle requestHandle,
									   string userID) :
									     this(facebookManager,
										      requestHandle,
										      100,
										      100,
										      EFBPictureSize.NONE,
										      userID)
											  {}
									     
        /// <summary>
        /// Keeps EFBPictureSize.NONE, so only width and height are sent; the shortest constructor
        /// does the same with 100 by 100.
        /// </summary>
        public FBRequestProfilePicture(FacebookManager facebookManager,
									   FBAutomateRequestHandle requestHandle,
									   int restrictWidth,
									   int restrictHeight,
									   string userID) :
								         this (facebookManager,
											   requestHandle,
											   restrictWidth,
											   restrictHeight,
											   EFBPictureSize.NONE,
											   userID)
											   {}
		
		public FBRequestProfilePicture(FacebookManager facebookManager,
									   FBAutomateRequestHandle requestHandle,
									   int restrictWidth,
									   int restrictHeight,
									   EFBPictureSize pictureSize,
									   string userID) : base(facebookManager) {
			// Set up parameter
			this._pictureSize = pictureSize;
			this._restrictWidth = restrictWidth;
			this._restrictHeight = restrictHeight;
			this._userID = userID;
			this._requestHandle = requestHandle;
			// Replaces the handle's delegates, so the results of any call made through this handle
			// come back to this object.
			_requestHandle.md_onFBRequestError = OnFBRequestError;
			_requestHandle.md_onSuccessRequest = OnSuccessRequest;
		}
		
		/// <summary>
		/// Takes (error, userID, texture). A delivered texture becomes the callback's to keep; with
		/// no callback set, a successful texture is destroyed instead.
		/// </summary>
		public D_OnFacebookLoadProfilePicture md_callbackOnLoadProfilePicture
		{
			set;
			private get;
		}
		
		public string m_requestUserID
		{
			get { return this._userID;}
		}

	    private string GetStringEnumSize(EFBPictureSize size) {
		    switch (size){
			    case EFBPictureSize.SQUARE:
				    return "square";
			    case EFBPictureSize.SMALL:
				    return "small";
			    case EFBPictureSize.NORMAL:
				    return "normal";
			    case EFBPictureSize.LARGE:
				    return "large";
			    default:
				    return "square";
		    }
	    }

        // Utility
        private bool ShouldWeRetryAgain() {
	        // The count rises before each send, so failures of attempts 1 and 2 are retried and
	        // the third failure is final.
	        return _retryCount < 3;
        }
        
        // override
        protected override void InternalStartRequest() {
	        pm_facebookManager.StartCoroutine(RequestProfilePicture(0f));
        }
        
        // Internal use
        private IEnumerator RequestProfilePicture(float delay) {

	        _retryCount++;

	        // The delay drains by Time.deltaTime each frame, so 1f waits about one second of
	        // scaled time and 0f sends right away.
	        while (delay > 0f) {
		        delay -= Time.deltaTime;
		        yield return null;
	        }

	        WWWForm form = new WWWForm();
	        if (_pictureSize != EFBPictureSize.NONE) {
		        form.AddField("type", GetStringEnumSize(_pictureSize));
	        }

	        form.AddField("height", _restrictHeight);
	        form.AddField("width", _restrictWidth);

	        // Results come back later through the handle's OnFBResultCallBack rather than here.
	        pm_facebookManager.API(_userID + "/picture", HttpMethod.GET, _requestHandle.OnFBResultCallBack, form);

        }
        
        private void OnSuccessRequest(FBResult result, Dictionary<string, object> jsonDict) {
	        if (md_callbackOnLoadProfilePicture != null) {
		        md_callbackOnLoadProfilePicture(null, _userID, result.Texture);
	        } else {
		        Object.Destroy(result.Texture);
	        }
        }

        private void OnFBRequestError(FBRequestError error) {
	        if (ShouldWeRetryAgain()) {
		        pm_facebookManager.StartCoroutine(RequestProfilePicture(1f));
	        } else {
		        if (md_callbackOnLoadProfilePicture != null) {
			        md_callbackOnLoadProfilePicture(error, _userID, null);
		        }
	        }
        }
    }
}
