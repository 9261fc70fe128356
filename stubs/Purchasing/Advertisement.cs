// Stand-in for the engine's ads service (UnityEngine.Advertisements): showing an ad prints it.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show(string placementId) { Console.WriteLine("[ad] " + placementId); }
    }
}
