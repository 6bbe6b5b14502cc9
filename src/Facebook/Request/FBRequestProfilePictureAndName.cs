/*
 * Combines a profile-info request and a profile-picture request into one result of user ID,
 * picture and name. The constructor takes over both child requests' completion callbacks. Starting
 * launches both at once, so their results may arrive in either order. Each success stores its part
 * and sets a flag, and whichever arrives second finds both flags set and reports. The first error
 * sets _hasError and reports once with a null picture and name; every later child result is then
 * dropped, and any picture texture is destroyed.
 */
using UnityEngine;

namespace Fenrivel.Facebook.Request {
    public class FBRequestProfilePictureAndName : FBRequestBase {

	    private FBRequestProfilePicture _requestProfilePicture;
	    private FBRequestProfileInfo _requestProfileInfo;

	    // data member
	    private bool _hasError;
	    private Texture2D _profilePicture;
	    private ProfileInfo _profileInfo;
	    private bool _isFinishLoadProfileInfo;
	    private bool _isFinishLoadProfilePicture;
	
        // constructor
        public FBRequestProfilePictureAndName(FacebookManager facebookManager,
											  FBRequestProfileInfo requestProfileInfo,
											  FBRequestProfilePicture requestProfilePicture) : base(facebookManager) {
			// set up parameter
			this._requestProfileInfo = requestProfileInfo;
			_requestProfileInfo.md_onFinishRequestProfileInfo = OnFinishLoadProfileInfo;
			this._requestProfilePicture = requestProfilePicture;
			// This replaces any callback already set on the picture request, since that property
			// holds a single delegate.
			_requestProfilePicture.md_callbackOnLoadProfilePicture = OnFinishLoadProfilePicture;
			// set up data member
			this._hasError = false;
			this._isFinishLoadProfileInfo = false;
			this._isFinishLoadProfilePicture = false;
	    }
	    
	    public D_OnFacebookLoadProfile md_OnFacebookLoadProfile
	    {
		    set;
		    private get;
	    }
	    
	    public  string m_requestUserID 
	    {
		    // The ID comes from the info request, and the success report uses this value rather
		    // than the picture's.
		    get { return this._requestProfileInfo.m_requestUserID;}
	    }
        // event callback
        private void OnFinishLoadProfile(FBRequestError? error, string userID, Texture2D profilePicture, string name){
	        // Without a listener the texture has no owner, so it is destroyed here.
	        if (md_OnFacebookLoadProfile != null) {
		        md_OnFacebookLoadProfile(error, userID, profilePicture, name);
	        } else {
		        if (profilePicture != null) {
			        Object.Destroy(profilePicture);
		        }
	        }
        }

        private void OnFinishLoadProfilePicture(FBRequestError? error, string userID, Texture2D profilePicture){
	        if (_hasError) {
		        if (profilePicture != null) {
			        Object.Destroy(profilePicture);
		        }
		        return;
	        }

	        if (error != null) {
		        // A picture error sets the flag and reports the error once; a later info result is
		        // then ignored.
		        _hasError = true;
		        OnFinishLoadProfile(error, userID, null, null);
		        return;
	        } else {
		        _isFinishLoadProfilePicture = true;
		        _profilePicture = profilePicture;
		        // The picture flag was just set, so this fires only when the info had already
		        // arrived.
		        if (_isFinishLoadProfileInfo && _isFinishLoadProfilePicture) {
			        OnFinishLoadProfile(null, m_requestUserID, _profilePicture, _profileInfo.m_profileName);
		        }
	        }
        }

        private void OnFinishLoadProfileInfo(FBRequestError? error, string userID, ProfileInfo profileInfo) {
	        if (_hasError) {
		        return;
	        }
	        
	        if (error != null) {
		        _hasError = true;
		        // release resource
		        if (_profilePicture != null) {
			        Object.Destroy(_profilePicture);
		        }
		        OnFinishLoadProfile(error, userID, null, null);
		        return;
	        } else {
		        _isFinishLoadProfileInfo = true;
		        _profileInfo = profileInfo;
		        if (_isFinishLoadProfileInfo && _isFinishLoadProfilePicture) {
			        OnFinishLoadProfile(null, m_requestUserID, _profilePicture, _profileInfo.m_profileName);
		        }
	        }
        }		
		
        
        // override
        protected override void InternalStartRequest() {
	        _requestProfileInfo.StartRequest();
	        _requestProfilePicture.StartRequest();
        }
    }
}
