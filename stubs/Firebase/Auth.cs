// Stand-in for Firebase Authentication (Firebase.Auth), a sign-in service. The signed-in user is
// kept in firebase_auth.json in the save folder; an anonymous sign-in resumes it, and a credential
// always gives the same user id for the same provider and token.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Firebase.Auth
{
    public sealed class FirebaseUser
    {
        public string UserId;
        public string ProviderId;
        public string DisplayName;
        public string Email;
        public Uri PhotoUrl;
    }

    public class Credential
    {
        internal readonly string provider, token;

        internal Credential(string provider, string token) { this.provider = provider; this.token = token; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) { return new Credential("facebook.com", accessToken); }
    }

    public static class GoogleAuthProvider
    {
        /// <summary>
        /// The access token argument is ignored; Firebase's own provider builds the credential from
        /// both tokens.
        /// </summary>
        public static Credential GetCredential(string idToken, string accessToken) { return new Credential("google.com", idToken); }
    }

    public sealed class FirebaseAuth
    {
        static FirebaseAuth instance;

        static string FilePath { get { return Path.Combine(Engine.SaveFolder, "firebase_auth.json"); } }

        public static FirebaseAuth DefaultInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FirebaseAuth();
                    if (File.Exists(FilePath)) instance.CurrentUser = JsonConvert.DeserializeObject<FirebaseUser>(File.ReadAllText(FilePath));
                }
                return instance;
            }
        }

        public FirebaseUser CurrentUser { get; private set; }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            if (CurrentUser == null || CurrentUser.ProviderId != "anonymous")
                SignIn("anonymous", Guid.NewGuid().ToString("N").Substring(0, 28));
            return Task.FromResult(CurrentUser);
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (string.IsNullOrEmpty(credential.token))
                return Task.FromException<FirebaseUser>(new InvalidOperationException("The supplied auth credential is malformed."));
            // The user id is a hash of provider and token, the same on every run; real Firebase
            // assigns user ids on its servers.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.provider + ":" + credential.token));
            SignIn(credential.provider, Convert.ToHexString(hash).Substring(0, 28).ToLowerInvariant());
            return Task.FromResult(CurrentUser);
        }

        public void SignOut()
        {
            CurrentUser = null;
            File.Delete(FilePath);
        }

        void SignIn(string provider, string userId)
        {
            CurrentUser = new FirebaseUser { UserId = userId, ProviderId = provider };
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(CurrentUser));
        }
    }
}
