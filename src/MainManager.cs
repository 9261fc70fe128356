/*
 * Drives the game's start-up and its camera views. Start chains the services: gpm.Init, then its
 * OnLoginDone runs IAP.Init, then IAP's OnInitComplete runs auth.Init, and the auth events decide
 * whether swipeman starts with loaded user data or without it. The IAPManager shown raises
 * OnInitComplete after both a successful and a failed store setup, so auth.Init runs in either
 * case. current_camera_location is shared by Update and the GoOn methods: 0 is the floor, 1 the
 * home wall and 2 the exit wall. Each view change tweens the camera with FromTo and fades the
 * walls with MaterialFadeIn.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using FirebaseClasses;
using UnityEngine.UI;

public class MainManager : MonoBehaviour
{
	public GameSettings game_settings;
	public EnvManager env_manager;

	public GameObject exit_panel;
	public GameObject gameplay_canvas;

	public GameObject mainCameraOwner;
	public GameObject homeWall;
	public GameObject exitwall;
	public GameObject[] groundsList;
	public int curr_ground_index;

	/// <summary>
	/// Holds 0 for the floor, 1 for the home wall or 2 for the exit wall; the GoOn methods set it
	/// and Update's H key cycles it.
	/// </summary>
	public int current_camera_location;

	public swipemananger swipeman;

	public IAPManager IAP;
	public GooglePlayManager gpm;
	public Auth auth;


	public UserLoggedVisual userLoggedVisual;
	public GameObject startLogin_auth_panel;
	public GameObject social_auth_panel;
	public GameObject loading_icon_spinner;
	public Text login_text;

	public GameObject auth_google_button;
	public GameObject auth_facebook_button;
	public GameObject auth_guest_button;
	public GameObject auth_none_button;
	    




	private void Start()
	{
		// Keeps the device screen from dimming while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;		

		startLogin_auth_panel.SetActive(true);
		social_auth_panel.SetActive(false);  
           
		current_camera_location = 0;

		game_settings = GetComponent<GameSettings>();
		env_manager = GetComponent<EnvManager>();
		// The back-references are set before each Init call.
		game_settings.main_man = this;
		env_manager.main_man   = this;

		game_settings.Init();
		env_manager.Init();


        #region NEW MANAGERS

		// These are plain objects rather than components, so they are created here and handed the
		// scene objects they need.
		gpm = new GooglePlayManager();
		IAP = new IAPManager();
		auth = new Auth();
        
        auth.loading_icon_spinner = loading_icon_spinner;
		auth.login_text = login_text;

		auth.auth_google_button = auth_google_button;
		auth.auth_facebook_button = auth_facebook_button;
		auth.auth_guest_button = auth_guest_button;
		auth.auth_none_button  = auth_none_button;
		 



		// Register event handlers for the authentication result
		auth.OnAuthSuccess += Auth_OnAuthSuccess;
		auth.OnAuthFailed += Auth_OnAuthFailed;

		// Shows the social login choices only when auth reports a first access.
		auth.OnFirstAccess += delegate(object a, EventArgs b)
		{
			Debug.Log("MainManager.auth.OnFirstAccess => social_auth_panel.SetActive(true);");
			social_auth_panel.SetActive(true);     
		};

		// Runs auth.Init once IAP setup has ended, whether it succeeded or failed.
		IAP.OnInitComplete += delegate(object sender, EventArgs e)
		{
			Debug.Log("MainManager.IAP.OnInitComplete => auth.Init();");
			auth.Init();
		};

        gpm.OnLoginDone += delegate(object sender, EventArgs e)
		{
			Debug.Log("MainManager.gpm.OnLoginDone => IAP.Init();");
			IAP.Init();	
		};

		// Starts the chain; nothing further in it runs until gpm raises OnLoginDone.
		Debug.Log("MainManager.Start() => gpm.Init();");
        gpm.Init();

        #endregion 
	}







	/// <summary>
	/// Shows the identity that matches the login type, subscribes to the database results, and
	/// shows the waiting panel until one of the two handlers below hides it.
	/// </summary>
	void Auth_OnAuthSuccess(object sender, EventArgs e)
	{
		Debug.Log("MainManager.Auth_OnAuthSuccess => swipeman.Init(true);");

        startLogin_auth_panel.SetActive(false);


		if(auth.loggedType == Auth.LoginType.FACEBOOK)
		{
			userLoggedVisual.SetAsFacebook(auth.fb_username, auth.fb_userimage);
		}

		if(auth.loggedType == Auth.LoginType.GOOGLE)
		{
			userLoggedVisual.SetAsGoogle(auth.google_username, auth.google_userimage);
		}

		if (auth.loggedType == Auth.LoginType.GUEST)
		{
			userLoggedVisual.SetAsGuest(auth.guest_id);
		}

		if (auth.loggedType == Auth.LoginType.NOTLOGIN)
		{
			userLoggedVisual.SetNotLogged();
		}

		auth.db_manager.OnDataReceived += Db_manager_OnDataReceived;
		auth.db_manager.OnDataErrorReceived += Db_manager_OnDataErrorReceived;
		swipeman.panel_retreive_data_from_firebase.SetActive(true);
	}

	/// <summary>
	/// On a data error the game still starts, with no logged-in user and no data.
	/// </summary>
	void Db_manager_OnDataErrorReceived(object sender, EventArgs e)
	{
		swipeman.panel_retreive_data_from_firebase.SetActive(false);
		swipeman.Init(false, null);
	}

	void Db_manager_OnDataReceived(object sender, EventArgs e)
	{
        // Both version strings are read as integers, and int.Parse throws if either is not a
        // number. For example, local "12" against stored "12" or "11" starts the game with the
        // user node, while local "12" against stored "13" shows the update panel instead.
        if (int.Parse(GameSettings.game_version) >= 
            int.Parse(auth.db_manager.userNode.UserData.GameVersion)) {
			swipeman.panel_retreive_data_from_firebase.SetActive(false);
			swipeman.Init(true, auth.db_manager.userNode);
        } else {
            swipeman.panel_game_up_to_date.SetActive(true);
        }
	}



	/// <summary>
	/// Only logs, and the login panel stays visible so another login can be tried.
	/// </summary>
	void Auth_OnAuthFailed(object sender, System.EventArgs e)
	{
		Debug.Log("MainManager.Auth_OnAuthFailed => swipeman.Init(false);");
	}





	/// <summary>
	/// Skips login entirely and starts swipeman in its not-logged mode.
	/// </summary>
	public void StartGame_Without_Auth()
	{
		startLogin_auth_panel.SetActive(false);
		swipeman.Init(false, null);
	}







	/// <summary>
	/// Escape always goes to the exit wall.
	/// </summary>
	void Update () {		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GoOnEXITWALL();
		}

		// H steps the view forward and wraps past 1. From 0 it goes to 1 and the home wall; from 1
		// it becomes 2, wraps to 0 and goes to the floor; from 2 it becomes 3, wraps to 0 and also
		// goes to the floor.
		if(Input.GetKeyDown(KeyCode.H))
		{
			current_camera_location++;
			if (current_camera_location > 1) {
				current_camera_location = 0;
			}
			if(current_camera_location == 0)
			{
				GoOnFLOOR();
			}
			if(current_camera_location == 1)
			{
				GoOnHOMEWALL();
			}
		}
	}


	public void Start_Login_Google()
	{
		auth.FirebaseGoogleAuth();
	}
	public void Start_Login_Facebook()
	{
		auth.InitFacebook();
	}
	public void Start_Login_Guest()
	{
		auth.AnonymouslyAuth();   
	}
	public void Start_Without_Login()
	{

	}
	public void Hide_tutorial_page1()
	{

	}
	public void Hide_tutorial_page2()
	{

	}



	public void ShareGame()
	{
		FirebaseManager.Share();
		ShareBunch.GetInstance().ShareText("Hei! Try this game! It's free and awesome! https://play.google.com/store/apps/details?id=com.valrolix.fidgetspinnerthreed");
	}
	public void RateGame()
	{
		FirebaseManager.Rate();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.valrolix.fidgetspinnerthreed");
	}
	public void FBLike()
	{
		FirebaseManager.FBLike();
		Application.OpenURL("https://www.facebook.com/game-page-example/");
	}
	public void GP_ShowLeaderBoard()
	{
		gpm.ShowLeaderboard();
	}
	public void GP_ShowAchievements()
	{
		gpm.ShowAchievements();
	}
	public void ApplicationQuit()
	{
		Application.Quit();
	}





	/// <summary>
	/// Turns off free camera control, then tweens the camera to a fixed pose over 1 second and
	/// levels the child image. Both walls fade from black to white over 2 seconds with their
	/// children shown, and the gameplay UI is hidden.
	/// </summary>
	public void GoOnHOMEWALL()
	{
		mainCameraOwner.GetComponent<CameraController>().enabled = false;
		FromTo ft = mainCameraOwner.GetComponent<FromTo>();

		Vector3 pos_start = mainCameraOwner.transform.position;	
		Vector3 pos_to    = new Vector3(-1.5f, 24.8f, -74.9f);
		Vector3 rot_start = mainCameraOwner.transform.rotation.eulerAngles;
		Vector3 rot_to    = new Vector3(-7.3f, 182.01f, 0f);

		ft.StartMovement(pos_start, pos_to, rot_start, rot_to, 1f, true, true);

		// The camera's first child is the camera image object, whose rotation is tweened
		// separately back to zero.
		GameObject cameraImage = mainCameraOwner.transform.GetChild(0).gameObject;
		Vector3 rot_start_image = cameraImage.transform.rotation.eulerAngles;
		Vector3 rot_to_image    = new Vector3(0f,0f, 0f);
		cameraImage.GetComponent<FromTo>().StartMovement(Vector3.zero, Vector3.zero, rot_start_image, rot_to_image, 1, true, true);


		homeWall.GetComponent<MaterialFadeIn>().StartFade(Color.black, Color.white, "_Color", 2f, true);
		homeWall.transform.GetChild(0).gameObject.SetActive(true);

		exitwall.GetComponent<MaterialFadeIn>().StartFade(Color.black, Color.white, "_Color", 2f, true);
		exitwall.transform.GetChild(0).gameObject.SetActive(true);

		gameplay_canvas.SetActive(false);

		current_camera_location = 1;
	}
	/// <summary>
	/// Moves the camera to the exit wall's fixed pose. The image reset and wall fade-in run only
	/// when coming from the floor, since the home wall view has already done them.
	/// </summary>
	public void GoOnEXITWALL()
	{
		mainCameraOwner.GetComponent<CameraController>().enabled = false;
		FromTo ft = mainCameraOwner.GetComponent<FromTo>();

		Vector3 pos_start = mainCameraOwner.transform.position;	
		Vector3 pos_to    = new Vector3(-82.6f, 24.7f, -84f);
		Vector3 rot_start = mainCameraOwner.transform.rotation.eulerAngles;
		Vector3 rot_to    = new Vector3(-7f, -188.01f, 0f);

		ft.StartMovement(pos_start, pos_to, rot_start, rot_to, 1f, true, true);
        if (current_camera_location == 0)
        {
            GameObject cameraImage = mainCameraOwner.transform.GetChild(0).gameObject;
            Vector3 rot_start_image = cameraImage.transform.rotation.eulerAngles;
            Vector3 rot_to_image    = new Vector3(0f,0f, 0f);
            cameraImage.GetComponent<FromTo>().StartMovement(Vector3.zero, Vector3.zero, rot_start_image, rot_to_image, 1, true, true);


            homeWall.GetComponent<MaterialFadeIn>().StartFade(Color.black, Color.white, "_Color", 2f, true);
            homeWall.transform.GetChild(0).gameObject.SetActive(true);

            exitwall.GetComponent<MaterialFadeIn>().StartFade(Color.black, Color.white, "_Color", 2f, true);
            exitwall.transform.GetChild(0).gameObject.SetActive(true);
        }
		gameplay_canvas.SetActive(false);

		current_camera_location = 2;
	}




	/// <summary>
	/// Tweens the camera back to the origin and fades both walls to black over 1 second with their
	/// children hidden. It also resets the image's local offset and shows the gameplay UI again.
	/// </summary>
	public void GoOnFLOOR()
	{
		Vector3 pos_to    = new Vector3(0f,0f,0f);
		Vector3 rot_to    = new Vector3(0f,0f,0f); 
		Vector3 pos_start = mainCameraOwner.transform.position;	
		Vector3 rot_start = mainCameraOwner.transform.rotation.eulerAngles;  

		mainCameraOwner.GetComponent<FromTo>().StartMovement(pos_start, pos_to, rot_start, rot_to, 1, true, false);
        // Camera control is turned back on only when the move has ended, in ArrivedOnFLOOR.
        mainCameraOwner.GetComponent<FromTo>().OnArrived += ArrivedOnFLOOR;
        mainCameraOwner.GetComponent<CameraController>().Reset();

		homeWall.GetComponent<MaterialFadeIn>().StartFade(Color.white, Color.black, "_Color", 1, true);
		homeWall.transform.GetChild(0).gameObject.SetActive(false);

		exitwall.GetComponent<MaterialFadeIn>().StartFade(Color.white, Color.black, "_Color", 1, true);
		exitwall.transform.GetChild(0).gameObject.SetActive(false);


		GameObject cameraImage = mainCameraOwner.transform.GetChild(0).gameObject;
        cameraImage.transform.localPosition = new Vector3(0f,0f,-2.77f);

		gameplay_canvas.SetActive(true);

		current_camera_location = 0;

	}

    
    /// <summary>
    /// Unsubscribes itself first, so each GoOnFLOOR subscription runs just once, then turns camera
    /// control back on from a reset state.
    /// </summary>
    void ArrivedOnFLOOR(object sender, EventArgs e)
    {
        mainCameraOwner.GetComponent<FromTo>().OnArrived -= ArrivedOnFLOOR;
        mainCameraOwner.GetComponent<CameraController>().enabled = true;
        mainCameraOwner.GetComponent<CameraController>().Reset();

    }



}
