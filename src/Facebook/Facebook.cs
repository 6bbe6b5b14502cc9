/*
 * Declares the Facebook login, error, score and leaderboard enums and the callback types that
 * report results. The request callbacks take a nullable FBRequestError first, followed by the
 * loaded data.
 */
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Facebook;
using System.Collections.Generic;
using Fenrivel.Facebook.Request;
using JsonFx.Json;

namespace Fenrivel.Facebook
{
    public enum ELoginResult
    {
        SUCCESS,
        ALREADY_LOGIN,
        ERROR
    }

    /// <summary>
    /// The values are set explicitly from 0 to 11, so reordering the names keeps their numbers.
    /// </summary>
    public enum EFBRequestErrorType
    {
        None = 0,
        Unknown = 1,
        OAuthException = 2,
        APISession = 3,
        APIUnknown = 4,
        APIService = 5,
        APITooManyCalls = 6,
        APIUserTooManyCalls = 7,
        APIPermissionDenied = 8,
        APIPermissionError = 9,
        APICallSuccessButReturnError = 10,
        HttpError = 11
    }

    public enum ENextScoreDirection
    {
        FORWARD,
        BACKWARD
    }
    /// <summary>
    /// NONE is -1, so SCORE, NUT and DISTANCE take 0, 1 and 2.
    /// </summary>
    public enum EScoreType
    {
        NONE = -1,
        SCORE,
        NUT,
        DISTANCE

    }

    public enum EValidateLogin
    {
        SUCCESS,
        ERROR,
        NOT_LOGIN
    }

    public enum ELeaderboardTimestamp
    {
        THIS_WEEK,
        LAST_WEEK
    }

    public delegate void OnResquestProfilePictureSuccess( FacebookProfilePictureCollection profilePictureCollection, string fbID, Texture2D profilePicture );

    public delegate void OnRequestProfilePictureError( FacebookProfilePictureCollection profilePictureCollection, string fbID, FBRequestError err );


    public delegate void D_OnFacebookInitialize( bool isFBAlreadyLoginFromExternal );

    /// <summary>
    /// The error parameter is declared nullable, so the delegate can be invoked with null in that
    /// position.
    /// </summary>
    public delegate void D_OnFacebookLoadProfile( FBRequestError? error, string userID, Texture2D profilePicture, string name);

    public delegate void OnFBLeaderboardFinishLoadScores( FBRequestError? error, FacebookLeaderboard leaderboard );
}

namespace Fenrivel.Facebook.Request
{
    /// <summary>
    /// The request callbacks below follow the same shape: a nullable error first, then the result
    /// data.
    /// </summary>
    public delegate void D_OnFacebookLoadProfilePicture( FBRequestError? error, string userID, Texture2D profilePicture);

    public delegate void D_OnFinishRequestProfileInfo( FBRequestError? error, string userID, ProfileInfo profileInfo );

    public delegate void D_OnFinishRequestScores( FBRequestError? error, List<FBScoreObj> noProfilePicturesScores );
}
