/*
 * Cycles through sprites on the object's SpriteRenderer or, if it has none, its UI Image, chosen
 * once at Start. Each frame t counts down; when it reaches zero the index advances, wrapping to 0
 * after the last sprite, and t reloads to offsetTime, so with offsetTime 0.1 the sprite changes
 * about every 0.1 s plus one frame. sprites needs at least one entry, since Start shows index 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSheetAnimation : MonoBehaviour
{
    public Sprite[] sprites;
    public float offsetTime;
    private bool isSpriteRenderer;
    private bool isUIImage;
    private SpriteRenderer sr;
    private Image image;
    private int curr;
    private float t;

    // Use this for initialization
    void Start ()
    {
        if(this.GetComponent<SpriteRenderer>() != null)
        {
            isSpriteRenderer = true;
            sr = this.GetComponent<SpriteRenderer>();
        }
        else if(this.GetComponent<Image>() != null)
        {
            isUIImage = true;
            image = this.GetComponent<Image>();
        }
        curr = 0;
        t = 0;
        AssignSprite();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // t starts at 0, so the first Update already advances to the second sprite.
        if (t <= 0)
        {
            t = offsetTime;
            curr++;
            if(curr >= sprites.Length)
            {
                curr = 0;
            }
            AssignSprite();
         }
        else
        {
            t -= Time.deltaTime;
        }
	}

    void AssignSprite()
    {
        if (isSpriteRenderer)
        {
            sr.sprite = sprites[curr];
        }
        if (isUIImage)
        {
            image.sprite = sprites[curr];
        }
    }
}
