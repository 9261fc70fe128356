/*
 * Caps the frame rate and can show an on-screen frame rate reading averaged over updateInterval
 * seconds.
 */
using UnityEngine;
//hostage to 30 fps
public class HUDFPS : MonoBehaviour
{
    public int fps = 30;
    public bool showHUD;

    public float updateInterval = 0.5f;
    
    private float accum = 0f;
    private int frames = 0;
    private float timeleft;

    string formattedFPS = string.Empty;

    void Start()
    {
        QualitySettings.vSyncCount = 0;
        // Start runs after Awake, so the fps field overrides the fixed 30 set there.
        Application.targetFrameRate = fps;
        timeleft = updateInterval;
    }

    // Use this for initialization
    void Awake()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds each frame's instant rate, scaled by timeScale. A 0.5 s interval of 15 frames at
        // 1/30 s each sums to 450, and 450 / 15 shows 30.00 FPS; with timeScale 0 the reading is
        // 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            float fpsx = accum / frames;

            formattedFPS = string.Format("{0:F2} FPS", fpsx);

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    void OnGUI()
    {
        if (showHUD)
        {
            // Sets the font size of the current skin's label style before drawing.
            GUI.skin.label.fontSize = 50;
            GUI.Label(new Rect(250, 50, 250, 250), formattedFPS);
        }
    }
}
