/*
 * Plays a looping swipe hint. The image is hidden for one second, then shown and moved from x =
 * -300 to x = 300 at height 200 over one second while fading in, and then hidden again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FingerTutorialAnimation : MonoBehaviour
{
    Vector3 start;
    Vector3 end;

    float t;
    float duration = 1f;
    float waitingtime = 1f;


    [HideInInspector]
    public Color startOriginalColor;

    RectTransform rect;

    private void Start()
    {
        rect = GetComponent<RectTransform>();

        start = new Vector3(-300f, 200f, 0);
        end = new Vector3(300f, 200f, 0);


        // The original colour is kept so that the alpha changes below preserve its RGB.
        startOriginalColor = GetComponent<Image>().color;
    }

    void Update()
    {
        if (waitingtime <= 0)
        {
            GetComponent<Image>().enabled = true;

            // Slerp follows an arc that rises above y = 200. The next line pins y back to 200,
            // keeping only the horizontal progress along that arc.
            rect.anchoredPosition = Vector3.Slerp(start, end, t / duration);
            rect.anchoredPosition = new Vector3(rect.anchoredPosition.x, 200, 0);

            t += Time.deltaTime;
            if (t >= duration)
            {
                t = 0f;
                waitingtime = 1f;
            }

            // Alpha follows t, so the hint fades in as it moves; at t = 0.25 the alpha is 0.25.
            if (t >= 1)
                GetComponent<Image>().color = new Color( startOriginalColor.r, startOriginalColor.g, startOriginalColor.b, 1);
            else
                GetComponent<Image>().color = new Color(startOriginalColor.r, startOriginalColor.g, startOriginalColor.b, t);

        }
        else
        {
            waitingtime -= Time.deltaTime;
            GetComponent<Image>().enabled = false;
        }
    }
}
