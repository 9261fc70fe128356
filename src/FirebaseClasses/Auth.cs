/*
 * Signs the player in to Firebase through Facebook, Google Play Games or an anonymous guest
 * account, and drives the login screen's spinner, text and buttons. Init reads the method saved in
 * PlayerPrefs and retries it, or shows the buttons and raises OnFirstAccess. Each method ends in a
 * Firebase sign-in continuation. On success it saves the method, sets loggedType, creates a
 * FirebaseDBManager bound to the user id and raises OnAuthSuccess. On cancel or error it raises
 * OnAuthFailed and re-enables the buttons. Init must run before Instance() returns anything.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Unity.Editor;
using Firebase.Auth;
using Facebook.Unity;
using System;
using UnityEngine.UI;
using GooglePlayGames;

namespace FirebaseClasses
{
    public class Auth
    {
        public enum LoginType
        {
            FACEBOOK,
            GOOGLE,
            GUEST,
            NOTLOGIN
        }

        /// <summary>
        /// Only the Button components are toggled, so the buttons stay visible while they are
        /// disabled during a sign-in.
        /// </summary>
        public void EnableDistableButtons(bool enable)
	    {
		    auth_google_button.GetComponent<Button>().enabled	= enable;
		    auth_facebook_button.GetComponent<Button>().enabled = enable;
		    auth_guest_button.GetComponent<Button>().enabled	= enable;
            auth_none_button.GetComponent<Button>().enabled = enable;
        }
        
		
		/// <summary>
		/// These are the values stored under LAST_AUTH_TYPE_STR. LAST_AUTH_GUEST_PREV_ID is a
		/// separate key that holds the last guest user id.
		/// </summary>
		private static string LAST_AUTH_NONE		= "NONE";
		private static string LAST_AUTH_FACEBOOK	= "FACEBOOK";
		private static string LAST_AUTH_GOOGLE		= "GOOGLE";
        private static string LAST_AUTH_GUEST		= "GUEST";
        private static string LAST_AUTH_GUEST_PREV_ID = "GUEST_PREV_ID";
        private static string LAST_AUTH_TYPE_STR	= "last_auth_type";
		
		/// <summary>
		/// Mirrors the saved method; it decides which provider SignOut also logs out of and what
		/// IsFacebookSigned and IsGooleSigned report.
		/// </summary>
		private string last_auth_type			= LAST_AUTH_NONE;
        public event EventHandler OnAuthSuccess;
        /// <summary>
        /// The raisers check for null, so raising an event with no subscribers does nothing.
        /// </summary>
        protected virtual void AuthSuccess(EventArgs e)
        {         
            if (OnAuthSuccess != null)
            OnAuthSuccess(this, e);
        }

        public event EventHandler OnAuthFailed;
        protected virtual void AuthFailed(EventArgs e)
        {
            if (OnAuthFailed != null)
                OnAuthFailed(this, e);
        }

        public event EventHandler OnFirstAccess;
        protected virtual void FirstAccess(EventArgs e)
        {
            if (OnFirstAccess != null)
                OnFirstAccess(this, e);
        }


	    public FirebaseDBManager	db_manager;
	    public LoginType loggedType;
	    public string fb_username;
	    public string fb_userid;
	    public string fb_userimage;
	    public string		fb_accessToken;
	    public string google_username;
	    public string google_idToken;
	    public string google_accesToken;
	    public string google_userimage;
		public string guest_id;
    
		private GooglePlayManager gpm;

		private FirebaseAuth auth;

	    public GameObject loading_icon_spinner;
	    public Text login_text;

	    public GameObject auth_google_button;
	    public GameObject auth_facebook_button;
	    public GameObject auth_guest_button;
	    public GameObject auth_none_button;

		/// <summary>
		/// Set only by Init, so Instance() returns null before the first Init.
		/// </summary>
		private static Auth instance;
	    public static Auth Instance()
	    {
		    return instance;
	    }

	    public void Init()
	    {
		    instance = this;
            Debug.Log("Auth.Init()");

		    loggedType = LoginType.NOTLOGIN;
		    gpm = GooglePlayManager.Instance();

		    Debug.Log("< if (PlayerPrefs.HasKey(LAST_AUTH_TYPE_STR)) >");
		    // A saved type restarts that provider's flow. A value that matches none of the four
		    // strings, or GUEST with no stored id, leaves the screen as it is.
		    if (PlayerPrefs.HasKey(LAST_AUTH_TYPE_STR))
		    {
                Debug.Log("< if (PlayerPrefs.HasKey(LAST_AUTH_TYPE_STR)) --> TRUE >");

			    //LOGIN AUTOMATICO 
			    last_auth_type = PlayerPrefs.GetString(LAST_AUTH_TYPE_STR, LAST_AUTH_NONE);
			    if (last_auth_type.Equals(LAST_AUTH_FACEBOOK))
				    InitFacebook();
			    if (last_auth_type.Equals(LAST_AUTH_GOOGLE))
				    FirebaseGoogleAuth();
			    if(last_auth_type.Equals(LAST_AUTH_GUEST))
			    {
                    if(PlayerPrefs.HasKey(LAST_AUTH_GUEST_PREV_ID))
                    {
					    guest_id = PlayerPrefs.GetString(LAST_AUTH_GUEST_PREV_ID);
					    // AnonymouslyAuth does not use guest_id; its continuation replaces
					    // guest_id and the stored id with the user the sign-in returns.
					    AnonymouslyAuth();
                    }
			    }
			    if (last_auth_type.Equals(LAST_AUTH_NONE))
			    {
				    loading_icon_spinner.SetActive(false);
				    login_text.text = "Select login method";
                    EnableDistableButtons(true);
                    FirstAccess(EventArgs.Empty);
                }
		    }
		    else
		    {
			    //LOGIN MANUALE
                Debug.Log("< if (PlayerPrefs.HasKey(LAST_AUTH_TYPE_STR)) --> FALSE >");


                loading_icon_spinner.SetActive(false);
			    login_text.text = "Select login method";
			    EnableDistableButtons(true);
                FirstAccess(EventArgs.Empty);
            }
	    }

	    private void GetUserInfoFromFirebase()
	    {
		    Firebase.Auth.FirebaseUser user = auth.CurrentUser;
		    if (user != null)
		    {
			    string name = user.DisplayName;
			    string email = user.Email;
			    System.Uri photo_url = user.PhotoUrl;
			    // The user's Id, unique to the Firebase project.
			    // Do NOT use this value to authenticate with your backend server, if you
			    // have one; use User.TokenAsync() instead.
			    string uid = user.UserId;
		    }
	    }
	    /// <summary>
	    /// auth is assigned only by the sign-in methods, so this needs an earlier sign-in attempt.
	    /// NONE is saved as the last type, so the next launch shows the manual choice again.
	    /// </summary>
	    public void SignOut()
	    {
		    auth.SignOut();

		    // Provider logout depends on last_auth_type, so a guest session only signs out of
		    // Firebase.
		    if (last_auth_type == LAST_AUTH_FACEBOOK)
		    {
			    FB.LogOut();
		    }
		    if (last_auth_type == LAST_AUTH_GOOGLE)
		    {
			    gpm.SignOut();
		    }

		    last_auth_type = LAST_AUTH_NONE;
		    PlayerPrefs.SetString(LAST_AUTH_TYPE_STR, LAST_AUTH_NONE);
		    PlayerPrefs.Save();
		    loggedType = LoginType.NOTLOGIN;
	    }
	    public bool IsFacebookSigned()
	    {
		    return last_auth_type.Equals(LAST_AUTH_FACEBOOK);
	    }
	    public bool IsGooleSigned()
	    {
		    return last_auth_type.Equals(LAST_AUTH_GOOGLE);
	    }

	    public void InitFacebook()
		{
		    // FB.Init calls InitCallback when it finishes. If the SDK is already initialized, the
		    // callback is called directly after ActivateApp, so login starts either way.
		    if (!FB.IsInitialized)
            {
			    FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                FB.ActivateApp();
                InitCallback();
            }

		    loading_icon_spinner.SetActive(true);
			login_text.text = "Login with FACEBOOK";
		}
		private void InitCallback()
		{
			Debug.Log("MyLog --- Facebook Init Callback");
			if (FB.IsInitialized)
			{
				var perms = new List<string>() { "public_profile", "email" };
				FB.LogInWithReadPermissions(perms, delegate (ILoginResult loginRes) {
					
					// Cancel and error only log a message: no OnAuthFailed is raised and the
					// spinner keeps its state. Success also requires a non-empty RawResult.
					if (loginRes.Cancelled)
					{
						Debug.Log("MyLog --- Facebook LogInWithReadPermissions Cancelled");
					}
					else if (!string.IsNullOrEmpty(loginRes.Error))
					{
						Debug.Log("MyLog --- Facebook LogInWithReadPermissions Error");
					}
					else if (!string.IsNullOrEmpty(loginRes.RawResult))
					{
						Debug.Log("MyLog --- Facebook LogInWithReadPermissions Success");
						FB.API("/me?fields=id,name,picture", HttpMethod.GET, delegate (IGraphResult res)
                        {
                            Debug.Log("MyLog --- FB.API( / me ? fields = id, name, picture ) rowres= " + res.RawResult);
                            // On a Graph error the Firebase step is skipped.
                            if (string.IsNullOrEmpty(res.Error))
							{
								
									fb_username = res.ResultDictionary["name"].ToString();
									fb_userid = res.ResultDictionary["id"].ToString();
									fb_userimage = res.ResultDictionary["picture"].ToString();

									Debug.Log("MyLog --- Facebook User Logget: " +fb_username);
									// FirebaseFacebookAuth turns this token into the Firebase
									// credential, so it must be set before that call.
									fb_accessToken = AccessToken.CurrentAccessToken.TokenString;

									FirebaseFacebookAuth();
							}

						});
					}
				});

			}
		}
        /// <summary>
        /// The Facebook SDK calls this when its UI covers or uncovers the game; a timeScale of 0
        /// halts time-scaled updates until the game is shown again.
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            Debug.Log("FACEBOOK -- ON HIDE UNITY");
            if (!isGameShown)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        public void FirebaseFacebookAuth()
        {
            auth = FirebaseAuth.DefaultInstance;

            // Buttons stay disabled until the continuation fails, which re-enables them; a success
            // leaves them disabled.
            EnableDistableButtons(false);
            Credential credential = FacebookAuthProvider.GetCredential(fb_accessToken);
            auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    Debug.LogError("SignInWithCredentialAsync was canceled.");
                    AuthFailed(EventArgs.Empty);
                    EnableDistableButtons(true);
                    login_text.text = "Login failed!";
                    return;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
                    AuthFailed(EventArgs.Empty);
                    EnableDistableButtons(true);
                    login_text.text = "Login failed!";
                    return;
                }

                Firebase.Auth.FirebaseUser newUser = task.Result;
                Debug.LogFormat("User signed in successfully: {0} ({1})",newUser.DisplayName, newUser.UserId);
                
                last_auth_type = LAST_AUTH_FACEBOOK;
                PlayerPrefs.SetString(LAST_AUTH_TYPE_STR, LAST_AUTH_FACEBOOK);
                PlayerPrefs.Save();
                loggedType = LoginType.FACEBOOK;
		    
                // A new FirebaseDBManager is created for each successful sign-in and bound to the
                // Firebase user id before its data is read, so OnAuthSuccess subscribers find
                // db_manager set.
                db_manager = new FirebaseDBManager();
                db_manager.Init();
		        db_manager.Set_Auth_UserID(task.Result.UserId);
                db_manager.ReadUserData();

                AuthSuccess(EventArgs.Empty);
            });
		}

	    /// <summary>
	    /// After retrying FirebaseGoogleAuth, the handler removes itself, so one Play Games login
	    /// event leads to only one retry.
	    /// </summary>
	    private void GooglePlayServices_OnLoginDone(object sender, EventArgs e)
	    {
            FirebaseGoogleAuth();
		    gpm.OnLoginDone -= GooglePlayServices_OnLoginDone;
	    }

        public void FirebaseGoogleAuth()
	    {
            // Needs Play Games to be signed in. Otherwise it signs in to Play Games first and comes
            // back here through GooglePlayServices_OnLoginDone.
            if (Social.localUser.authenticated)
            {
                loading_icon_spinner.SetActive(true);
                login_text.text = "Login with GOOGLE";
                // The Play Games id token is the credential given to Firebase's Google provider;
                // the access-token argument is passed as null.
                google_idToken = ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).GetIdToken();
		        google_username = GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
                google_userimage = GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl();
                Debug.Log ("Social.localUser...GetIdToken " + (string.IsNullOrEmpty(google_idToken) ? "missing" : "received"));
                Debug.Log ("PlayGamesPlatform...GetUserDisplayName "+ google_username);
                Debug.Log ("PlayGamesPlatform...GetUserImageUrl "+ google_userimage);

				auth = FirebaseAuth.DefaultInstance;

				EnableDistableButtons (false);
				Firebase.Auth.Credential credential = GoogleAuthProvider.GetCredential (google_idToken, null);
				auth.SignInWithCredentialAsync (credential).ContinueWith (task => {
				if (task.IsCanceled) {
					Debug.LogError ("SignInWithCredentialAsync was canceled.");
                    AuthFailed(EventArgs.Empty);
                    EnableDistableButtons(true);
                    login_text.text = "Login failed!";
					return;
				}
				if (task.IsFaulted) {
					Debug.LogError ("SignInWithCredentialAsync encountered an error: " + task.Exception);
                    AuthFailed(EventArgs.Empty);
                    EnableDistableButtons(true);
                    login_text.text = "Login failed!";
					return;
				}

				Firebase.Auth.FirebaseUser newUser = task.Result;
				Debug.LogFormat ("User signed in successfully: {0} ({1})", newUser.DisplayName, newUser.UserId);
				last_auth_type = LAST_AUTH_GOOGLE;
				PlayerPrefs.SetString (LAST_AUTH_TYPE_STR, LAST_AUTH_GOOGLE);
				PlayerPrefs.Save ();
				loggedType = LoginType.GOOGLE;

				db_manager = new FirebaseDBManager ();
				db_manager.Init ();
				db_manager.Set_Auth_UserID (task.Result.UserId);
				db_manager.ReadUserData ();
                    
                AuthSuccess(EventArgs.Empty);
				});
			}
            else
            {
				// Play Games is not signed in yet: SignIn runs first, and its completion event
				// brings control back here through GooglePlayServices_OnLoginDone.
				gpm.OnLoginDone += GooglePlayServices_OnLoginDone;
				gpm.SignIn();
            }
        }
		public void AnonymouslyAuth()
        {
			loading_icon_spinner.SetActive(true);
			login_text.text = "Login with AS GUEST";

            // Buttons stay disabled until the continuation reports a failure.
            EnableDistableButtons(false);
			auth = FirebaseAuth.DefaultInstance;
            auth.SignInAnonymouslyAsync().ContinueWith(task => {
	            if (task.IsCanceled) {
		            Debug.LogError ("SignInAnonymouslyAsync was canceled.");
                    AuthFailed(EventArgs.Empty);
                    EnableDistableButtons(true);
                    login_text.text = "Login failed!";
                    return;
	            }
	            if (task.IsFaulted) {
		            Debug.LogError ("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                    AuthFailed(EventArgs.Empty);
                    EnableDistableButtons(true);
                    login_text.text = "Login failed!";
                    return;
	            }

	            Firebase.Auth.FirebaseUser newUser = task.Result;
	            Debug.LogFormat ("User signed in successfully: {0} ({1})",
		            newUser.DisplayName, newUser.UserId);

				last_auth_type = LAST_AUTH_GUEST;
				PlayerPrefs.SetString (LAST_AUTH_TYPE_STR, LAST_AUTH_GUEST);
                // Storing this id is what lets Init retry the guest flow on the next launch.
                PlayerPrefs.SetString(LAST_AUTH_GUEST_PREV_ID, newUser.UserId);
                guest_id = newUser.UserId;
				PlayerPrefs.Save ();
				loggedType = LoginType.GUEST;

				db_manager = new FirebaseDBManager ();
				db_manager.Init ();
				db_manager.Set_Auth_UserID (task.Result.UserId);
				db_manager.ReadUserData ();
                    
                AuthSuccess(EventArgs.Empty);
            });
        }
    }
}
