/*
 * Keeps player values in one shared instance and saves or loads each one under its own PlayerPrefs
 * key.
 */
using UnityEngine;


public class PlayerData 
{
	/// <summary>
	/// These strings are the PlayerPrefs key names, so changing one orphans the values already
	/// saved under the old key.
	/// </summary>
	public static string STR_CASH  = "cash";
	public static string STR_BESTSCORE = "best_score";
	public static string STR_SELECTEDSPINNERINDEX = "selecter_spinner_index";
    public static string STR_ENV_GROUND_ACTIVE = "current_env";

    public static string STR_GAMEDATA_NOSLEVEL = "nos_level";
    public static string STR_GAMEDATA_PLAYERLEVEL = "player_level";

	public string id;
	public string name;
	public long cash;
	public int score;
	public int bestScore;
	public int selected_spinner_index;
    public int selected_env;

    public string fidget_owned;

	private static PlayerData instance = null;

	private PlayerData()
	{}

	/// <summary>
	/// Created lazily on first access; the private constructor keeps this as the only instance.
	/// </summary>
	public static PlayerData Instance
	{
		get{ 
			if(instance == null)
			{
				instance = new PlayerData();
			}
			return instance;
		}
	}


    #region CASH DATA
	public void SaveCashData()
	{
		// PlayerPrefs has no long setter, so cash is stored as text. Save writes it to disk right
		// away.
		PlayerPrefs.SetString(STR_CASH, cash.ToString());
		PlayerPrefs.Save();
	}
	public void LoadCashData()
	{
        // The default "0" gives 0 cash when no key exists, but long.Parse throws on text that is
        // not a number.
        string buffer = PlayerPrefs.GetString(STR_CASH, "0");
        this.cash = long.Parse(buffer);
	}
    #endregion


    #region BEST SCORE
	public void SaveBestScore()
	{
		PlayerPrefs.SetInt(STR_BESTSCORE, bestScore);
		PlayerPrefs.Save();
	}
	public void LoadBestScore()
	{
		// Each load falls back to 0 when its key has never been saved.
		this.bestScore = PlayerPrefs.GetInt(STR_BESTSCORE, 0);		
	}
    #endregion


    #region SPINNER
	public void SaveSelectedSpinner()
	{
		PlayerPrefs.SetInt(STR_SELECTEDSPINNERINDEX, selected_spinner_index);
		PlayerPrefs.Save();
	}
	public void LoadSelectedSpinner()
	{
		this.selected_spinner_index = PlayerPrefs.GetInt(STR_SELECTEDSPINNERINDEX, 0);
	}
    #endregion


    #region ENV
    public void SaveSelectedEnv()
    {
        PlayerPrefs.SetInt(STR_ENV_GROUND_ACTIVE, selected_env);
        PlayerPrefs.Save();
    }
    public void LoadSelectedEnv()
    {
        this.selected_env = PlayerPrefs.GetInt(STR_ENV_GROUND_ACTIVE, 0);
    }
    #endregion



    #region FIREBASE
    public void Firebase_LoadData(string UID_user)
    {
    }
    #endregion









}
