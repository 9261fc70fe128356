/*
 * Loads and stores one player's record in the Firebase Realtime Database under Users/<user id>,
 * which holds a GameData child and a UserData child. Callers set the user id with Set_Auth_UserID
 * and then call ReadUserData. If the record exists, its fields are copied into userNode. Otherwise
 * WriteUserDataForFirstTime builds a default record and writes it. Success is reported through
 * OnDataReceived and failure through OnDataErrorReceived, both raised from inside the database
 * task continuations. Later changes go through SAVE_ON_FIREBASE, which serializes userNode with
 * Json.NET and replaces the whole record.
 */
using UnityEngine;
using Firebase;
using Firebase.Unity.Editor;
using Firebase.Database;
using Newtonsoft.Json;
using FirebaseClasses;
using System;
using Firebase.Auth;
using System.Threading.Tasks;

public class FirebaseDBManager : MonoBehaviour
{
    #region events management
    /// <summary>
    /// Raised after an existing record has been copied into userNode and also after a default
    /// record has been written for the first time, so one handler covers both returning and new
    /// players.
    /// </summary>
    public event EventHandler OnDataReceived;

    /// <summary>
    /// Handlers run on whatever thread runs the calling continuation; nothing here hands the call
    /// to Unity's main thread.
    /// </summary>
    protected void DataReceived(EventArgs e)
    {
        if (OnDataReceived != null)
        {
            OnDataReceived(this, e);
        }
    }

    /// <summary>
    /// Raised when the read task faults, or when the first-time write fails.
    /// </summary>
    public event EventHandler OnDataErrorReceived;

    protected void DataErrorReceived(EventArgs e)
    {
        if (OnDataErrorReceived != null)
        {
            OnDataErrorReceived(this, e);
        }
    }
    #endregion


    #region user and game
    /// <summary>
    /// Path segment names. Reads join them with '/' into child paths such as GameData/Cash,
    /// relative to the Users/&lt;user id&gt; node.
    /// </summary>
    public static string FDB_NODE_USERS   = "Users";
    public static string FDB_NODE_GAMEDATA   = "GameData";
    public static string FDB_NODE_USERDATA   = "UserData";
    #endregion
    #region game
    public static string FDB_NODE_GAMEDATA_CASH = "Cash";
    public static string FDB_NODE_GAMEDATA_FIDGETSOWNED = "FidgetsOwned";
    public static string FDB_NODE_GAMEDATA_HIGHSCORE = "HighScore";
    public static string FDB_NODE_GAMEDATA_NOSLEVEL = "NOSLevel";
    public static string FDB_NODE_GAMEDATA_PLAYERLEVEL = "PlayerLevel";
    #endregion
    #region user
    public static string FDB_NODE_USERDATA_EMAIL   = "Email";
    public static string FDB_NODE_USERDATA_PROVIDER   = "Provider";
    public static string FDB_NODE_USERDATA_USERNAME   = "UserName";
    #endregion
    /// <summary>
    /// In-memory copy of the player's record. Each successful read and each first-time write
    /// replace it with a new object, and SAVE_ON_FIREBASE serializes it whole.
    /// </summary>
    public DB_UserNode userNode;
    /// <summary>
    /// Key of the player's node under Users. Set it through Set_Auth_UserID before any read or
    /// write, because every database path is built from it.
    /// </summary>
    public string auth_userID;

    // Use this for initialization
    public void Init () {
        // Sets the database URL on the default Firebase app through the editor extension; run it
        // before ReadUserData or any write.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://game-database.example/");
    }

    public void Set_Auth_UserID(string userID)
    {
        this.auth_userID = userID;
    }

    public void ReadUserData()
    {
        // Fetches the whole Users/<user id> node in one request and handles the outcome in a
        // continuation.
        FirebaseDatabase.DefaultInstance
            .GetReference(FDB_NODE_USERS + "/" + auth_userID)
            .GetValueAsync().ContinueWith(task => {
                // A faulted read raises OnDataErrorReceived and leaves userNode unchanged.
                if (task.IsFaulted)
                {
                    Debug.Log("FIREBASE DATABASE ReadUserData ? userID=" + auth_userID + " => Task.IsFaulted");
                    DataErrorReceived(EventArgs.Empty);
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("FIREBASE DATABASE ReadUserData ? userID=" + auth_userID + " => Task.IsCompleted");
                    if (task.Result != null)
                    {
                        Debug.Log("FIREBASE DATABASE ReadUserData ? userID=" + auth_userID + " => Task.Result = " + task.Result.ToString());
                        DataSnapshot snapshot = task.Result;
                        // A null Value means no data exists at the path, and that case is treated
                        // as a new player.
                        if (snapshot.Value != null)
                        {
                            // Each field is looked up by a slash-separated path from the snapshot
                            // root. A missing child gives a null value, which ends up as a null
                            // field in userNode.
                            var dbg_Cash = (string)snapshot.Child(FDB_NODE_GAMEDATA + "/" + FDB_NODE_GAMEDATA_CASH)
                                .GetValue(false);
                            var dbg_FidgetsOwned = (string)snapshot.Child(FDB_NODE_GAMEDATA + "/" + FDB_NODE_GAMEDATA_FIDGETSOWNED)
                                .GetValue(false);
                            var dbg_HighScore = (string)snapshot.Child(FDB_NODE_GAMEDATA + "/" + FDB_NODE_GAMEDATA_HIGHSCORE)
                                .GetValue(false);
                            var dbg_NosLevel = (string)snapshot.Child(FDB_NODE_GAMEDATA + "/" + FDB_NODE_GAMEDATA_NOSLEVEL)
                                .GetValue(false);
                            var dbg_PlayerLevel = (string)snapshot.Child(FDB_NODE_GAMEDATA + "/" + FDB_NODE_GAMEDATA_PLAYERLEVEL)
                                .GetValue(false);
                            var dbg_selFid = (string)snapshot.Child(FDB_NODE_GAMEDATA + "/" + "SelectedFidget")
                                .GetValue(false);

                            var dbg_email = (string)snapshot.Child(FDB_NODE_USERDATA + "/" + FDB_NODE_USERDATA_EMAIL)
                                .GetValue(false);
                            var dbg_provider = (string)snapshot.Child(FDB_NODE_USERDATA + "/" + FDB_NODE_USERDATA_PROVIDER)
                                .GetValue(false);
                            var dbg_username = (string)snapshot.Child(FDB_NODE_USERDATA + "/" + FDB_NODE_USERDATA_USERNAME)
                                .GetValue(false);
                            var dbg_game_version = (string)snapshot.Child(FDB_NODE_USERDATA + "/" + "GameVersion")
                               .GetValue(false);

                            
                            // Summary text used only for the debug log below.
                            string info = "DATA FROM FIREBASE: \n" +
                                " -- Cash: " + dbg_Cash + "\n" +
                                " -- Fidgets: " + dbg_FidgetsOwned + "\n" +
                                " -- HighScore: " + dbg_HighScore + "\n" +
                                " -- NosLevel: " + dbg_NosLevel + "\n" +
                                " -- PlayerLevel: " + dbg_PlayerLevel + "\n" +
                                " -- Email: " + dbg_email + "\n" +
                                " -- provider: " + dbg_provider + "\n" +
                                " -- username: " + dbg_username + "\n" +
                                " -- selected fidget: " + dbg_selFid + "\n" +
                                " -- gameversion: " + dbg_game_version + "\n" +
                                " END DATA FROM FIREBASE";

                            // A fresh node is built on every read instead of updating the previous
                            // one.
                            this.userNode = new DB_UserNode();
                            this.userNode.UserData = new DB_UserData();
                            this.userNode.GameData = new DB_GameData();

                            this.userNode.UserData.Email = dbg_email;
                            this.userNode.UserData.Provider =dbg_provider;
                            this.userNode.UserData.UserName = dbg_username;

                            this.userNode.UserData.GameVersion = dbg_game_version;

                            // if the running game version is newer than the stored one, or the
                            // stored one is missing or not a number, update the value
                            int stored_version;
                            // TryParse runs first, so a stored version that is null or not a
                            // number is replaced without any comparison. With game_version "1":
                            // stored "0" gives 1 > 0 and becomes "1", stored "3" stays "3", and
                            // null becomes "1". The change stays in memory until SAVE_ON_FIREBASE
                            // writes it.
                            if (!int.TryParse(this.userNode.UserData.GameVersion, out stored_version) ||
                                int.Parse(GameSettings.game_version) > stored_version)
                            {
                                this.userNode.UserData.GameVersion = GameSettings.game_version;
                            }

                            this.userNode.GameData.Cash =dbg_Cash;
                            this.userNode.GameData.FidgetsOwned = dbg_FidgetsOwned;
                            this.userNode.GameData.HighScore = dbg_HighScore;
                            this.userNode.GameData.NOSLevel = dbg_NosLevel;
                            this.userNode.GameData.PlayerLevel = dbg_PlayerLevel;

                            this.userNode.GameData.SelectedFidget = dbg_selFid;

                            Debug.Log(info);

                            // Raised only after userNode is fully filled in, so handlers can read
                            // it right away.
                            DataReceived(EventArgs.Empty);
                        }
                        else
                        {
                            Debug.Log("FIREBASE DATABASE task.Result.Value is NULL. Maybe data user not exist yet.");
                            // An absent record goes to the first-time write, whose own
                            // continuation raises the success or error event.
                            WriteUserDataForFirstTime();
                        }

                    }
                    else {
                        Debug.Log("FIREBASE DATABASE task.Result is NULL. Maybe data user not exist yet.");
                        WriteUserDataForFirstTime();
                    }
                }
                 return;

                });
    }

    /// <summary>
    /// Builds a default record for the logged-in player and writes it to Users/&lt;user id&gt;,
    /// replacing anything already there. Provider and user name come from Auth's login type. Email
    /// is "N/A" in every branch, and provider and name also stay "N/A" for any login type other
    /// than guest, Google or Facebook. When Auth.Instance() returns null, nothing is written and
    /// neither event is raised.
    /// </summary>
    public void WriteUserDataForFirstTime()
    {
        string email = "N/A";
        string provider = "N/A";
        string user_name = "N/A";


        if (Auth.Instance() != null)
        {
            if (Auth.Instance().loggedType == Auth.LoginType.GUEST)
            {
                provider = "AS_GUEST";
                user_name = "GUEST-" + Auth.Instance().guest_id;
            }
            if (Auth.Instance().loggedType == Auth.LoginType.GOOGLE)
            {
                provider = "GOOGLE";
                user_name = Auth.Instance().google_username;
            }
            if (Auth.Instance().loggedType == Auth.LoginType.FACEBOOK)
            {
                provider = "FACEBOOK";
                user_name = Auth.Instance().fb_username;
            }
            

            this.userNode = new DB_UserNode();
            this.userNode.UserData = new DB_UserData();
            this.userNode.GameData = new DB_GameData();

            this.userNode.UserData.Email = email;
            this.userNode.UserData.Provider = provider;
            this.userNode.UserData.UserName = user_name;
            this.userNode.UserData.GameVersion = GameSettings.game_version;

            // Starting values for a new player. Every game value is kept as a string, the same
            // form ReadUserData casts them to when reading.
            this.userNode.GameData.Cash = "0";
            this.userNode.GameData.FidgetsOwned = string.Empty;
            this.userNode.GameData.HighScore = "0";
            this.userNode.GameData.NOSLevel = "1";
            this.userNode.GameData.PlayerLevel = "1";
            this.userNode.GameData.SelectedFidget = "fid001";
            

            // Json.NET serializes the whole node, and SetRawJsonValueAsync replaces the user's
            // subtree with it in a single write.
            string uNode = JsonConvert.SerializeObject(userNode);

            DatabaseReference dbRoot = FirebaseDatabase.DefaultInstance.RootReference;

            Debug.Log(" ---- Try to add user data ..... ");

            DatabaseReference dbUsers = dbRoot.Child(FDB_NODE_USERS);

            dbUsers
                .Child(auth_userID)
                .SetRawJsonValueAsync(uNode).ContinueWith(t => {

                    // IsCompleted is also true for canceled and faulted tasks, so a failed write
                    // raises OnDataErrorReceived instead.
                    if (t.IsCompleted && !t.IsCanceled && !t.IsFaulted)
                    {
                        Debug.Log(" ------ > USER ADDED IN FIREBASE DATABASE! ");
                        DataReceived(EventArgs.Empty);
                    }

                    if (t.IsCanceled)
                    {
                        Debug.Log(" ------ > task canceled! ");
                        DataErrorReceived(EventArgs.Empty);
                    }

                    if (t.IsFaulted)
                    {
                        Debug.Log(" ------ > task faulted! ");
                        DataErrorReceived(EventArgs.Empty);
                    }

                });

        }
    }

    /// <summary>
    /// Replaces the reference only; nothing reaches the database until SAVE_ON_FIREBASE runs.
    /// </summary>
    public void SetUserNode (DB_UserNode unode)
    {
        userNode = unode;
    }

    /// <summary>
    /// Writes userNode to Users/&lt;user id&gt;, first adopting unode when it is not null; passing
    /// null saves the current userNode as it is. The whole record is overwritten rather than
    /// merged. The outcome is only logged, and neither event is raised.
    /// </summary>
    public void SAVE_ON_FIREBASE(DB_UserNode unode)
    {
        if (unode != null)
        {
            this.SetUserNode(unode);
        }

        string uNode = JsonConvert.SerializeObject(this.userNode);

        DatabaseReference dbRoot = FirebaseDatabase.DefaultInstance.RootReference;

        Debug.Log(" ---- Try to update user data ..... ");

        DatabaseReference dbUsers = dbRoot.Child(FDB_NODE_USERS);

        dbUsers
            .Child(auth_userID)
            .SetRawJsonValueAsync(uNode).ContinueWith(t => {

                if (t.IsCompleted)
                {
                    Debug.Log(" ------ > USER UPDATED IN FIREBASE DATABASE! ");
                }

                if (t.IsCanceled)
                {
                    Debug.Log(" ------ > task canceled! ");
                }

                if (t.IsFaulted)
                {
                    Debug.Log(" ------ > task faulted! ");
                }

            });
    }

    // Update is called once per frame
    void Update () {
	
	}

}
