// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service. It logs in the phone's Facebook
// account that the host gives (none: the login comes back cancelled), answers the /me profile
// request and holds the access token.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    /// <summary>An account signed in on the phone.</summary>
    public class FacebookAccount
    {
        public string id, name, token;
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    public static class FB
    {
        /// <summary>The phone's account, given by the host; null when there is none.</summary>
        public static FacebookAccount PhoneAccount;

        static HideUnityDelegate hideUnity;

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            hideUnity = onHideUnity;
            onInitComplete();
        }

        public static void ActivateApp() { Debug.Log("Facebook: app activated"); }

        /// <summary>The login dialog covers the game while it is shown.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            hideUnity?.Invoke(false);
            Console.WriteLine("[facebook] login " + (PhoneAccount == null ? "cancelled" : PhoneAccount.name) + " (" + string.Join(", ", permissions) + ")");
            hideUnity?.Invoke(true);
            if (PhoneAccount == null)
            {
                callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
                return;
            }
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = PhoneAccount.token, UserId = PhoneAccount.id };
            var raw = new Dictionary<string, object> { { "access_token", PhoneAccount.token }, { "user_id", PhoneAccount.id }, { "granted_permissions", permissions } };
            callback(new Result { RawResult = JsonConvert.SerializeObject(raw), ResultDictionary = raw });
        }

        /// <summary>Answers /me with the fields asked for (id, name, picture).</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // Answers locally, and only to GET /me; the SDK's FB.API sends any Graph API path and
            // method over the network.
            string[] parts = query.Split('?');
            if (AccessToken.CurrentAccessToken == null || PhoneAccount == null)
            {
                callback(new Result { Error = "An active access token must be used to query information about the current user." });
                return;
            }
            if (parts[0] != "/me" || method != HttpMethod.GET)
            {
                callback(new Result { Error = "Unsupported request: " + method + " " + parts[0] });
                return;
            }
            var profile = new Dictionary<string, object>
            {
                { "id", PhoneAccount.id },
                { "name", PhoneAccount.name },
                { "picture", "https://graph.facebook.com/" + PhoneAccount.id + "/picture" }
            };
            string[] fields = parts.Length > 1 && parts[1].StartsWith("fields=") ? parts[1].Substring(7).Split(',') : new[] { "id", "name" };
            var result = profile.Where(p => fields.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
            callback(new Result { RawResult = JsonConvert.SerializeObject(result), ResultDictionary = result });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }
    }
}
