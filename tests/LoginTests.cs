/*
 * Checks launching and signing in by driving Launch objects on save folders and comparing show
 * output, the log and the JSON files the game keeps there. The id in firebase_auth.json is the key
 * of the user's entry in database.json. Record and UserId reread both files on each call, so they
 * reflect the disk at that moment. Next-launch tests reuse one folder, sometimes editing
 * database.json by exact text replacement in between. Options after the save path set how the
 * Google and Facebook sign-ins answer.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Jobs 1-8, 21, 22: launch, the four ways in, the next launch and the record.</summary>
public class LoginTests
{
    /// <summary>
    /// The four login buttons, checked together when all must be enabled or all disabled.
    /// </summary>
    static readonly string[] loginButtons = { "auth_google_button", "auth_facebook_button", "auth_guest_button", "auth_none_button" };

    /// <summary>
    /// Returns the user's entry under Users. For an unknown id the JSON indexer gives null.
    /// </summary>
    internal static JToken Record(Launch launch, string userId)
    {
        return launch.Json("database.json")["Users"][userId];
    }

    internal static string UserId(Launch launch)
    {
        return (string)launch.Json("firebase_auth.json")["UserId"];
    }

    [Fact]
    public void FirstLaunchRestoresSettingsAndShowsTheLoginChoice()
    {
        // Two frames into a fresh launch the login choice shows with all four buttons enabled. The
        // default low quality holds: only LowImage is active itself, post-processing is off and
        // the wood has its low material.
        Launch launch = Launch.Play(Launch.NewSave(), "frames 2\nshow\nshow pitch_object\nshow ground_wood\nshow social_auth_panel\nshow LowImage\nshow NormalImage\nshow HighImage\nshow UltraImage");
        string shown = launch.Output;
        Assert.Contains("login_text: \"Select login method\"\n", shown);
        foreach (string button in loginButtons) Assert.Contains(button + ": button\n", shown);
        Assert.Contains("LowImage: active False (self True)", shown);
        Assert.Contains("NormalImage: active False (self False)", shown);
        Assert.Contains("HighImage: active False (self False)", shown);
        Assert.Contains("UltraImage: active False (self False)", shown);
        Assert.Contains("PostProcessingBehaviour: enabled False", shown);
        Assert.Contains("material ground_wood_low", shown);
        Assert.Contains("social_auth_panel: active True", shown);
        Assert.Contains("Google Play Services auth : succes", launch.Log);
        Assert.Contains("OnInitialized: PASS", launch.Log);
    }

    [Fact]
    public void GuestLoginCreatesTheRecordAndStartsOnline()
    {
        var launch = new Launch(Launch.NewSave());
        // Straight after the tap, with no frames run, sign-in is in progress: the loading icon
        // fills, the text names the guest method and every login button is disabled.
        launch.Do("frames 2\ntap auth_guest_button");
        string signingIn = launch.Do("show");
        Assert.Contains("loading_icon_spinner: fill", signingIn);
        Assert.Contains("login_text: \"Login with AS GUEST\"", signingIn);
        foreach (string button in loginButtons) Assert.Contains(button + ": button (disabled)", signingIn);
        // A tap on a disabled button and one on an inactive button are each refused with a
        // message.
        Assert.Equal("tap auth_none_button: cannot be tapped, the button is disabled\n", launch.Do("tap auth_none_button"));
        Assert.Equal("tap buy_cash_button: cannot be tapped, it is not active\n", launch.Do("tap buy_cash_button"));

        // Four frames finish the sign-in: the login text goes, the name is GUEST- plus the id, the
        // frame takes the guest colour and fid001 is selected.
        string shown = launch.Do("frames 4\nshow\nshow userName");
        string id = UserId(launch);
        Assert.DoesNotContain("login_text", shown);
        Assert.Contains("text \"GUEST-" + id + "\"", shown);
        Assert.Contains("frame: fill 1 colour RGBA(0.631, 0.596, 0.690, 0.000)", shown);
        Assert.Contains("text_mesh_fidget_info_name: \"Name: fid001\"", shown);
        // The new record stores every field as a string: AS_GUEST, version "1", zero cash and high
        // score, fid001 selected.
        JToken record = Record(launch, id);
        Assert.Equal("AS_GUEST", (string)record["UserData"]["Provider"]);
        Assert.Equal("GUEST-" + id, (string)record["UserData"]["UserName"]);
        Assert.Equal("1", (string)record["UserData"]["GameVersion"]);
        Assert.Equal("0", (string)record["GameData"]["Cash"]);
        Assert.Equal("0", (string)record["GameData"]["HighScore"]);
        Assert.Equal("fid001", (string)record["GameData"]["SelectedFidget"]);
    }

    [Fact]
    public void NextLaunchResumesTheGuestAndItsRecord()
    {
        string save = Launch.NewSave();
        Launch first = Launch.Play(save, "frames 2\ntap auth_guest_button\nframes 4");
        string id = UserId(first);
        string path = Path.Combine(save, "database.json");
        // Each replacement applies only if the file holds that exact text and spacing. The second
        // launch then resumes the guest with no tap.
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"Cash\": \"0\"", "\"Cash\": \"1234\"").Replace("\"HighScore\": \"0\"", "\"HighScore\": \"77\"")
            .Replace("\"FidgetsOwned\": \"\"", "\"FidgetsOwned\": \"fid002\"").Replace("\"SelectedFidget\": \"fid001\"", "\"SelectedFidget\": \"fid002\""));

        Launch second = Launch.Play(save, "frames 6\nframes 30\nshow");
        Assert.Equal(id, UserId(second));
        Assert.Contains("userName: \"GUEST-" + id + "\"", second.Output);
        // Coins show with a thousands separator. Because fid002 is owned, the selector shows but
        // no buy button.
        Assert.Contains("coins: \"1,234\"", second.Output);
        Assert.Contains("text_mesh_bestrounds: \"Best 77\"", second.Output);
        Assert.Contains("text_mesh_fidget_info_name: \"Name: fid002\"", second.Output);
        Assert.Contains("spin_selector_button: button", second.Output);
        Assert.DoesNotContain("buy_cash_button", second.Output);
    }

    [Fact]
    public void StoredNoneShowsTheManualChoiceAgain()
    {
        string save = Launch.NewSave();
        Directory.CreateDirectory(save);
        // A stored last login of NONE is not resumed.
        File.WriteAllText(Path.Combine(save, "playerprefs.json"), "{\"last_auth_type\": \"NONE\"}");
        Launch launch = Launch.Play(save, "frames 2\nshow");
        Assert.Contains("login_text: \"Select login method\"", launch.Output);
        Assert.Contains("auth_guest_button: button\n", launch.Output);
    }

    [Fact]
    public void GoogleLoginSignsInThePlayGamesPlayerAndShowsTheRedFrameAndPicture()
    {
        // The values after --google are the player's name, token and picture path.
        var launch = new Launch(Launch.NewSave(), "--google", "Ann Lee", "ann-token", System.IO.Path.Combine(System.AppContext.BaseDirectory, "player.png"));
        string shown = launch.Do("frames 2\ntap auth_google_button\nframes 5\nshow");
        string id = UserId(launch);
        Assert.Contains("userName: \"Ann Lee\"", shown);
        Assert.Contains("frame: fill 1 colour RGBA(1.000, 0.000, 0.000, 0.000)", shown);
        Assert.Contains("userImage: fill 1 colour RGBA(1.000, 1.000, 1.000, 1.000) sprite player.png 64x64", shown);
        Assert.Equal("GOOGLE", (string)Record(launch, id)["UserData"]["Provider"]);
        Assert.Equal("Ann Lee", (string)Record(launch, id)["UserData"]["UserName"]);

        // Sign out (no button calls it): Firebase and Play Games are signed out; the Google button
        // then signs in to Play Games first and goes on to the same user.
        dynamic auth = launch.Host.Main.auth;
        launch.Run(() => auth.SignOut());
        Assert.False(auth.IsGooleSigned());
        // Signing out deletes firebase_auth.json, so UserId reads an id again only once the later
        // sign-in has written it.
        Assert.False(File.Exists(Path.Combine(launch.Save, "firebase_auth.json")));
        dynamic main = launch.Host.Main;
        launch.Run(() => main.Start_Login_Google());
        launch.Do("frames 3");
        Assert.True(auth.IsGooleSigned());
        // Signing in again gives the same user id as before.
        Assert.Equal(id, UserId(launch));
    }

    [Fact]
    public void FacebookLoginSignsInWithTheAccessTokenAndSignsOut()
    {
        // The values after --facebook are the account id, name and token.
        var launch = new Launch(Launch.NewSave(), "--facebook", "42", "Bo Chen", "bo-token");
        string shown = launch.Do("frames 2\ntap auth_facebook_button\nframes 5\nshow");
        string id = UserId(launch);
        Assert.Contains("[facebook] login Bo Chen", shown);
        Assert.Contains("userName: \"Bo Chen\"", shown);
        Assert.Contains("frame: fill 1 colour RGBA(0.000, 0.604, 1.000, 0.000)", shown);
        Assert.Equal("FACEBOOK", (string)Record(launch, id)["UserData"]["Provider"]);

        dynamic auth = launch.Host.Main.auth;
        launch.Run(() => auth.SignOut());
        Assert.False(auth.IsFacebookSigned());
        // Read through the static getter of the type in this launch's context; signing out left it
        // null.
        Assert.Null(launch.Static("Facebook.Unity.AccessToken", "get_CurrentAccessToken"));
        launch.Stop();

        // The next launch shows the manual choice instead of signing back in.
        Launch next = Launch.Play(launch.Save, "frames 2\nframes 5\nshow", "--facebook", "42", "Bo Chen", "bo-token");
        Assert.Contains("login_text: \"Select login method\"", next.Output);
        Assert.DoesNotContain("[facebook] login", next.Output);
    }

    [Fact]
    public void FacebookLoginWithoutAnAccountIsCancelledAndChangesNothing()
    {
        // With --no-facebook the login is cancelled: the method text stays, the guest button is
        // enabled again and no database file is written.
        Launch launch = Launch.Play(Launch.NewSave(), "frames 2\ntap auth_facebook_button\nframes 5\nshow", "--no-facebook");
        Assert.Contains("LogInWithReadPermissions Cancelled", launch.Log);
        Assert.Contains("login_text: \"Login with FACEBOOK\"", launch.Output);
        Assert.Contains("auth_guest_button: button\n", launch.Output);
        Assert.False(File.Exists(Path.Combine(launch.Save, "database.json")));
    }

    [Fact]
    public void SignInFailureShowsLoginFailedAndEnablesTheButtons()
    {
        // With an empty token value the Google sign-in fails: the failed text shows, all buttons
        // are enabled again and the failure handler is logged.
        Launch launch = Launch.Play(Launch.NewSave(), "frames 2\ntap auth_google_button\nframes 3\nshow", "--google", "Ann", "", "file:///none.png");
        Assert.Contains("login_text: \"Login failed!\"", launch.Output);
        foreach (string button in loginButtons) Assert.Contains(button + ": button\n", launch.Output);
        Assert.Contains("MainManager.Auth_OnAuthFailed", launch.Log);
    }

    [Fact]
    public void NewerStoredVersionAsksForTheUpdateAndAnUnreadableOneIsReplaced()
    {
        string save = Launch.NewSave();
        Launch first = Launch.Play(save, "frames 2\ntap auth_guest_button\nframes 4");
        string path = Path.Combine(save, "database.json");
        // A stored version of 2, above the 1 written at sign-in, brings the update panel and the
        // retrieve-data panel on the next launch.
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"GameVersion\": \"1\"", "\"GameVersion\": \"2\""));
        Launch second = Launch.Play(save, "frames 6\nshow");
        Assert.Contains("panel_game_up_to_date: \"A new version", second.Output);
        Assert.Contains("panel_retreive_data_from_firebase", second.Output);

        // A version that is not a number brings no panel, and the launch goes on with best 0.
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"GameVersion\": \"2\"", "\"GameVersion\": \"beta\""));
        Launch third = Launch.Play(save, "frames 6\nshow");
        Assert.DoesNotContain("panel_retreive_data_from_firebase", third.Output);
        Assert.Contains("text_mesh_bestrounds: \"Best 0\"", third.Output);
    }

    [Fact]
    public void UnreadableDatabaseStartsTheGameOffline()
    {
        string save = Launch.NewSave();
        Launch.Play(save, "frames 2\ntap auth_guest_button\nframes 4");
        // Invalid JSON makes the load task fault, as the log shows. The launch then shows no
        // retrieve-data panel and best 0.
        File.WriteAllText(Path.Combine(save, "database.json"), "{ not json");
        Launch second = Launch.Play(save, "frames 6\nshow");
        Assert.Contains("Task.IsFaulted", second.Log);
        Assert.DoesNotContain("panel_retreive_data_from_firebase", second.Output);
        Assert.Contains("text_mesh_bestrounds: \"Best 0\"", second.Output);
    }
}
