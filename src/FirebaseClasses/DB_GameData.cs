/*
 * Groups a user's game progress values, each held as a string.
 */
using UnityEngine;

namespace FirebaseClasses
{
    public class DB_GameData
    {
	    public string Cash;
	    public string FidgetsOwned;
	    public string HighScore;
	    public string NOSLevel;
	    public string PlayerLevel;
	    public string SelectedFidget;
    }

}
