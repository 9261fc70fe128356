using UnityEngine;
using System;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// A plain class rather than a MonoBehaviour, shared through a lazily created singleton.
/// </summary>
public class GooglePlayManager {

	#region events management
	public event EventHandler<EventArgs> OnLoginDone;
	
	protected virtual void LoginDone(EventArgs arg)
	{
		if(OnLoginDone !=null)
		{
			OnLoginDone(this,arg);
		}
	}

	#endregion

	private bool isSignin=false;
	private bool isAndroid=false;

    private bool initialized = false;

    private bool first_ach_is_unlocked;

    #region static instance

    private static GooglePlayManager instance;

    /// <summary>
    /// This is not thread-safe. Call it from the main thread.
    /// </summary>
    public static GooglePlayManager Instance()
    {
        if(instance == null)
        {
            instance = new GooglePlayManager();
        }
        return instance;
    }

    #endregion

    /// <summary>
    /// Inits the with a default configuration.
    /// </summary>
    public void Init()
    {
        // The invitation and match delegates below are empty. They are only passed to the builder.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .RequestEmail()
            .RequestIdToken()
            .RequestServerAuthCode(false)
            .WithInvitationDelegate(InvitationDelegate)
            .WithMatchDelegate(MatchDelegate)
            .Build();


        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = true;

        // Makes Play Games the active Social platform. The Social.* calls below depend on this.
        PlayGamesPlatform.Activate();

        initialized = true;

        Debug.Log ("GooglePlayManager.Init() => SignIn();");

        // Sign-in starts right after setup, so any method that calls Init also triggers an
        // authentication attempt.
        SignIn();

    }

    private void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch)
    {
    }

    private void InvitationDelegate(Invitation invitation, bool shouldAutoAccept)
    {
    }

    /// <summary>
    /// Signin the user to Google Play Game Services.
    /// </summary>
    public void SignIn(Action signedIn = null)
	{
        // Authentication is asynchronous. isSignin stays false until the callback runs, and
        // OnLoginDone and then signedIn run only on success.
        PlayGamesPlatform.Instance.Authenticate((success) =>
        {
            if (success)
            {
                Debug.Log("Google Play Services auth : succes");
                isSignin = true;
                LoginDone (EventArgs.Empty);
                if (signedIn != null) signedIn();
            }
            else
            {
                isSignin = false;
            }

        });
    }

    /// <summary>
    /// Signout the specified user from Google Play Game services.
    /// </summary>
	public void SignOut()
	{
        PlayGamesPlatform.Instance.SignOut();
    }







    #region update stats and leaderboards

    

    /// <summary>
   /// Unlocks the achievement tied to the score reached, if it is not unlocked yet.
   /// </summary>
   /// <param name="score">Score.</param>
   public void Score_UnlockAchievement(int score)
    {
        // These calls do nothing until sign-in succeeds. A call made right after Init finds
        // isSignin still false.
        if (!initialized) Init();
        if (isSignin)
        {

            /// first time highscore register
            if (score == 1 && !first_ach_is_unlocked)
            {

                if (!PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_1").IsUnlocked)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_1", 100f, (bool success) =>
                        {
                            // The flag is set whether or not the report succeeded, so there is no
                            // retry this session.
                            first_ach_is_unlocked = true;

                        });

                }
                else
                {
                    if(!first_ach_is_unlocked)
                        {
                            first_ach_is_unlocked =true;
                        }
                }
            }


            if (score == 100)
            {
                if (!PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_2").IsUnlocked)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_2", 100f, (bool success) =>
                    {
                    });
                }
            }


            if (score == 250)
            {
                if (!PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_3").IsUnlocked)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_3", 100f, (bool success) =>
                    {
                    });
                }
            }



            if (score == 500)
            {
                if (!PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_4").IsUnlocked)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_4", 100f, (bool success) =>
                    {
                    });
                }
            }

           
            if (score == 1000)
            {
                if (!PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_5").IsUnlocked)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_5", 100f, (bool success) =>
                    {
                    });
                }
            }

            if (score == 5000)
            {
                if (!PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_6").IsUnlocked)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_6", 100f, (bool success) =>
                    {
                    });
                }
            }

        }
    }


    /// <summary>
    /// Reports the score to the leaderboard when the user is signed in.
    /// </summary>
    /// <param name="score">Score.</param>
    public void Score_UpdateLeaderboard(int score)
    {
        // The score is reported only when signed in. A score reported before sign-in completes is
        // dropped.
        if (!initialized) Init();
        if (isSignin)
        {
            Social.ReportScore(score, "LEADERBOARD_ID", (bool success) =>
            {
            });
        }
    }


    #endregion





    #region show Achievements and Leaderboard related
    /// <summary>
    /// Shows the achievements interface.
    /// </summary>
    public void ShowAchievements()
	{
        FirebaseManager.ShowAchievements();

        if (!initialized) Init();

        // SignIn is asynchronous, so the UI is shown from its callback once authentication
        // succeeds.
        if (Social.localUser.authenticated)
    	{

    				Social.ShowAchievementsUI();
    		
    		
    	}else{

    		/// try to signin user again
     		SignIn(Social.ShowAchievementsUI);
    	}
	}

    /// <summary>
    /// Shows the leaderboard.
    /// </summary>
	public void ShowLeaderboard()
	{
        FirebaseManager.ShowLeaderboard();

        if (!initialized) Init();

        // This follows the same pattern as ShowAchievements.
        if (Social.localUser.authenticated)
    	{

    				Social.ShowLeaderboardUI();
    		
    		
    	}else{

    		/// try to signin user again
     		SignIn(Social.ShowLeaderboardUI);
    	}

	}
    #endregion
}
