/*
 * An immutable value that describes a failed Facebook request: message, type text, numeric code,
 * and a category derived from the code. JsonToFBRequestError builds one from the "error" element
 * of a parsed response. When that element has an unrecognised shape, it falls back to code
 * int.MinValue, whose category is Unknown. Two negative codes mark locally detected cases: -1000
 * for HTTP failures and -1001 for an error payload that is a plain string. Callbacks in this code
 * pass it as FBRequestError?, and null there means the request succeeded.
 */
namespace Fenrivel.Facebook
{
    using UnityEngine;
    using System.Collections.Generic;

    public struct FBRequestError
    {
        private string _message;
        private string _typeDescription;
        private EFBRequestErrorType _type;
        private int _code;

        public FBRequestError(string message, string typeDescription, int code)
        {
            this._message = message;
            this._typeDescription = typeDescription;
            // The category is derived from the code once, here, so any value built through this
            // constructor has an m_type that matches its m_code.
            this._type = GetFBRequestErrorType(code);
            this._code = code;
        }

        public string m_message
        {
            get
            {
                return _message;
            }
        }

        public string m_typeDescription
        {
            get
            {
                return _typeDescription;
            }
        }

        public EFBRequestErrorType m_type
        {
            get
            {
                return _type;
            }
        }

        public int m_code
        {
            get
            {
                return _code;
            }
        }

        //------------ Static ---------------------------//
        public static int GetHttpErrorCode()
        {
            return -1000;
        }

        public static int GetAPICallSuccessButReturnErrorCode()
        {
            return -1001;
        }

        /// <summary>
        /// Maps numeric codes to categories. For example, 190 gives OAuthException, 250 falls in
        /// the 200–299 range and gives APIPermissionError, and int.MinValue matches no branch and
        /// gives Unknown.
        /// </summary>
        public static EFBRequestErrorType GetFBRequestErrorType(int code)
        {
            if (code == 190)
            {
                return EFBRequestErrorType.OAuthException;
            }
            else if (code == 102)
            {
                return EFBRequestErrorType.APISession;
            }
            else if (code == 1)
            {
                return EFBRequestErrorType.APIUnknown;
            }
            else if (code == 2)
            {
                return EFBRequestErrorType.APIService;
            }
            else if (code == 4)
            {
                return EFBRequestErrorType.APITooManyCalls;
            }
            else if (code == 17)
            {
                return EFBRequestErrorType.APIUserTooManyCalls;
            }
            else if (code == 10)
            {
                return EFBRequestErrorType.APIPermissionDenied;
            }
            else if (code >= 200 && code <= 299)
            {
                return EFBRequestErrorType.APIPermissionError;
            }
            else if (code == GetAPICallSuccessButReturnErrorCode())
            {
                return EFBRequestErrorType.APICallSuccessButReturnError;
            }
            else if (code == GetHttpErrorCode())
            {
                return EFBRequestErrorType.HttpError;
            }
            else
            {
                return EFBRequestErrorType.Unknown;
            }
        }

        public static FBRequestError JsonToFBRequestError(object jsonObj)
        {
            // A null error element still produces an error value, with a null message and type and
            // code int.MinValue.
            if (jsonObj == null)
            {
                return new FBRequestError(null, null, int.MinValue);
            }

            Dictionary<string, object> dict = jsonObj as Dictionary<string, object>;

            if (dict != null)
            {
                // All three keys must be present. An error object missing any of them becomes the
                // generic "Unknown Error" with code int.MinValue.
                if (dict.ContainsKey("message") && dict.ContainsKey("type") && dict.ContainsKey("code"))
                {
                    string message = dict["message"] as string;
                    string typeDescription = dict["type"] as string;
                    // This is a direct unboxing cast, so it succeeds only when the deserializer
                    // stored the code as a boxed int. Any other numeric type throws
                    // InvalidCastException here.
                    int code = (int)dict["code"];

                    return new FBRequestError(message, typeDescription, code);
                }
                else
                {
                    return new FBRequestError("Unknown Error", "Unknown Type", int.MinValue);
                }
            }
            else if (jsonObj is string)
            {
                return new FBRequestError(jsonObj as string, "API call success but return error.", GetAPICallSuccessButReturnErrorCode());
            }
            else
            {
                return new FBRequestError("Unknown Error", "Unknown Type", int.MinValue);
            }
        }

        public override string ToString()
        {
            // The value printed after the "m_type=" label is the type description text, not the
            // enum category.
            return string.Format("[FBRequestError: m_message={0}, m_type={1}, m_code={2}]", m_message, m_typeDescription, m_code);
        }
    }
}
