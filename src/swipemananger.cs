/*
 * Turns a swipe into a simulated spin of the selected fidget spinner and handles scoring, a boost
 * minigame, spinner selection and purchases. Init must run first: it loads best score, coins,
 * owned and selected spinners from the user node when one is given, otherwise from local data,
 * then sets gameInit so Update acts. Releasing a swipe sets a start speed and a constant
 * deceleration from the spinner's mass, radii and friction; Update then advances time, rotates the
 * spinner, fills the speedometer rings and counts rounds until the stop time. At the stop, best
 * score, coins and leaderboard are stored and an ad may show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class swipemananger : MonoBehaviour
{
    //swiping
    [HideInInspector]
    public float t;
    /// <summary>
    /// tmiddle is the time at which omega = omega_0 - 2*alpha*t reaches zero, that is omega_0 /
    /// (2*alpha); once t passes it the spin ends. Brake and the boost release both change it.
    /// </summary>
    [HideInInspector]
    public float tmiddle;
    [HideInInspector]
    public Vector2 start;
    [HideInInspector]
    public float starttime;
    /// <summary>
    /// inertia, impulse, omega_0, alpha, dir and theta_0 are set on each swipe release; omega and
    /// theta are derived from them and t on every spinning frame.
    /// </summary>
    [HideInInspector]
    public float inertia;
    [HideInInspector]
    public float impulse;
    [HideInInspector]
    public float omega_0;
    [HideInInspector]
    public float theta_0;
    [HideInInspector]
    public float omega;
    [HideInInspector]
    public float alpha;
    [HideInInspector]
    public float dir;
    [HideInInspector]
    public float theta;
    /// <summary>
    /// Whole turns in the current spin, theta / 360 truncated; it is also the coin reward and the
    /// value sent to achievements and the leaderboard.
    /// </summary>
    [HideInInspector]
    public int rounds;
    /// <summary>
    /// Starts false, so right after Init the spin branch runs with zero speed and the stop branch
    /// then sets it true; from then on it is true while waiting for a swipe.
    /// </summary>
    [HideInInspector]
    public bool stopped;
    /// <summary>
    /// These defaults are replaced by the selected spinner's FidgetProps in
    /// ApplySpinnerForCurrentIndex, which Init calls.
    /// </summary>
    [HideInInspector]
    public float mass = 0.25f;
    [HideInInspector]
    public float attrite = 25;
    [HideInInspector]
    public float inner_radiuos = 0.2f;
    [HideInInspector]
    public float outer_radious = 0.7f;


    [HideInInspector]
    private CoinsCash coinCash;

    public TextMesh
        text_mesh_rounds,
        text_mesh_bestrounds,
        text_mesh_time,
        text_mesh_rpm;
    public Text
        text_mesh_fidget_info_name,
        text_mesh_fidget_info_weight,
        text_mesh_fidget_info_diameter,
        text_mesh_fidget_info_friction;
    public GameObject
        newRecordImage;
    public Image
        speedometer1, 
        speedometer2, 
        speedometer3;
    public GameObject
        spin_selector_button,
        spin_brake_button;
    public ParticleSystem smoke_vfx;
    public GameObject
        finger_tutorial,
        finger_text_tutorial,
        gui_swipe_elements,
        gui_buy_elements,
        gui_buying_failed,
        gui_nos_elements,
        nos_button,
        nos_inactive,
        nos_active;
    public Image
        nos_bars_image,
        nos_release_back_image,
        nos_release_bars_image;

    private Shake cameraShake;


    private MainManager mainman;

    //NOS Variables
    private float
        nos_not_interacted_time_decrease_factor = 0.0045f,
        nos_interacted_time_decrease_factor = 0.015f,
        nos_capacity = 3f;
    /// <summary>
    /// breaked marks a spin ended by Brake, which forfeits the coin reward; second_circle_got and
    /// third_circle_got record which speedometer ring the spin reached and gate the boost offer;
    /// release_nos is true while the boost is being spent.
    /// </summary>
    private bool
        breaked = false,
        third_circle_got = false,
        second_circle_got = false,
        release_nos = false,
        nos_used_for_this_round = false,
        nos_tool_interactiongot = false;
    /// <summary>
    /// Boost meter fill: starts at 0.75 when offered, rises 0.15 per button press and falls every
    /// frame; reaching 1 starts the release and reaching 0 closes the meter.
    /// </summary>
    private float
        nos_status = 0;
    /// <summary>
    /// Boost left to spend: set to nos_capacity (3) at release and reduced by 0.01 per frame, so a
    /// full release lasts 300 frames.
    /// </summary>
    private float
        nos_quantity_remained = 0;
    public ParticleSystem nos_vfx;

    /// <summary>
    /// Counts down once per stop whose omega_0 exceeded 100; at zero a video ad shows and it resets
    /// to ads_every, so every seventh such spin shows one.
    /// </summary>
    private int ads_counter = 0;
    private int ads_every = 7;

    [Header("SPINNERS")]
    public GameObject[] spinners_list;
    public GameObject spinnerOwner;
    private FidgetProps currentFidgetPros;
    private Color tempVFXColor;
    public List<String> FidgetOwnedList;

    [Header("AUDIOS")]
    public AudioSource as_fidget_spinner_vfx1;
    public AudioSource as_fidget_spinner_vfx2;
    public AudioSource as_nos_erogation1;
    /// <summary>
    /// Whole-degree spin angle and its previous value; each change restarts the click sound.
    /// </summary>
    private int
        afx_theta,
        afx_theta_prev;
    [Header("OTHERS OVERLAP GUI")]
    public GameObject
        panel_retreive_data_from_firebase;
    public GameObject
        panel_game_up_to_date;

    /// <summary>
    /// Set at the end of Init; Update does nothing before it.
    /// </summary>
    private bool gameInit;

    /// <summary>
    /// Remote user record given to Init; null means local mode, where best score and selection go
    /// through PlayerData and nothing is saved remotely.
    /// </summary>
    private FirebaseClasses.DB_UserNode uNode;


    /// <summary>
    /// Must complete before Update does anything, and each call subscribes the purchase handlers
    /// again. The node's HighScore and Cash are read with Int32.Parse, so they must hold integer
    /// text or a FormatException is thrown.
    /// </summary>
    public void Init(bool authSuccess, FirebaseClasses.DB_UserNode userNode)
    {
        start = Vector2.zero;
        uNode = userNode;



        PlayerData.Instance.LoadBestScore();



        // Formats t with group separators and three decimals, e.g. 1234.5 gives 1,234.500 in a
        // culture that groups with commas.
        string q = String.Format("{0:#,0.000}", t);
        text_mesh_rounds.text = "Rounds " + 0 + "";
        text_mesh_time.text = "Time " + q + "";
        if (userNode == null)
        {
            text_mesh_bestrounds.text = "Best " + PlayerData.Instance.bestScore + "";
        }
        else
        {
            text_mesh_bestrounds.text = "Best " + Int32.Parse(userNode.GameData.HighScore) + "";
        }
        text_mesh_rpm.text = "" + 0;

        speedometer1.fillAmount = 0;
        speedometer2.fillAmount = 0;
        speedometer3.fillAmount = 0;

        mainman = FindObjectOfType<MainManager>();
        tempVFXColor = new Color();

        coinCash = FindObjectOfType<CoinsCash>();
        // Coins come from CoinsCash.Init and, when a user node exists, are then overwritten by its
        // Cash value.
        coinCash.Init();
        if (userNode != null)
        {
            coinCash.SetCurrent(Int32.Parse(userNode.GameData.Cash));
        }

        cameraShake = FindObjectOfType<Shake>();

        FidgetOwnedList = new List<String>();
        mainman.IAP.OnFidgetBought += IAP_OnFidgetBought;
        mainman.IAP.OnFidgePurchaseFailed += IAP_OnFidgePurchaseFailed;

        // Without a user node, or when auth failed, ownership comes from the IAP object's
        // ownerFidgetsBought list; otherwise from the node's FidgetsOwned string. Each id flags
        // every prefab in spinners_list whose FidgetProps id matches it.
        if (userNode == null || !authSuccess)
        {
            foreach (String id in mainman.IAP.ownerFidgetsBought)
            {
                FidgetOwnedList.Add(id);
                foreach (GameObject go in spinners_list)
                {
                    FidgetProps fp = go.GetComponent<FidgetProps>();
                    if (fp.id.Equals(id))
                    {
                        fp.owned = true;
                    }
                }
            }
        }
        else
        {
            if (userNode != null)
            {
                if (!String.IsNullOrEmpty(userNode.GameData.FidgetsOwned))
                {
                    // FidgetsOwned holds ids joined by '&', so "a&b" gives a and b; empty pieces,
                    // such as from a trailing '&', are skipped.
                    string[] idInFirebase = userNode.GameData.FidgetsOwned.Split('&');
                    foreach (string id in idInFirebase)
                    {
                        if (!String.IsNullOrEmpty(id))
                        {
                            FidgetOwnedList.Add(id);
                            foreach (GameObject go in spinners_list)
                            {
                                FidgetProps fp = go.GetComponent<FidgetProps>();
                                if (fp.id.Equals(id))
                                {
                                    fp.owned = true;
                                }
                            }
                        }
                    }
                }
            }
        }



        // In local mode the saved index is loaded and reset to 0 when beyond the list, e.g. index
        // 5 with 5 prefabs becomes 0 and is saved.
        if (userNode == null)
        {
            Debug.Log("SEL FID. if(userNode == null)");
            PlayerData.Instance.LoadSelectedSpinner();
            if(PlayerData.Instance.selected_spinner_index >= spinners_list.Length)
            {
                PlayerData.Instance.selected_spinner_index = 0;
                PlayerData.Instance.SaveSelectedSpinner();
            }
        }
        else
        {
            Debug.Log("SEL FID. if(userNode != null) => selecter fidget = " + userNode.GameData.SelectedFidget);

            String fromFirebase = userNode.GameData.SelectedFidget;
            // An empty remote selection resets to the first spinner; otherwise the index of the
            // prefab with that id is used, the last match winning, and with no match the index
            // keeps whatever value PlayerData already held.
            if (String.IsNullOrEmpty(fromFirebase))
            {
                PlayerData.Instance.selected_spinner_index = 0;
                PlayerData.Instance.SaveSelectedSpinner();

            }
            else
            {
                int cont = 0;
                Debug.Log("SEL FID.  -------- Searching for " + fromFirebase);
                foreach (GameObject go in spinners_list)
                {

                    Debug.Log("SEL FID.  -------- Searching .. curr " + go.GetComponent<FidgetProps>().id.Equals(fromFirebase));
                    if (go.GetComponent<FidgetProps>().id.Equals(fromFirebase))
                    {
                        Debug.Log("SEL FID.  -------- FOUNDDDDD AND ASSIGNED!!!!");
                        PlayerData.Instance.selected_spinner_index = cont;
                    }
                    cont++;
                }
            }
        }

        // The ad countdown starts full, and the spinner model is built only now that the index is
        // settled.
        ads_counter = ads_every;
        ApplySpinnerForCurrentIndex();

        gameInit = true;
    }

    private void Update () {

        if (!gameInit)
        {
            return;
        }

        // While stopped, the frame is skipped unless the pointer is in the bottom 30% of the
        // screen (Unity screen y grows upward; height 1000 means y <= 300), so swipes only start
        // there; this also freezes the labels.
        if (!(Input.mousePosition.y <= Screen.height * 30.0f / 100.0f) && stopped)
        {
            return;
        }

        // An unowned spinner cannot be spun; ApplySpinnerForCurrentIndex shows the buy UI instead.
        if(!currentFidgetPros.owned)
        {
            return;
        }

        {
            if (stopped)
            {
                // In the editor the mouse stands in for touch; on iOS and Android the first touch
                // is used; other platforms get no swipe input.
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        start = Input.mousePosition;
                        starttime = Time.realtimeSinceStartup;
                        t = 0;
                    }
                    if (Input.GetMouseButtonUp(0))
                    {
                        // The swipe vector is divided by screen size, so push is the squared
                        // fraction of the screen crossed; the direction depends only on the sign
                        // of the horizontal part.
                        var delta = new Vector2(Input.mousePosition.x - start.x, Input.mousePosition.y - start.y);
                        delta.x = delta.x / Screen.width;
                        delta.y = delta.y / Screen.height;
                        var push = delta.SqrMagnitude() * 1f;
                        dir = 1f;
                        if (delta.x < 0)
                        {
                            dir = -1f;
                        }
                        // dt is the time the swipe was held, so a quicker swipe of the same length
                        // gives a larger impulse.
                        var dt = Time.realtimeSinceStartup - starttime;
                        // Disc inertia 0.5*m*r^2, start speed from impulse on the outer radius,
                        // and friction acting at the inner radius for the deceleration. With m
                        // 0.25, radii 0.7 and 0.2, friction 25, push 0.26 over 0.2 s: inertia
                        // 0.06125, impulse 1.3, omega_0 about 14.9, alpha about 81.6, tmiddle
                        // about 0.091 s.
                        inertia = .5f * mass * outer_radious * outer_radious;
                        impulse = push / dt;
                        omega_0 = (outer_radious * impulse) / inertia;
                        alpha = attrite * inner_radiuos / inertia;
                        tmiddle = (.5f * omega_0) / alpha;
                        // Angles are in degrees, starting from this object's current yaw.
                        theta_0 = transform.rotation.eulerAngles.y;
                        stopped = false;
                        FirebaseManager.Spinned();
                        // Per-spin flags reset so the boost can be offered once in this spin, and
                        // the record image is hidden so it can show again.
                        nos_used_for_this_round = false;
                        third_circle_got = false;
                        second_circle_got = false;
                        as_fidget_spinner_vfx1.Play();

                        breaked = false;
                        if(newRecordImage.activeSelf)
                        {
                            newRecordImage.SetActive(false);
                        }
                    }
                }

                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    if (Input.touchCount > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            start = Input.GetTouch(0).position;
                            starttime = Time.realtimeSinceStartup;
                            t = 0;
                        }
                        if (Input.GetTouch(0).phase == TouchPhase.Ended)
                        {
                            // Same computation as the editor branch, using the first touch's
                            // positions.
                            var delta = new Vector2(Input.GetTouch(0).position.x - start.x, Input.GetTouch(0).position.y - start.y);
                            delta.x = delta.x / Screen.width;
                            delta.y = delta.y / Screen.height;
                            var push = delta.SqrMagnitude() * 1f;
                            dir = 1f;
                            if (delta.x < 0)
                            {
                                dir = -1f;
                            }
                            var dt = Time.realtimeSinceStartup - starttime;
                            inertia = .5f * mass * outer_radious * outer_radious;
                            impulse = push / dt;
                            omega_0 = (outer_radious * impulse) / inertia;
                            alpha = attrite * inner_radiuos / inertia;
                            tmiddle = (.5f * omega_0) / alpha;
                            theta_0 = transform.rotation.eulerAngles.y;
                            stopped = false;
                            FirebaseManager.Spinned();
                            nos_used_for_this_round = false;
                            third_circle_got = false;
                            second_circle_got = false;
                            as_fidget_spinner_vfx1.Play();
                            breaked = false;

                            if (newRecordImage.activeSelf)
                            {
                                newRecordImage.SetActive(false);
                            }
                        }
                    }
                }
            }

            if (!stopped)
            {
                // theta is the integral of omega: theta_0 + omega_0*t - alpha*t^2 has derivative
                // omega_0 - 2*alpha*t, which reaches zero at tmiddle where theta peaks; omega is
                // clamped at 0 for the last frame past it.
                omega = omega_0 - alpha * t*2;
                if (omega < 0)
                {
                    omega = 0;
                }
                theta = theta_0 + omega_0 * t - alpha * t * t;
                smoke_vfx.Emit(2);
                // Smoke alpha is omega/100000 and the loop volume is omega/5000, e.g. omega 5000
                // gives alpha 0.05, click volume 0.5 and loop volume 1. MainModule writes its
                // changes back to the particle system.
                var mm = smoke_vfx.main;
                var cc = mm.startColor;
                tempVFXColor.r = cc.color.r;
                tempVFXColor.g = cc.color.g;
                tempVFXColor.b = cc.color.b;
                tempVFXColor.a = omega * 0.00001f ;
                mm.startColor = tempVFXColor;
                float vol = omega * 0.0001f;

                as_fidget_spinner_vfx1.volume = vol*2;


                // Truncating theta to an int restarts the click sound once per degree crossed in a
                // frame, whatever the number of degrees.
                afx_theta = (int)theta;
                if (afx_theta_prev != afx_theta)
                {
                    afx_theta_prev = afx_theta;
                    as_fidget_spinner_vfx2.volume = vol;
                    as_fidget_spinner_vfx2.Stop();
                    as_fidget_spinner_vfx2.Play();
                }


                // Still before the stop time: the tutorial hides, brake replaces selector, and the
                // model turns in the swipe's direction.
                if (t <= tmiddle)
                {
                    finger_text_tutorial.SetActive(false);
                    finger_tutorial.SetActive(false);
                    spin_brake_button.SetActive(true);
                    spin_selector_button.SetActive(false);

                    spinnerOwner.transform.rotation = Quaternion.Euler(0, theta * dir, 0);
                    // and increases the rounds counting
                    t += Time.deltaTime;
                    // t has already advanced here; rounds truncates turns, e.g. theta 1000 degrees
                    // gives 2.
                    rounds = (int)(theta / 360);

                    // Achievements are checked every spinning frame with the running round count.
                    mainman.gpm.Score_UnlockAchievement(rounds);

                    Debug.Log(" Test FIREBASE write data. if (uNode == null)");
                    // A new record raises the best score during the spin, in PlayerData or as text
                    // in the node's HighScore, and starts the record image and its sound once; it
                    // is persisted only at the stop.
                    if (uNode == null)
                    {
                        Debug.Log("      if (uNode == null)");
                        if (rounds > PlayerData.Instance.bestScore)
                        {
                            PlayerData.Instance.bestScore = rounds;
                            if (!newRecordImage.activeSelf)
                            {
                                newRecordImage.SetActive(true);
                                newRecordImage.GetComponent<AudioSource>().Play();
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("      else");
                        if (rounds > Int32.Parse(uNode.GameData.HighScore))
                        {
                            uNode.GameData.HighScore = rounds + "";
                            if (!newRecordImage.activeSelf)
                            {
                                newRecordImage.SetActive(true);
                                newRecordImage.GetComponent<AudioSource>().Play();
                            }
                        }
                    }



                    // The boost is offered at most once per spin, only while speed is in the
                    // second ring band, and then with a 1% chance per frame.
                    if(!nos_used_for_this_round && second_circle_got && !third_circle_got && UnityEngine.Random.Range(0f,1f) > 0.99f)
                    {
                        Active_NOS_Tool();
                        FirebaseManager.NOSShowed();
                    }
                    if(gui_nos_elements.activeSelf && !release_nos)
                    {
                        UpdateNos();
                    }

                    // Each releasing frame spends 0.01 of the boost, adds 10 to omega_0 and
                    // recomputes tmiddle, so the spin lasts longer, e.g. with alpha 80 each frame
                    // adds 0.0625 s.
                    if (release_nos)
                    {
                        if(!as_nos_erogation1.isPlaying)
                        {
                            as_nos_erogation1.Play();
                        }


                        nos_quantity_remained -= 0.01f;
                        Debug.Log("remained " + nos_quantity_remained + " / " + nos_capacity);
                        if (nos_quantity_remained <= 0)
                        {
                            release_nos = false;
                            Deactive_NOS_Tool();

                            as_nos_erogation1.Stop();
                        }
                        nos_vfx.Emit(5);
                        nos_release_bars_image.fillAmount = (nos_quantity_remained/nos_capacity);
                        omega_0 += 10f;

                        tmiddle = (.5f * omega_0) / alpha;
                        cameraShake.ShakeIt(0.1f);
                    }

                    
                }
                else
                {
                    // Stop time reached: sounds stop, tutorial and selector return, the boost
                    // closes, and stopped lets the next swipe in.
                    as_fidget_spinner_vfx1.Stop();
                    as_fidget_spinner_vfx2.Stop();

                    finger_text_tutorial.SetActive(true);
                    finger_tutorial.SetActive(true);
                    spin_brake_button.SetActive(false);
                    Deactive_NOS_Tool();



                    stopped = true;
                    spin_selector_button.SetActive(true);

                    // Only strong spins count toward the next ad.
                    if(omega_0 > 100)
                    {
                        ads_counter--;
                        if (ads_counter <= 0)
                        {
                            ads_counter = ads_every;
                            Advertisement.Show("video");
                        }

                    }

                    Debug.Log(" STORE BEST SCORE DATA");
                    // The best score is persisted locally through PlayerData, or remotely by
                    // saving the whole node.
                    if (uNode == null)
                    {
                        Debug.Log("      LOCAL");
                        PlayerData.Instance.SaveBestScore();
                    }
                    else
                    {
                        Debug.Log("      FIREBASE where uNode.GameData.HighScore=" + uNode.GameData.HighScore);
                        mainman.auth.db_manager.SAVE_ON_FIREBASE(uNode);
                    }

                    // The leaderboard gets this spin's rounds, not the best score.
                    mainman.gpm.Score_UpdateLeaderboard(rounds);
                    
                    // Coins equal to rounds are paid only when the spin was not braked, and
                    // mirrored to the node's Cash when a node exists.
                    if (!breaked)
                    {
                        if (rounds > 0)
                        {
                            coinCash.Add(rounds);
                            if (uNode != null)
                            {
                                uNode.GameData.Cash = "" + coinCash.current;
                                mainman.auth.db_manager.SAVE_ON_FIREBASE(uNode);
                            }
                        }


                    }
                }
            }

            // Labels refresh on every frame that passes the checks above; rpm shows omega / 10
            // truncated.
            string formattedString = String.Format("{0:#,0.000}", t);

            text_mesh_rounds.text = "Rounds " + rounds + "";
            text_mesh_time.text = "Time " + formattedString + "";
            if (uNode == null)
            {
                text_mesh_bestrounds.text = "Best " + PlayerData.Instance.bestScore + "";
            }
            else
            {
                text_mesh_bestrounds.text = "Best " + uNode.GameData.HighScore + "";
            }
            text_mesh_rpm.text = "" + (int)(omega*0.1f);

            // Three rings each fill to at most 0.88 and a1 = omega*0.0002 spills from one into the
            // next, e.g. omega 6000 gives a1 1.2: ring1 0.88, ring2 0.32, and second_circle_got
            // set. At exactly 0.88 or 1.76 no branch runs, so rings 2 and 3 keep last frame's
            // fill.
            float a1 = omega * 0.0002f;
            speedometer1.fillAmount = a1;

            if(a1 > 1.76f)
            {
                speedometer3.fillAmount = a1-1.76f;
                speedometer1.fillAmount = 0.88f;
                speedometer2.fillAmount = 0.88f;
                third_circle_got = true;
            }
            if(a1 > 0.88f && a1 < 1.76f)
            {
                speedometer3.fillAmount = 0;
                speedometer1.fillAmount = 0.88f;
                speedometer2.fillAmount = a1 - 0.88f;
                second_circle_got = true;
            }
            if (a1 < 0.88f)
            {
                speedometer3.fillAmount = 0;
                speedometer2.fillAmount = 0;
                speedometer1.fillAmount = a1;
            }

        }
	}

    /// <summary>
    /// Opens the boost meter at 0.75 in place of the swipe UI and coin display, marks the boost
    /// used for this spin, and hides the release bars until the meter fills.
    /// </summary>
    private void Active_NOS_Tool()
    {
        gui_swipe_elements.SetActive(false);
        gui_nos_elements.SetActive(true);
        nos_status = 0.75f;
        nos_tool_interactiongot = false;
        nos_active.SetActive(false);
        nos_button.SetActive(true);
        nos_used_for_this_round = true;

        release_nos = false;

        nos_release_back_image.gameObject.SetActive(false);
        nos_release_bars_image.gameObject.SetActive(false);

        FirebaseManager.NOSUsed();

        this.coinCash.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the boost meter and brings back the swipe UI and coin display.
    /// </summary>
    private void Deactive_NOS_Tool()
    {
        gui_swipe_elements.SetActive(true);
        gui_nos_elements.SetActive(false);

        this.coinCash.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each press adds 0.15 and switches the per-frame drain from 0.0045 to 0.015 for the rest of
    /// this offer.
    /// </summary>
    public void NOS_PushFast_Button()
    {
        nos_tool_interactiongot = true;

        nos_status += 0.15f;
    }

    /// <summary>
    /// Runs each spinning frame while the meter is open. From 0.75 with no presses it empties after
    /// about 167 frames; once pressed, more than one press per 10 frames is needed to gain ground.
    /// </summary>
    private void UpdateNos()
    {
        if (release_nos)
        {
            return;
        }

        if (!nos_tool_interactiongot)
        {
            nos_status -= nos_not_interacted_time_decrease_factor;
        }
        else
        {
            nos_status -= nos_interacted_time_decrease_factor;
        }
        nos_bars_image.fillAmount = nos_status;

        // Full meter: switch to the active state, load the capacity and start the release that
        // Update spends; empty meter: close it.
        if (nos_status >= 1)
        {
            nos_button.SetActive(false);
            nos_active.SetActive(true);

            nos_quantity_remained = nos_capacity;

            nos_release_back_image.gameObject.SetActive(true);
            nos_release_bars_image.gameObject.SetActive(true);



            release_nos = true;
        }
        else if(nos_status <= 0)
        {
            Deactive_NOS_Tool();
        }


    }





    /// <summary>
    /// Cycles to the next prefab, wrapping from the last to index 0, and saves the choice locally
    /// and remotely only when that spinner is owned, so browsing unowned ones leaves the saved
    /// choice unchanged.
    /// </summary>
    public void ChangeSpinner()
    {
        PlayerData.Instance.selected_spinner_index++;
        if(PlayerData.Instance.selected_spinner_index >= spinners_list.Length)
        {
            PlayerData.Instance.selected_spinner_index = 0;
        }
        ApplySpinnerForCurrentIndex();
        if(currentFidgetPros.owned)
        {
            PlayerData.Instance.SaveSelectedSpinner();
        }
        if(this.uNode != null && currentFidgetPros.owned)
        {
            uNode.GameData.SelectedFidget = currentFidgetPros.id;
            mainman.auth.db_manager.SAVE_ON_FIREBASE(uNode);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame and removes only the first child of the holder,
    /// which is this object's first child; the new instance is centred under that holder.
    /// </summary>
    private void ApplySpinnerForCurrentIndex()
    {
        GameObject spinnerOwnner = this.transform.GetChild(0).gameObject;
        if (spinnerOwnner.transform.childCount > 0)
        {
            Destroy(spinnerOwnner.transform.GetChild(0).gameObject);
        }

        GameObject spinnerNew = Instantiate(spinners_list[PlayerData.Instance.selected_spinner_index]);
        spinnerNew.transform.SetParent(spinnerOwnner.transform);
        spinnerNew.transform.localPosition = new Vector3(0, 0, 0);

        currentFidgetPros = spinnerNew.GetComponent<FidgetProps>();
        Debug.Log(" APPLY FIDGET : " + currentFidgetPros.id);

        mass = currentFidgetPros.weight;
        // Diameters are halved into radii, e.g. 0.14 gives 0.07, and the diameter label doubles
        // the radius back.
        inner_radiuos = currentFidgetPros.inner_bearing_diameter / 2;
        outer_radious = currentFidgetPros.diameter / 2;
        attrite = currentFidgetPros.friction;

        text_mesh_fidget_info_name.text = "Name: " + currentFidgetPros.id;
        text_mesh_fidget_info_weight.text = "Weight: " + mass + " kg";
        text_mesh_fidget_info_diameter.text = "Diameter: " + (outer_radious * 2) + " m";
        text_mesh_fidget_info_friction.text = "Friction: " + attrite + " N";
        
        
        // A prefab not flagged in Init can still be owned through FidgetOwnedList or a PlayerPrefs
        // key.
        if(!currentFidgetPros.owned)
        {
            currentFidgetPros.owned = FidgetIsOwned(currentFidgetPros.id);
        }


        if(currentFidgetPros.owned)
        {
            gui_swipe_elements.SetActive(true);
            gui_buy_elements.SetActive(false);
        }
        else
        {
            gui_swipe_elements.SetActive(false);
            gui_buy_elements.SetActive(true);
        }
    }

    /// <summary>
    /// Zeroing tmiddle while t is already positive makes the next Update run the stop branch;
    /// breaked then withholds the coin reward, and any boost left is cleared.
    /// </summary>
    public void Brake()
    {
        omega_0 = 0;
        alpha = 0;
        tmiddle = 0;
        spin_selector_button.SetActive(true);
        nos_quantity_remained = 0;
        FirebaseManager.Stopped();
        breaked = true;
    }


    /// <summary>
    /// Checks the in-memory list first, then a PlayerPrefs key named by the id, where any value
    /// counts, and caches a hit in the list.
    /// </summary>
    private bool FidgetIsOwned(String id)
    {
        foreach(String fidget in FidgetOwnedList)
        {
            if (fidget.Equals(id))
            {
                return true;
            }
        }
        if (PlayerPrefs.HasKey(id))
        {
            FidgetOwnedList.Add(id);
            return true;
        }
        return false;
    }

    public void BuyCurrentFidget_IAP()
    {
        mainman.IAP.BuyFIDGET(currentFidgetPros.id);
    }

    public void BuyCurrentFidget_Cash()
    {
        // Costs 10000 coins: 12000 leaves 2000, while 9999 only plays the no-cash sound. With a
        // user node, the id is appended to FidgetsOwned after '&' (or set when empty), selected,
        // and saved with the new Cash.
        if ((this.coinCash.current - 10000) >= 0)
        {
            this.coinCash.Add(-10000);
            FidgetBought(this.currentFidgetPros.id);
            if(this.uNode != null)
            {
                uNode.GameData.Cash = "" + coinCash.current;
                if(String.IsNullOrEmpty(uNode.GameData.FidgetsOwned))
                {
                    uNode.GameData.FidgetsOwned = currentFidgetPros.id;
                }
                else
                {
                    uNode.GameData.FidgetsOwned += ("&"+currentFidgetPros.id);
                }
                uNode.GameData.SelectedFidget = currentFidgetPros.id;

                mainman.auth.db_manager.SAVE_ON_FIREBASE(uNode);
            }
        }
        else
        {
            this.coinCash.PlayNoCashSound();
        }
    }


    /// <summary>
    /// Records ownership in the list and as PlayerPrefs key id = "OWNED", which FidgetIsOwned
    /// checks, and swaps the buy UI for the swipe UI. It flags currentFidgetPros, so id should be
    /// the spinner on display, as the shown caller passes.
    /// </summary>
    public void FidgetBought(String id)
    {
        this.FidgetOwnedList.Add(id);
        this.currentFidgetPros.owned = true;
        PlayerPrefs.SetString(id, "OWNED");
        PlayerPrefs.Save();
        gui_swipe_elements.SetActive(true);
        gui_buy_elements.SetActive(false);
    }

    /// <summary>
    /// Raised by the IAP object when a purchase fails; shows the failure panel.
    /// </summary>
    private void IAP_OnFidgePurchaseFailed(object sender, EventArgs e)
    {
        gui_buying_failed.SetActive(true);
    }

    /// <summary>
    /// Raised by the IAP object after a purchase: the id it reports goes to the list and
    /// PlayerPrefs, while the remote FidgetsOwned, SelectedFidget and Cash are filled from the
    /// spinner on display, as in BuyCurrentFidget_Cash.
    /// </summary>
    private void IAP_OnFidgetBought(object sender, EventArgs e)
    {
        this.FidgetOwnedList.Add(mainman.IAP.bought_fidget_id);
        this.currentFidgetPros.owned = true;
        PlayerPrefs.SetString(mainman.IAP.bought_fidget_id, "OWNED");
        PlayerPrefs.Save();
        gui_swipe_elements.SetActive(true);
        gui_buy_elements.SetActive(false);

        if (this.uNode != null)
        {
            uNode.GameData.Cash = "" + coinCash.current;
            if (String.IsNullOrEmpty(uNode.GameData.FidgetsOwned))
            {
                uNode.GameData.FidgetsOwned = currentFidgetPros.id;
            }
            else
            {
                uNode.GameData.FidgetsOwned += ("&" + currentFidgetPros.id);
            }
            uNode.GameData.SelectedFidget = currentFidgetPros.id;

            mainman.auth.db_manager.SAVE_ON_FIREBASE(uNode);
        }
    }

}
