/*
 * Holds game-wide settings: graphics quality, sound on or off, and the static game version string.
 * Init restores the saved quality from PlayerPrefs, shows its indicator and applies it. The
 * NowOn_Quality methods set a new level, and ApplayQuality turns post-processing on or off, pushes
 * the level to every QualitySettingsMaterial and saves it.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {

	/// <summary>
	/// FirebaseDBManager parses this as an integer when comparing stored versions, so it must stay
	/// a plain whole number.
	/// </summary>
	public static string game_version="1";
    
    public MainManager main_man;

	public bool sound_on;

	public UnityEngine.PostProcessing.PostProcessingBehaviour post_proc;

	public GQuality currentQuality;

	/// <summary>
	/// Stored in PlayerPrefs by ordinal, LOW 0 through ULTRA 3, so reordering the members changes
	/// the meaning of saved values.
	/// </summary>
	public enum GQuality
	{
		LOW,
		NORMAL,
		HIGH,
		ULTRA
	}

	// GRAPHICS QUALITY INDICATORS
	public GameObject LowImage;
	public GameObject NormalImage;
	public GameObject HighImage;
	public GameObject UltraImage;

	// AUDIO ON/OFF INDICATORS
	public GameObject AudioON;
	public GameObject AudioOFF;

	public AudioListener audioListener;


	// PLAYER PREFS
	private string PLAYER_PREFS_QUALITY="graphics_quality_level";


    /// <summary>
    ///  This function initializate the settings of the game.
    /// </summary>
    public void Init()
    {

        // imposta sempre tutto a zero prima di caricare le 
        // quality settings e integrarle nel gioco
        post_proc.enabled=false;

		// Defaults to 0 (LOW) when nothing was saved. A saved number outside 0..3 casts to no
		// named member: no indicator is shown, and ApplayQuality matches no case but saves the
		// number again.
		int saved_lev = PlayerPrefs.GetInt(PLAYER_PREFS_QUALITY,0);
		currentQuality =(GQuality)(saved_lev);

		// All indicators are hidden first so that at most one is visible after the checks below.
		LowImage.SetActive(false);
		NormalImage.SetActive(false);
		HighImage.SetActive(false);
		UltraImage.SetActive(false);

		if(currentQuality == GQuality.LOW)
				LowImage.SetActive(true);

		if(currentQuality ==GQuality.NORMAL)
				NormalImage.SetActive(true);

		if(currentQuality ==GQuality.HIGH)
				HighImage.SetActive(true);

		if(currentQuality ==GQuality.ULTRA)
				UltraImage.SetActive(true);

		ApplayQuality();

		sound_on=true;

    }

	#region Set Graphics Quality
	public void NowOn_Quality_Low()
	{
			LowImage.SetActive(false);
			NormalImage.SetActive(false);
			HighImage.SetActive(false);
			UltraImage.SetActive(false);
			
			HighImage.SetActive(true);
			currentQuality = GQuality.HIGH;

			ApplayQuality();
	}

	public void NowOn_Quality_Normal()
	{
		LowImage.SetActive(false);
		NormalImage.SetActive(false);
		HighImage.SetActive(false);
		UltraImage.SetActive(false);
		
		HighImage.SetActive(true);
		currentQuality = GQuality.HIGH;

		ApplayQuality();
	}

	public void NowOn_Quality_High()
	{

		LowImage.SetActive(false);
		NormalImage.SetActive(false);
		HighImage.SetActive(false);
		UltraImage.SetActive(false);
		
		LowImage.SetActive(true);
		currentQuality = GQuality.LOW;
	
		ApplayQuality();
	}

	public void NowOn_Quality_Ultra()
	{

		LowImage.SetActive(false);
		NormalImage.SetActive(false);
		HighImage.SetActive(false);
		UltraImage.SetActive(false);
	
		LowImage.SetActive(true);
		currentQuality = GQuality.LOW;

		ApplayQuality();
	}

	/// <summary>
	/// Select a quality setting for the game and try to applay it at materials and postproc.
	/// </summary>
	public void ApplayQuality()
	{
		// Only ULTRA enables post-processing; every level refreshes the materials.
		switch(currentQuality)
		{
		case GQuality.LOW:
			EnableDisablePostProcessing(false);
			SetMaterialsQuality();
			break;

		case GQuality.NORMAL:
			EnableDisablePostProcessing(false);
			SetMaterialsQuality();
			break;
			
		case GQuality.HIGH:
			EnableDisablePostProcessing(false);
			SetMaterialsQuality();
			break;
			
		case GQuality.ULTRA:
			EnableDisablePostProcessing(true);
			SetMaterialsQuality();
			break;
		}			
		// Saved on every apply so Init restores the same level on the next launch.
		PlayerPrefs.SetInt(PLAYER_PREFS_QUALITY,(int)currentQuality);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Assigns the material quality.
	/// </summary>
	public void SetMaterialsQuality()
	{
		// try find materials
		QualitySettingsMaterial[] mats=FindObjectsOfType<QualitySettingsMaterial>();
		
		// assign the game quality...
		foreach(QualitySettingsMaterial mat in mats)
		{
			// FindObjectsOfType returns only active objects that exist at this moment, so
			// materials on inactive or later-created objects keep their old setting until the next
			// apply.
			mat.Apply(currentQuality);
		}

	}

	public void EnableDisablePostProcessing(bool enable)
	{
		post_proc.enabled = enable;
	}

	#endregion

	#region Audio on /off
	/// <summary>
	/// Flips sound and keeps the listener and both on/off indicators in step with sound_on.
	/// </summary>
	public void ToogleSound()
	{
		sound_on =!sound_on;
		
		audioListener.enabled = sound_on;
		
		AudioON.SetActive(sound_on);
		AudioOFF.SetActive(!sound_on);
	}
	#endregion

}
