/*
 * String identifiers for six spinner achievements and the best-rounds leaderboard, kept as
 * constants so callers pass these ids to the games service instead of repeating literal text.
 */
using UnityEngine;

public static class GPGSIds
{
    public const string achievement_5__0__0__0___spinners___ = "ACHIEVEMENT_ID_5000_SPINNERS";
    public const string achievement_100_spinners = "ACHIEVEMENT_ID_100_SPINNERS";
    public const string achievement_250_spinners = "ACHIEVEMENT_ID_250_SPINNERS";
    public const string achievement_500_spinners = "ACHIEVEMENT_ID_500_SPINNERS";
    public const string leaderboard_best_rounds = "LEADERBOARD_ID_BEST_ROUNDS";
    public const string achievement_1000_spinnersssss = "ACHIEVEMENT_ID_1000_SPINNERS";
    public const string achievement_first_spinner = "ACHIEVEMENT_ID_FIRST_SPINNER";
}
