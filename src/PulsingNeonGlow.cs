/*
 * Makes an object flicker by choosing a random alpha each frame for a particle material tint, a
 * sprite or a UI image, depending on type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PulsingNeonGlow : MonoBehaviour
{
    MeshRenderer mr;
    Material m;
    public float[] rand_val;
    public float frequency;
    Color originalColor;
    public float targetMaxVal;

    public enum TYPE
    {
        MATERIAL,
        SPRITE,
        IMAGE
    }
    public TYPE type;

    Color color;
    SpriteRenderer sr;
    Image imageUI;


    void Start()
    {
        
    }

    bool initialized;
    /// <summary>
    /// Runs lazily on the first Update. For MATERIAL it puts a copy of the material on the
    /// renderer, so objects that share the original are not affected.
    /// </summary>
    void Init()
    {
        if(type == TYPE.SPRITE)
        {
            sr = GetComponent<SpriteRenderer>();
            color = GetComponent<SpriteRenderer>().color;
        }
        else if (type == TYPE.MATERIAL)
        {
            mr = GetComponent<MeshRenderer>();
            m  = new Material(mr.material);
            mr.material = m; 
            originalColor = m.GetColor("_TintColor");
        }
        else if (type == TYPE.IMAGE)
        {
            imageUI = GetComponent<Image>();
            color = imageUI.color;
        }

        // Fills a table of alphas between targetMaxVal/2 and targetMaxVal; with targetMaxVal 1,
        // each one falls between 0.5 and 1.
        rand_val = new float[30];
        for (int i = 0; i < 30; i++)
        {
            rand_val[i] = UnityEngine.Random.Range(targetMaxVal/2, targetMaxVal);
        }

        initialized = true;
    }


    void Update()
    {
        if (!initialized)
        {
            Init();
        }

        // Each frame draws a fresh entry from the table, which gives the uneven pulse.
        color.a = rand_val[UnityEngine.Random.Range(0,29)];

        if(type == TYPE.MATERIAL)
        {
            m.SetColor("_TintColor", new Color(originalColor.r, originalColor.g, originalColor.b, rand_val[UnityEngine.Random.Range(0,29)]));
        }
        else if (type == TYPE.SPRITE)
        {
            sr.color = color;
        }
        else if (type == TYPE.IMAGE)
        {
            imageUI.color = color;
        }
    }
}
