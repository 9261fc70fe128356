/*
 * Groups a user's account values, such as email and provider, as strings.
 */
using UnityEngine;

namespace FirebaseClasses
{
    public class DB_UserData
    {
		public string GameVersion;
		public string Email;
		public string Provider;
		public string UserName;
    }
}
