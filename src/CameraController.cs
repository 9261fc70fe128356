/*
 * Orbits a camera rig from drags: horizontal pointer movement turns yaw_object about its local Y
 * axis and vertical movement tilts pitch_object about X. Update reads the first touch on Android
 * or the left mouse button elsewhere, keeps the last position in _prev and passes each frame's
 * delta to CalculateRotation. Input only counts inside a vertical band of the screen. Once the
 * idle countdown runs out, the yaw spins slowly on its own, and drags and idle spinning share the
 * same yaw angle.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    [Header("YAW è il movimento per gaurdare e destra e sinistra mentre pitch per guardare in alto e in basso")]
    public GameObject yaw_object;
    public GameObject pitch_object;

    /// <summary>
    /// prev_assigned stays false until a press or first move sets _prev, so a new drag never
    /// measures its first delta from an old point.
    /// </summary>
    private Vector2 _curr;
    private Vector2 _prev;
    private bool prev_assigned;

    /// <summary>
    /// x accumulates yaw degrees and y accumulates pitch degrees; z is never read.
    /// </summary>
    Vector3 rotation_angles;

    float min_h;
    float max_h;

    /// <summary>
    /// Seconds until idle spinning starts; a release restarts it at 7. idle_speed is added to the
    /// yaw once per frame, so the spin rate follows the frame rate.
    /// </summary>
    float idle_timeout = 5f;
    float idle_speed = 0.025f;

    void Start()
    {
        prev_assigned = false;
        rotation_angles = new Vector3();

        // Example: on a 1000 px tall screen max_w is 150, so input counts only for y from 300 to
        // 850, measured from the bottom.
        float max_w = Screen.height * 15f / 100f;
        min_h = max_w * 2;
        max_h = Screen.height - max_w;
    }

    public void Reset()
    {
        rotation_angles = Vector3.zero;
        prev_assigned = false;
    }

    void Update()
    {
        if(idle_timeout<0)
        {
            rotation_angles.x += idle_speed;
            yaw_object.transform.localRotation = Quaternion.Euler(0, rotation_angles.x, 0);
        }
        else
        {
            idle_timeout -= Time.deltaTime;
        }

        _curr = Input.mousePosition;

        if(_curr.y <= max_h && _curr.y >= min_h)
        {

            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.touchCount > 0)
                {
                    //First finger has just touched the screen
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
			            _curr = Input.GetTouch(0).position;
                        _prev = _curr;
                        prev_assigned = true;
                    }

                    //Finger touched the screen and is moving with pos or speed != 0
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
			            _curr = Input.GetTouch(0).position;
                        // A move with no prior Began, such as a touch that started outside the
                        // band, only primes _prev, so the view does not jump.
                        if (!prev_assigned)
                        {
                            _prev = _curr;
                            prev_assigned = true;
                        }
                        else
                            CalculateRotation();
                    }

                    //Finger has taken of the screen
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        prev_assigned = false;
                        idle_timeout = 7f;
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _curr = Input.mousePosition;
                    _prev = _curr;
                    prev_assigned = true;
                }

                if (Input.GetMouseButton(0))
                {
                    _curr = Input.mousePosition;
                    if (!prev_assigned)
                    {
                        _prev = _curr;
                        prev_assigned = true;
                    }
                    else
                    {
                        CalculateRotation();
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    prev_assigned = false;
                    idle_timeout = 7f;
                }
            }
        }
    }

    void CalculateRotation()
    {
        // Example: a drag of 50 px right and 20 px up adds 5 to the yaw and 2 to y. y is then
        // clamped to -60..0, and the pitch uses -y, so the tilt stays between 0 and 60 degrees.
        Vector2 angles = _curr - _prev;
        rotation_angles.x += angles.x * 0.1f;
        rotation_angles.y += angles.y * 0.1f;
        if (rotation_angles.y < -60f) rotation_angles.y = -60f;
        if (rotation_angles.y > 0f) rotation_angles.y = 0f;

        yaw_object.transform.localRotation = Quaternion.Euler(0, rotation_angles.x, 0);
        pitch_object.transform.localRotation = Quaternion.Euler(-rotation_angles.y, 0, 0);
        _prev = _curr;
    }
}
