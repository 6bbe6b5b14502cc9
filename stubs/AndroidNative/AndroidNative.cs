// Stand-in for Stan's Assets' Android Native (SA_Singleton, GooglePlayConnection, GooglePlayManager,
// GooglePlayConnectionResult, and UnionAssets.FLE's EventDispatcher and CEvent): there are no Google
// Play services here, so Google Play games is never connected and connect() reports a failed
// connection (in the next frame); the game's copies of the event delegates and result codes are used.
using System;
using System.Collections.Generic;
using UnionAssets.FLE;
using UnityEngine;
using UnityEngine.Internal;

namespace UnionAssets.FLE
{
    public class CEvent
    {
        public CEvent(object data) { this.data = data; }
        public object data { get; private set; }
    }

    public class EventDispatcher : MonoBehaviour
    {
        readonly Dictionary<string, List<Delegate>> _listeners = new Dictionary<string, List<Delegate>>();

        public void addEventListener(string eventName, EventHandlerFunction handler) { Listeners(eventName).Add(handler); }
        public void addEventListener(string eventName, DataEventHandlerFunction handler) { Listeners(eventName).Add(handler); }

        List<Delegate> Listeners(string eventName)
        {
            List<Delegate> list;
            if (!_listeners.TryGetValue(eventName, out list)) _listeners[eventName] = list = new List<Delegate>();
            return list;
        }

        internal void dispatch(string eventName, object data)
        {
            foreach (var handler in Listeners(eventName).ToArray())
            {
                if (handler is EventHandlerFunction) ((EventHandlerFunction)handler)();
                else ((DataEventHandlerFunction)handler)(new CEvent(data));
            }
        }
    }
}

public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
    static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}

public class GooglePlayConnectionResult
{
    public GooglePlayConnectionResult(GP_GamesActivityResultCodes code) { this.code = code; }
    public GP_GamesActivityResultCodes code { get; private set; }
    public override string ToString() { return "Google Play connection failed: " + code; }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public void connect()
    {
        Debug.Log("Google Play games: no Google Play services here, not connected");
        Engine.SendPluginMessage(() => dispatch("connection_result_received", new GooglePlayConnectionResult(GP_GamesActivityResultCodes.RESULT_SIGN_IN_FAILED)));
    }
}

/// <summary>Google Play games calls; with no connection, none of them reaches a service.</summary>
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    static void NotConnected(string call) { Debug.Log("Google Play games: not connected, " + call + " is dropped"); }

    public void reportAchievementById(string achievementId) { NotConnected("reportAchievementById " + achievementId); }
    public void submitScoreById(string leaderboardId, int score) { NotConnected("submitScoreById " + leaderboardId); }
    public void showAchievementsUI() { NotConnected("showAchievementsUI"); }
    public void showLeaderBoardsUI() { NotConnected("showLeaderBoardsUI"); }
}
