/*
 * Turns one Facebook SDK result into one of two outcomes. One is a success callback that gets the
 * result and its parsed JSON. The other is an error callback that gets an FBRequestError.
 * OnFBResultCallBack is handed to the SDK as the callback, and the owning request sets
 * md_onSuccessRequest and md_onFBRequestError before the response arrives. If the delegate for an
 * outcome is unset, that outcome is dropped silently.
 */
namespace Fenrivel.Facebook
{
    using System.Collections.Generic;
    using JsonFx.Json;
    using UnityEngine;
    using System;
    using global::Facebook;

    /// <summary>
    /// Handle the FBRequest result and error.
    /// </summary>
    public class FBAutomateRequestHandle
    {
        public FBAutomateRequestHandle()
        {
        }

        /// <summary>
        /// This can only be set from outside and is read only by InternalOnSuccessRequest. The
        /// dictionary passed to it can be null when the response text is not a JSON object, for
        /// example a texture response.
        /// </summary>
        public Action<FBResult, Dictionary<string, object>> md_onSuccessRequest { private get; set; }

        //-------------- Error Handle -------------------------//

        public Action<FBRequestError> md_onFBRequestError { private get; set; }

        private void InternalOnSuccessRequest(FBResult result, Dictionary<string, object> jsonDict)
        {
            if (md_onSuccessRequest != null)
            {
                md_onSuccessRequest(result, jsonDict);
            }
        }

        private void InternalOnFBRequestError(FBRequestError error) 
        {
            if (md_onFBRequestError != null)
            {
                md_onFBRequestError(error);
            }
        }

        public void OnFBResultCallBack(FBResult result)
        {
            if (String.IsNullOrEmpty(result.Error))
            {
                // This stays null when the text is empty, is not valid JSON, or is JSON that is
                // not an object, because the as-cast turns an array into null. Parse exceptions
                // are swallowed here.
                Dictionary<string, object> jsonDict = null;
                if (!String.IsNullOrEmpty(result.Text))
                {
                    try
                    {
                        jsonDict = JsonFx.Json.JsonReader.Deserialize(result.Text) as Dictionary<string, object>;
                    }
                    catch
                    {
                        jsonDict = null;
                    }
                }
                
                // A body with a top-level "error" key counts as a failure even though the
                // transport reported no error.
                if (jsonDict != null && jsonDict.ContainsKey("error"))
                {
                    var error = FBRequestError.JsonToFBRequestError(jsonDict["error"]);
                    InternalOnFBRequestError(error);
                }
                else
                {
                    // Success needs either a texture or non-empty text, so text that could not be
                    // parsed still counts as success with a null dictionary.
                    if (result.Texture == null && String.IsNullOrEmpty(result.Text))
                    {
                        // API call success but cannot find text or texture...
                        InternalOnFBRequestError(new FBRequestError("Unknown Error", "Unknown Type", int.MinValue));
                    }
                    else
                    {
                        InternalOnSuccessRequest(result, jsonDict);
                    }
                }
            }
            else
            {
                // Http error...
                FBRequestError error = new FBRequestError(result.Error, "HttpError", FBRequestError.GetHttpErrorCode());
                // The error built above carries the code from GetHttpErrorCode, so its m_type
                // resolves to HttpError.
                InternalOnFBRequestError(error);
            }
        }
    }
}
