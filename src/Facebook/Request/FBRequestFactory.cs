/*
 * Static builders that create each request type with a fresh FBAutomateRequestHandle and attach
 * the caller's callback. They return the request unstarted, so the caller must call StartRequest.
 * The picture-and-name builders create both sub-requests themselves and hand them to
 * FBRequestProfilePictureAndName, which reports through a D_OnFacebookLoadProfile callback.
 */
namespace Fenrivel.Facebook.Request
{
    using System;

    public static class FBRequestFactory
    {
        public static FBRequestUpdateScore BuildFBRequestUpdateScore(FacebookManager facebookManager, int score, Action<FBRequestError?> callback)
        {
            // Every builder creates its own handle. FBRequestProfileInfo, for one, overwrites its
            // handle's success and error delegates in its constructor, so a shared handle would
            // send results to the wrong request.
            var handle = new FBAutomateRequestHandle();

            var request = new FBRequestUpdateScore(score, handle, facebookManager);
            request.md_onUpdateScoreCallback = callback;
            return request;
        }

        public static FBRequestProfileInfo BuildeFBRequestProfileInfo(FacebookManager facebookManager, string userID, D_OnFinishRequestProfileInfo callback)
        {
            var handle = new FBAutomateRequestHandle();

            var request = new FBRequestProfileInfo(facebookManager, userID, handle);
            // The callback is set after construction but before any StartRequest. Because
            // FBRequestProfileInfo checks it only when a response arrives, it is in place by then.
            request.md_onFinishRequestProfileInfo = callback;
            return request;
        }

        /// <summary>
        /// The three overloads differ only in picture options. This one passes an explicit size and
        /// width and height limits, the next passes width and height only, and the third passes
        /// neither.
        /// </summary>
        public static FBRequestProfilePicture BuildFBRequestProfilePicture(
                                                                 FacebookManager facebookManager,
                                                                 int restrictWidth,
                                                                 int restrictHeight,
                                                                 EFBPictureSize pictureSize,
                                                                 string fb_userID,
                                                                 D_OnFacebookLoadProfilePicture callback)
        {
            var handle = new FBAutomateRequestHandle();

            var request = new FBRequestProfilePicture(facebookManager, handle, restrictWidth, restrictHeight, pictureSize, fb_userID);
            request.md_callbackOnLoadProfilePicture = callback;
            return request;
        }

        public static FBRequestProfilePicture BuildFBRequestProfilePicture(
                                                                 FacebookManager facebookManager,
                                                                 int restrictWidth,
                                                                 int restrictHeight,
                                                                 string fb_userID,
                                                                 D_OnFacebookLoadProfilePicture callback)
        {
            var handle = new FBAutomateRequestHandle();

            // This is the overload FacebookProfilePictureCollection uses, with its configured
            // width and height.
            var request = new FBRequestProfilePicture(facebookManager, handle, restrictWidth, restrictHeight, fb_userID);
            request.md_callbackOnLoadProfilePicture = callback;
            return request;
        }

        public static FBRequestProfilePicture BuildFBRequestProfilePicture(
                                                                FacebookManager facebookManager,
                                                                string fb_userID,
                                                                D_OnFacebookLoadProfilePicture callback)
        {
            var handle = new FBAutomateRequestHandle();

            var request = new FBRequestProfilePicture(facebookManager, handle, fb_userID);
            request.md_callbackOnLoadProfilePicture = callback;
            return request;
        }

        public static FBRequestScores BuildFBRequestScores(FacebookManager facebookManager, D_OnFinishRequestScores callback)
        {
            var handle = new FBAutomateRequestHandle();

            var request = new FBRequestScores(facebookManager, handle);
            request.md_onFinishRequestScores = callback;
            return request;
        }

        public static FBRequestProfilePictureAndName BuildFBRequestProfilePictureAndName(
                                                                FacebookManager facebookManager,
                                                                string fb_userID,
                                                                D_OnFacebookLoadProfile callback)
        {
            // Two separate handles are needed because the info request and the picture request
            // each take over their own handle's delegates.
            var handleForRequestProfileInfo = new FBAutomateRequestHandle();
            var handleForRequestProfilePicture = new FBAutomateRequestHandle();

            var requestProfileInfo = new FBRequestProfileInfo(facebookManager, fb_userID, handleForRequestProfileInfo);
            var requestProfilePicture = new FBRequestProfilePicture(facebookManager, handleForRequestProfilePicture, fb_userID);

            // Neither sub-request is started here; both are handed over unstarted.
            var request = new FBRequestProfilePictureAndName(facebookManager, requestProfileInfo, requestProfilePicture);
            request.md_OnFacebookLoadProfile = callback;
            return request;
        }

        public static FBRequestProfilePictureAndName BuildFBRequestProfilePictureAndName(
                                                                FacebookManager facebookManager,
                                                                EFBPictureSize pictureSize,
                                                                int restrictWidth,
                                                                int restrictHeight,
                                                                string fb_userID,
                                                                D_OnFacebookLoadProfile callback)
        {
            var handleForRequestProfileInfo = new FBAutomateRequestHandle();
            var handleForRequestProfilePicture = new FBAutomateRequestHandle();

            var requestProfileInfo = new FBRequestProfileInfo(facebookManager, fb_userID, handleForRequestProfileInfo);
            // The constructor takes pictureSize before the width and height, which is a different
            // order from this builder's own parameters.
            var requestProfilePicture = new FBRequestProfilePicture(facebookManager, handleForRequestProfilePicture, restrictWidth, restrictHeight, pictureSize, fb_userID);

            var request = new FBRequestProfilePictureAndName(facebookManager, requestProfileInfo, requestProfilePicture);
            request.md_OnFacebookLoadProfile = callback;
            return request;
        }
    }
}
