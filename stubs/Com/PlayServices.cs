// Stand-in for the Play services bindings (Com.Google.Android.Gms) that the interfaces in src/Com
// name: nothing calls them, so they are bare declarations.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public interface PendingResult<R> { }
    public interface GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
