// Stand-in for the Facebook SDK for Unity (FB, FBResult, its delegates, Facebook.HttpMethod and
// OGActionType): Login signs in the one local user set in facebook.json in the data folder, e.g.
// {"id": "1", "first_name": "Ann", "last_name": "Lee", "email": "...", "access_token": "..."}
// (no file: the login is cancelled), and Graph calls about that user answer from it. The sign-in is
// kept in facebook-session.json in the data folder, which Init restores, until Logout. Posts and app
// requests are accepted and printed. Callbacks come in the next frame, as the SDK's do.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook;
using UnityEngine;
using UnityEngine.Internal;

namespace Facebook
{
    public enum HttpMethod { GET, POST }
    public enum OGActionType { Send, AskFor, Turn }
}

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
    public FBResult(string text, string error = null) { Text = text; Error = error; }
    internal FBResult(Texture2D texture) : this("") { Texture = texture; }

    public string Text { get; private set; }
    public string Error { get; private set; }
    public Texture2D Texture { get; private set; }
}

public static class FB
{
    static Dictionary<string, string> _user;
    static int _requestCount;

    public static bool IsLoggedIn { get { return _user != null; } }
    public static string UserId { get { return Field(_user, "id"); } }
    public static string AccessToken { get { return Field(_user, "access_token"); } }
    public static string AppId { get { return Field(ReadSettings(), "app_id"); } }

    static string Field(Dictionary<string, string> fields, string key)
    {
        string value;
        return fields != null && fields.TryGetValue(key, out value) ? value : "";
    }

    static string SessionPath { get { return Path.Combine(Engine.DataPath, "facebook-session.json"); } }

    static Dictionary<string, string> ReadSettings(string file = "facebook.json")
    {
        var path = Path.Combine(Engine.DataPath, file);
        if (!File.Exists(path)) return null;
        using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
            return doc.RootElement.EnumerateObject().ToDictionary(p => p.Name,
                p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
    }

    static void Answer(FacebookDelegate callback, FBResult result)
    {
        if (callback != null) Engine.SendPluginMessage(() => callback(result));
    }

    static string Json(object value) { return JsonSerializer.Serialize(value); }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        _user = ReadSettings("facebook-session.json");
        if (onInitComplete != null) Engine.SendPluginMessage(() => onInitComplete());
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        _user = ReadSettings();
        if (_user == null)
        {
            Debug.Log("Facebook: no facebook.json in the data folder, the login is cancelled");
            Answer(callback, new FBResult(Json(new { is_logged_in = false, cancelled = true })));
            return;
        }
        File.WriteAllText(SessionPath, Json(_user));
        Debug.Log("Facebook: signed in as " + Field(_user, "first_name") + " " + Field(_user, "last_name") + " (" + UserId + ")");
        Answer(callback, new FBResult(Json(new { is_logged_in = true, user_id = UserId, access_token = AccessToken })));
    }

    public static void Logout() { _user = null; File.Delete(SessionPath); }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Answer(callback, Graph(query, method, formData ?? new Dictionary<string, string>()));
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        Answer(callback, Graph(query, method, formData == null ? new Dictionary<string, string>() : formData.fields));
    }

    /// <summary>The Graph API about the signed-in user: its fields, any user's picture (a blank texture), photo and feed posts.</summary>
    static FBResult Graph(string query, HttpMethod method, Dictionary<string, string> form)
    {
        var args = new Dictionary<string, string>(form);
        var parts = query.Split('?');
        if (parts.Length > 1)
            foreach (var pair in parts[1].Split('&').Select(a => a.Split('=')).Where(a => a.Length == 2))
                args[pair[0]] = WWW.UnEscapeURL(pair[1]);
        var path = parts[0].Trim('/').Split('/');
        var node = path[0] == "me" ? UserId : path[0];
        if (!IsLoggedIn)
            return GraphError("An active access token must be used to query information about the current user.", "OAuthException", 2500);
        if (method == HttpMethod.GET && path.Length == 1 && node == UserId)
        {
            string fields;
            var answer = new Dictionary<string, string>();
            foreach (var f in (args.TryGetValue("fields", out fields) ? fields : "id,first_name,last_name").Split(',').Append("id"))
                if (_user.ContainsKey(f)) answer[f] = _user[f];
            return new FBResult(Json(answer));
        }
        if (method == HttpMethod.GET && path.Length == 2 && path[1] == "picture")
        {
            int width, height;
            return new FBResult(new Texture2D(int.TryParse(Field(args, "width"), out width) ? width : 50,
                int.TryParse(Field(args, "height"), out height) ? height : 50) { name = node + "/picture" });
        }
        if (method == HttpMethod.POST && path.Length == 2 && node == UserId && (path[1] == "photos" || path[1] == "feed"))
        {
            Debug.Log("Facebook: posted to " + path[1] + ": " + string.Join(", ", args.Select(a => a.Key + "=" + a.Value)));
            return new FBResult(Json(new { id = node + "_" + ++_requestCount }));
        }
        return GraphError("Unsupported " + method + " request: " + query, "GraphMethodException", 100);
    }

    static FBResult GraphError(string message, string type, int code)
    {
        return new FBResult(Json(new { error = new { message = message, type = type, code = code } }), "400 Bad Request");
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string filters = "", string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        AppRequest(message + " (" + actionType + " " + objectId + ")", (string[])null, filters, excludeIds, maxRecipients, data, title, callback);
    }

    public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        to = to ?? new string[0];
        Debug.Log("Facebook: app request \"" + title + "\": " + message + " to [" + string.Join(",", to) + "] " + filters);
        Answer(callback, new FBResult(Json(new { request = (++_requestCount).ToString(), to = to })));
    }
}
