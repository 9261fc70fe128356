/*
 * Static helpers that send Firebase Analytics events for gameplay actions, social actions and
 * purchases. Each call logs one event, named "user_event" or "user_behav", carrying a single
 * string parameter: the parameter name groups the action and the value names it.
 */
using UnityEngine;
using Firebase.Analytics;

public class FirebaseManager : MonoBehaviour {

	
	public static void Spinned()
    {
        FirebaseAnalytics.LogEvent("user_event", "user_gameplay", "spinned");
    }

    public static void Stopped()
    {
        FirebaseAnalytics.LogEvent("user_event", "user_gameplay", "stopped");
    }

    public static void NOSShowed()
    {
        FirebaseAnalytics.LogEvent("user_event", "user_gameplay", "nos_showed");
    }

    public static void NOSUsed()
    {
        FirebaseAnalytics.LogEvent("user_event", "user_gameplay", "nos_used");
    }

    public static void Share()
    {
        FirebaseAnalytics.LogEvent("user_behav", "socials", "share");
    }

    public static void Rate()
    {
        FirebaseAnalytics.LogEvent("user_behav", "socials", "playstore_rate");
    }

    public static void FBLike()
    {
        FirebaseAnalytics.LogEvent("user_behav", "socials", "fb_page_like");
    }

    public static void ShowLeaderboard()
    {
        FirebaseAnalytics.LogEvent("user_behav", "socials", "playstore_leaderboard");
    }

    public static void ShowAchievements()
    {
        FirebaseAnalytics.LogEvent("user_behav", "socials", "playstore_achievements");
    }

    /// <summary>
    /// The fidget id is appended to the value, so id "fid001" is logged as "intent_buy_fid001". The
    /// two bought methods below both log "bought_" plus the id and differ only in the parameter
    /// name, market_iap or market_cash.
    /// </summary>
    public static void IntentBuyFidgetIAP(string id)
    {
        FirebaseAnalytics.LogEvent("user_behav", "market_iap", "intent_buy_"+id);
    }

    public static void BounghtFidgetIAP(string id)
    {
        FirebaseAnalytics.LogEvent("user_behav", "market_iap", "bought_" + id);
    }

    public static void BounghtFidgetCash(string id)
    {
        FirebaseAnalytics.LogEvent("user_behav", "market_cash", "bought_" + id);
    }

}
