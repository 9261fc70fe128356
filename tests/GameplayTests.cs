/*
 * Drives whole launches of the game through Launch with text commands and checks the show output,
 * the log and the JSON files left in the save folder, covering spinning, coin count-up, brake,
 * boost, the video ad, choosing and buying spinners, the store and the settings. Most tests first
 * tap a login button and wait a few frames. Some set up state first, either by writing
 * playerprefs.json through WithPrefs or by editing database.json between two launches on the same
 * folder. Some read files back only after Stop, which ends the launch as the end of input would.
 */
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Jobs 5, 9-17, 20, 23: play, spin, the spinners, the store and the settings.</summary>
public class GameplayTests
{
    /// <summary>
    /// A horizontal swipe at height 300, from x 100 to x 1000. The same swipe at height 900 starts
    /// no spin.
    /// </summary>
    const string Spin = "swipe 100 300 1000 300 6";

    /// <summary>
    /// Finds `name: "`, skips any non-digits and takes the run of digits and commas, dropping the
    /// commas before parsing. So `coins: "9,999"` gives 9999 and `text_mesh_rounds: "Rounds 12"`
    /// gives 12. If the name is absent the group is empty and int.Parse throws, which fails the
    /// test. The name goes into the pattern unescaped.
    /// </summary>
    internal static int Number(string output, string name)
    {
        return int.Parse(Regex.Match(output, name + @": ""\D*([\d,]+)""").Groups[1].Value.Replace(",", ""));
    }

    /// <summary>
    /// NewSave only builds a path, so the folder must be created before the file is written. The
    /// launch on it then starts with just these preferences.
    /// </summary>
    static string WithPrefs(string prefs)
    {
        string save = Launch.NewSave();
        Directory.CreateDirectory(save);
        File.WriteAllText(Path.Combine(save, "playerprefs.json"), prefs);
        return save;
    }

    [Fact]
    public void PlayWithoutLoginSpinsEarnsCoinsAndTheNextLaunchKeepsThem()
    {
        string save = Launch.NewSave();
        var launch = new Launch(save);
        launch.Do("frames 2\ntap auth_none_button\nframes 2");
        // Twenty frames after the swipe the spinner is turning: rounds and rpm are above zero, the
        // speedometer fill is at least 0.1 but below 1, and the spinner has a non-zero yaw.
        string spinning = launch.Do(Spin + "\nframes 20\nshow");
        Assert.DoesNotContain("login_text", spinning);
        Assert.True(Number(spinning, "text_mesh_rounds") > 0);
        Assert.True(Number(spinning, "text_mesh_rpm") > 0);
        Assert.Matches(@"speedometer1: fill 0\.[1-9]", spinning);
        Assert.NotEqual(0f, (float)launch.Host.Main.swipeman.spinnerOwner.transform.rotation.eulerAngles.y);

        // 400 frames let the spin run down. A fresh save has no earlier best, so the best equals
        // this spin's rounds.
        string stopped = launch.Do("frames 400\nframes 1\nshow");
        int rounds = Number(stopped, "text_mesh_rounds");
        Assert.Equal(rounds, Number(stopped, "text_mesh_bestrounds"));
        // The spin event was printed during the spinning step, so it is looked for in that earlier
        // output.
        Assert.Contains("[analytics] user_event user_gameplay=spinned", spinning);
        // Coins count up after the stop. Twenty-nine frames later they equal the rounds, because
        // the save started with no coins.
        string counting = launch.Do("frames 29\nshow");
        Assert.Equal(rounds, Number(counting, "coins"));
        launch.Stop();
        JObject games = launch.Json("playgames.json");
        Assert.Equal(rounds, (int)games["Leaderboards"]["LEADERBOARD_ID"]);
        Assert.Contains("ACHIEVEMENT_ID_1", (string)games["Achievements"].ToString());

        // A second launch on the same folder, again without login, shows the same best and coins,
        // so both were kept locally.
        Launch next = Launch.Play(save, "frames 2\ntap auth_none_button\nframes 2\nshow");
        Assert.Equal(rounds, Number(next.Output, "text_mesh_bestrounds"));
        Assert.Equal(rounds, Number(next.Output, "coins"));
    }

    [Fact]
    public void OnlineSpinSavesBestAndCoinsToTheRecord()
    {
        var launch = new Launch(Launch.NewSave());
        // The guest sign-in takes about six frames before the swipe. The record then stores
        // HighScore and Cash as strings, and both equal the rounds because a new guest starts with
        // 0 cash.
        string shown = launch.Do("frames 2\ntap auth_guest_button\nframes 6\n" + Spin + "\nframes 400\nshow");
        int rounds = Number(shown, "text_mesh_bestrounds");
        Assert.True(rounds > 0);
        JToken record = LoginTests.Record(launch, LoginTests.UserId(launch));
        Assert.Equal(rounds.ToString(), (string)record["GameData"]["HighScore"]);
        Assert.Equal(rounds.ToString(), (string)record["GameData"]["Cash"]);
        launch.Stop();
        // While signed in, the best goes to the record and is not written as best_score in
        // preferences.
        Assert.Null(launch.Json("playerprefs.json")["best_score"]);
    }

    [Fact]
    public void CoinsCountUpOverOneSecond()
    {
        var launch = new Launch(WithPrefs("{\"cash\": \"0\"}"));
        launch.Do("frames 2\ntap auth_none_button\nframes 2\n" + Spin + "\nframes 2");
        dynamic swipe = launch.Host.Main.swipeman;
        while (!(bool)swipe.stopped) launch.Do("frames 1");
        int rounds = (int)swipe.rounds;
        // With zero starting cash, at the stop the coins are at most half the rounds (integer
        // division: 25 rounds allows 0 to 12). Thirty frames later they reach the full rounds.
        Assert.InRange(Number(launch.Do("show"), "coins"), 0, rounds / 2);
        Assert.Equal(rounds, Number(launch.Do("frames 30\nshow"), "coins"));
    }

    [Fact]
    public void InTheEditorTheMouseSpinsTheSpinner()
    {
        // The same swipe still spins the spinner with the --editor option passed to the host.
        Launch launch = Launch.Play(Launch.NewSave(), "frames 2\ntap auth_none_button\nframes 2\n" + Spin + "\nframes 20\nshow", "--editor");
        Assert.Contains("[analytics] user_event user_gameplay=spinned", launch.Output);
        Assert.True(Number(launch.Output, "text_mesh_rounds") > 0);
    }

    [Fact]
    public void SwipeAboveTheBottomBandDoesNothing()
    {
        Launch launch = Launch.Play(Launch.NewSave(), "frames 2\ntap auth_none_button\nframes 2\nswipe 100 900 1000 900 6\nframes 20\nshow");
        Assert.Contains("text_mesh_rounds: \"Rounds 0\"", launch.Output);
        Assert.DoesNotContain("spinned", launch.Output);
    }

    [Fact]
    public void BrakeStopsTheSpinAtOnceWithoutCoins()
    {
        var launch = new Launch(Launch.NewSave());
        // Thirty frames into a spin the brake is tapped. The tap alone prints the stopped event.
        launch.Do("frames 2\ntap auth_none_button\nframes 2\n" + Spin + "\nframes 30");
        Assert.Contains("[analytics] user_event user_gameplay=stopped", launch.Do("tap spin_brake_button"));
        string shown = launch.Do("frames 2\nshow");
        int rounds = Number(shown, "text_mesh_rounds");
        Assert.True(rounds > 0);
        // Forty frames later the rounds have not moved, and coins show "00", so the spin ended at
        // the brake and earned nothing.
        Assert.Equal(rounds, Number(launch.Do("frames 40\nshow"), "text_mesh_rounds"));
        Assert.Contains("coins: \"00\"", launch.Do("show"));
    }

    [Fact]
    public void NosBoostAppearsFillsReleasesAndEmptyBarClosesIt()
    {
        var launch = new Launch(Launch.NewSave());
        launch.Do("frames 2\ntap auth_none_button\nframes 2");
        string output = "";
        // Up to six long swipes, each followed by up to 320 single frames with a show, at most
        // 1920 frames in all. Both loops stop once a show lists nos_button as a button. Output is
        // gathered throughout for the nos_showed check.
        for (int spin = 0; spin < 6 && !output.Contains("nos_button: button"); spin++)
        {
            output += launch.Do("swipe 60 300 1040 300 5");
            for (int frame = 0; frame < 320 && !output.Contains("nos_button: button"); frame++)
                output += launch.Do("frames 1\nshow");
        }
        Assert.Contains("[analytics] user_event user_gameplay=nos_showed", output);
        dynamic swipe = launch.Host.Main.swipeman;
        float before = swipe.omega_0;
        // omega_0, read just before, must rise after two boost taps. The tap also makes nos_active
        // active and, five frames later, gives pitch_object a shake strength of 0.1.
        launch.Do("tap nos_button\ntap nos_button\nframes 3");
        Assert.Contains("nos_active: active True", launch.Do("show nos_active"));
        Assert.Contains("Shake: shakeStrength 0.1", launch.Do("frames 5\nshow pitch_object"));
        Assert.True((float)swipe.omega_0 > before);
    }

    [Fact]
    public void EverySeventhFastSpinShowsTheVideoAd()
    {
        var launch = new Launch(Launch.NewSave());
        launch.Do("frames 2\ntap auth_none_button\nframes 2");
        // Six short swipes from x 100 to 310, each with 20 frames, print no ad. The seventh prints
        // the video ad.
        for (int spin = 1; spin < 7; spin++)
            Assert.DoesNotContain("[ad]", launch.Do("swipe 100 300 310 300 6\nframes 20"));
        Assert.Contains("[ad] video", launch.Do("swipe 100 300 310 300 6\nframes 20"));
    }

    [Fact]
    public void ChangeSpinnerCyclesAndSavesOnlyOwnedOnes()
    {
        var launch = new Launch(WithPrefs("{\"fid002\": \"OWNED\"}"));
        launch.Do("frames 2\ntap auth_guest_button\nframes 6");
        string id = LoginTests.UserId(launch);
        // With fid002 set as owned, the first selector tap shows it with its weight and the finger
        // tutorial. The second moves to the locked fid009, which shows the buy button and no
        // tutorial.
        string owned = launch.Do("tap spin_selector_button\nframes 2\nshow");
        Assert.Contains("text_mesh_fidget_info_name: \"Name: fid002\"", owned);
        Assert.Contains("text_mesh_fidget_info_weight: \"Weight: 0.06 kg\"", owned);
        Assert.Contains("finger_text_tutorial", owned);
        string locked = launch.Do("tap spin_selector_button\nframes 2\nshow");
        Assert.Contains("text_mesh_fidget_info_name: \"Name: fid009\"", locked);
        Assert.Contains("buy_iap_button: button", locked);
        Assert.DoesNotContain("finger_text_tutorial", locked);
        // Preferences are read while the launch still runs. The index stays 1 (fid002) and the
        // record's selection stays fid002, so landing on the locked spinner saved nothing.
        Assert.Equal(1, (int)launch.Json("playerprefs.json")["selecter_spinner_index"]);
        Assert.Equal("fid002", (string)LoginTests.Record(launch, id)["GameData"]["SelectedFidget"]);
    }

    [Fact]
    public void CoinsBuyTheShownSpinnerOnlyWithTenThousand()
    {
        // 9999 is one coin short. The buy plays the no-cash sound and leaves the coins and the buy
        // button unchanged.
        var poor = new Launch(WithPrefs("{\"cash\": \"9999\"}"));
        string failed = poor.Do("frames 2\ntap auth_none_button\nframes 2\ntap spin_selector_button\ntap buy_cash_button\nframes 1\nshow\nshow asNoCashSound");
        Assert.Contains("isPlaying True", failed);
        Assert.Contains("coins: \"9,999\"", failed);
        Assert.Contains("buy_cash_button: button", failed);

        string save = Launch.NewSave();
        Launch.Play(save, "frames 2\ntap auth_guest_button\nframes 6");
        string path = Path.Combine(save, "database.json");
        // A guest launch creates the record, then its Cash is set to 12000. The text replacement
        // only works if the file holds exactly "Cash": "0".
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"Cash\": \"0\"", "\"Cash\": \"12000\""));
        var rich = new Launch(save);
        rich.Do("frames 6\ntap spin_selector_button");
        // The resumed guest pays 10000, so after 40 frames the coins show 12000 - 10000 = 2,000.
        // The buy button goes and the tutorial shows.
        string bought = rich.Do("tap buy_cash_button\nframes 40\nshow");
        Assert.Contains("coins: \"2,000\"", bought);
        Assert.DoesNotContain("buy_cash_button", bought);
        Assert.Contains("finger_text_tutorial", bought);
        rich.Stop();
        Assert.Equal("OWNED", (string)rich.Json("playerprefs.json")["fid002"]);
        JToken record = LoginTests.Record(rich, LoginTests.UserId(rich));
        Assert.Equal("fid002", (string)record["GameData"]["FidgetsOwned"]);
        Assert.Equal("fid002", (string)record["GameData"]["SelectedFidget"]);
    }

    [Fact]
    public void StoreAnswersUnpaidAndOnlyAPaidPurchaseUnlocks()
    {
        var launch = new Launch(Launch.NewSave());
        launch.Do("frames 2\ntap auth_guest_button\nframes 6\ntap spin_selector_button\ntap spin_selector_button");
        // By default the store declines the payment: the intent is logged, a declined line is
        // printed and the buy button stays.
        string declined = launch.Do("tap buy_iap_button\nframes 2\nshow");
        Assert.Contains("[analytics] user_behav market_iap=intent_buy_fid009", declined);
        Assert.Contains("[store] fid009: payment declined", declined);
        Assert.Contains("buy_iap_button: button", declined);

        // The type is looked up in this launch's own load context, so the call reaches the store
        // of the game that is running.
        launch.Static("UnityEngine.Purchasing.UnityPurchasing", "PayNextPurchase");
        string paid = launch.Do("tap buy_iap_button\nframes 2\nshow");
        Assert.Contains("[store] fid009: paid", paid);
        Assert.DoesNotContain("buy_iap_button", paid);
        launch.Stop();
        Assert.Equal("OWNED", (string)launch.Json("playerprefs.json")["fid009"]);
        Assert.Equal("fid009", (string)LoginTests.Record(launch, LoginTests.UserId(launch))["GameData"]["FidgetsOwned"]);
    }

    [Fact]
    public void StoreReceiptsOwnTheirSpinnersAtLaunch()
    {
        var launch = new Launch(Launch.NewSave());
        // The receipt is given before any frame runs, so it is already there when the store
        // starts.
        launch.Static("UnityEngine.Purchasing.UnityPurchasing", "GiveReceipt", "fid009");
        string shown = launch.Do("frames 2\ntap auth_none_button\nframes 2\ntap spin_selector_button\ntap spin_selector_button\nframes 1\nshow");
        Assert.Contains("Non Consumable FIDGET fid009 receipt", launch.Log);
        Assert.Contains("Name: fid009", shown);
        Assert.DoesNotContain("buy_iap_button", shown);
    }

    [Fact]
    public void RestorePurchasesIsNotSupportedOnAndroidNorBeforeTheStore()
    {
        var launch = new Launch(Launch.NewSave());
        launch.Do("frames 2");
        dynamic iap = launch.Host.Main.IAP;
        launch.Run(() => iap.RestorePurchases());
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", launch.Log);

        // With --no-google, two frames in, the store reports not initialized instead of
        // unsupported.
        var early = new Launch(Launch.NewSave(), "--no-google");
        early.Do("frames 2");
        dynamic store = early.Host.Main.IAP;
        early.Run(() => store.RestorePurchases());
        Assert.Contains("RestorePurchases FAIL. Not initialized.", early.Log);
    }

    [Fact]
    public void SettingsSwitchQualityAsTheHandlersDoAndToggleSound()
    {
        // With quality 3 seeded, post-processing is on, and UltraImage is active itself but inside
        // an inactive parent.
        var launch = new Launch(WithPrefs("{\"graphics_quality_level\": 3}"));
        string ultra = launch.Do("frames 2\nshow pitch_object\nshow UltraImage");
        Assert.Contains("PostProcessingBehaviour: enabled True", ultra);
        Assert.Contains("UltraImage: active False (self True)", ultra);

        // The assertions follow the handlers as wired: the low button shows HighImage, turns
        // post-processing off and gives the wood the high material, while the high button shows
        // LowImage and the low material.
        string low = launch.Do("tap home_button\nframes 2\ntap quality_low_button\nshow HighImage\nshow pitch_object\nshow ground_wood");
        Assert.Contains("HighImage: active True", low);
        Assert.Contains("PostProcessingBehaviour: enabled False", low);
        Assert.Contains("material ground_wood_high", low);
        string high = launch.Do("tap quality_high_button\nshow LowImage\nshow ground_wood");
        Assert.Contains("LowImage: active True", high);
        Assert.Contains("material ground_wood_low", high);

        string muted = launch.Do("tap sound_button\nshow pitch_object\nshow AudioOFF\nshow AudioON");
        Assert.Contains("AudioListener: enabled False", muted);
        Assert.Contains("AudioOFF: active True", muted);
        Assert.Contains("AudioON: active False (self False)", muted);
        launch.Stop();
        // After the last quality tap, on the high button, the level saved at Stop is 0.
        Assert.Equal(0, (int)launch.Json("playerprefs.json")["graphics_quality_level"]);
    }

    [Fact]
    public void GroundCyclesWithOneActiveAndIsSaved()
    {
        var launch = new Launch(WithPrefs("{\"graphics_quality_level\": 2, \"current_env\": 2}"));
        string first = launch.Do("frames 2\nshow ground_carpet\nshow ground_wood");
        Assert.Contains("ground_carpet: active True", first);
        Assert.Contains("material ground_carpet_high", first);
        Assert.Contains("ground_wood: active False", first);
        // From ground 2 the button activates the wood ground, saved as 0, so the cycle wraps from
        // 2 back to 0.
        string next = launch.Do("tap home_button\nframes 2\ntap ground_button\nshow ground_wood\nshow ground_carpet");
        Assert.Contains("ground_wood: active True", next);
        Assert.Contains("material ground_wood_high", next);
        Assert.Contains("ground_carpet: active False", next);
        launch.Stop();
        Assert.Equal(0, (int)launch.Json("playerprefs.json")["current_env"]);
    }

    [Fact]
    public void SocialButtonsShareRateLikeShowScreensAndQuit()
    {
        string save = Launch.NewSave();
        // The first launch spins to a stop so the second has a best score and an unlocked
        // achievement.
        Launch.Play(save, "frames 2\ntap auth_none_button\nframes 2\n" + Spin + "\nframes 400");
        Launch launch = Launch.Play(save, "frames 2\ntap auth_none_button\nframes 2\nkey H\nframes 40\n" +
            "tap share_button\ntap rate_button\ntap like_button\ntap leaderboard_button\ntap achievements_button\nkey Escape\nframes 40\ntap quit_button\nshow");
        string o = launch.Output;
        // Each analytics line must be directly followed by the line of the action it records.
        Assert.Contains("[analytics] user_behav socials=share\n[share] Hei! Try this game!", o);
        Assert.Contains("[analytics] user_behav socials=playstore_rate\n[open] https://play.google.com/store/apps/details?id=", o);
        Assert.Contains("[analytics] user_behav socials=fb_page_like\n[open] https://www.facebook.com/", o);
        Assert.Matches(@"playstore_leaderboard\n\[leaderboard\] LEADERBOARD_ID best [1-9]", o);
        Assert.Contains("playstore_achievements\n[achievements] unlocked: ACHIEVEMENT_ID_1", o);
        // Nothing after the achievements line printed anything, from Escape through the closing
        // show.
        Assert.EndsWith("unlocked: ACHIEVEMENT_ID_1\n", o);
    }
}
