/*
 * Pairs one user's game data with their account data in a single object.
 */
using UnityEngine;

namespace FirebaseClasses
{
public class DB_UserNode
{

	  public DB_GameData GameData;
	  public DB_UserData UserData;


}
}
