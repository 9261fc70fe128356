// Stand-in for the Play Games plug-in (GooglePlayGames, .BasicApi, .BasicApi.Multiplayer), a sign-in
// service. Authenticate signs in the phone's player that the host gives; unlocked achievements and
// each leaderboard's best score are kept in playgames.json in the save folder; the two screens print
// what they would list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        internal readonly string userName, idToken, imageUrl;

        public PlayGamesLocalUser(string userName, string idToken, string imageUrl)
        {
            this.userName = userName;
            this.idToken = idToken;
            this.imageUrl = imageUrl;
        }

        public bool authenticated { get; internal set; }

        /// <summary>Only when the configuration asked for it.</summary>
        public string GetIdToken()
        {
            return authenticated && PlayGamesPlatform.Instance.config.idToken ? idToken : null;
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>The player signed in on the phone, given by the host; null when there is none.</summary>
        public static PlayGamesLocalUser PhonePlayer;
        public static bool DebugLogEnabled;

        /// <summary>
        /// Null until InitializeInstance runs, so Activate then sets Social.Active to null. The
        /// plug-in's Instance builds one with the default configuration when it is first asked for.
        /// </summary>
        public static PlayGamesPlatform Instance { get; private set; }

        internal readonly PlayGamesClientConfiguration config;
        PlayGamesLocalUser user = new PlayGamesLocalUser(null, null, null);
        State state;

        class State
        {
            public List<string> Achievements = new List<string>();
            public Dictionary<string, long> Leaderboards = new Dictionary<string, long>();
        }

        PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            this.config = config;
            state = File.Exists(FilePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(FilePath)) : new State();
        }

        static string FilePath { get { return Path.Combine(Engine.SaveFolder, "playgames.json"); } }

        void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(state)); }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        /// <summary>
        /// Calls back before returning and shows no sign-in screen. The plug-in answers later, once
        /// its sign-in has finished.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            if (PhonePlayer != null)
            {
                user = PhonePlayer;
                user.authenticated = true;
            }
            if (DebugLogEnabled) Debug.Log("PlayGames: authenticated " + user.authenticated);
            callback(user.authenticated);
        }

        public void SignOut() { user.authenticated = false; }

        public string GetUserDisplayName() { return user.authenticated ? user.userName : ""; }
        public string GetUserImageUrl() { return user.authenticated ? user.imageUrl : null; }

        public Achievement GetAchievement(string achievementId)
        {
            return new Achievement { Id = achievementId, IsUnlocked = state.Achievements.Contains(achievementId) };
        }

        /// <summary>An achievement unlocks when reported at 100 %.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated) { callback(false); return; }
            if (progress >= 100 && !state.Achievements.Contains(achievementID))
            {
                state.Achievements.Add(achievementID);
                Save();
            }
            callback(true);
        }

        /// <summary>The board keeps the best score.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback(false); return; }
            if (!state.Leaderboards.TryGetValue(board, out long best) || score > best)
            {
                state.Leaderboards[board] = score;
                Save();
            }
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            if (!user.authenticated) { Debug.Log("PlayGames: not signed in, no achievements screen"); return; }
            Console.WriteLine("[achievements] " + (state.Achievements.Count == 0 ? "none unlocked" : "unlocked: " + string.Join(", ", state.Achievements)));
        }

        public void ShowLeaderboardUI()
        {
            if (!user.authenticated) { Debug.Log("PlayGames: not signed in, no leaderboard screen"); return; }
            Console.WriteLine("[leaderboard] " + (state.Leaderboards.Count == 0 ? "no scores" : string.Join(", ", state.Leaderboards.Select(b => b.Key + " best " + b.Value))));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.BasicApi.Multiplayer;

    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);

    public class Achievement
    {
        public string Id;
        public bool IsUnlocked;
    }

    public class PlayGamesClientConfiguration
    {
        internal bool email, idToken, serverAuthCode;
        /// <summary>
        /// Kept but never called here. The plug-in calls them when an invitation or a turn-based
        /// match arrives.
        /// </summary>
        internal InvitationReceivedDelegate invitationDelegate;
        internal MatchDelegate matchDelegate;

        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

            public Builder RequestEmail() { config.email = true; return this; }
            public Builder RequestIdToken() { config.idToken = true; return this; }
            /// <summary>
            /// forceRefresh is ignored here. The plug-in uses it to ask for a fresh server auth
            /// code.
            /// </summary>
            public Builder RequestServerAuthCode(bool forceRefresh) { config.serverAuthCode = true; return this; }
            public Builder WithInvitationDelegate(InvitationReceivedDelegate d) { config.invitationDelegate = d; return this; }
            public Builder WithMatchDelegate(MatchDelegate d) { config.matchDelegate = d; return this; }
            public PlayGamesClientConfiguration Build() { return config; }
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
    public class TurnBasedMatch { }
}
