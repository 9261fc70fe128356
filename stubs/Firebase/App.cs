// Stand-in for the Firebase SDK's app object (Firebase, Firebase.Unity.Editor) and its analytics
// (Firebase.Analytics), which print each event on standard output.
using System;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        static FirebaseApp instance;

        public static FirebaseApp DefaultInstance { get { return instance ?? (instance = new FirebaseApp()); } }

        public string DatabaseUrl { get; internal set; }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl) { app.DatabaseUrl = databaseUrl; }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Console.WriteLine("[analytics] " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
