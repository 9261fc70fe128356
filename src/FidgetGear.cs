/*
 * Each frame this gear turns about its local Z axis by a tenth of swipemananger's omega, in the
 * opposite sense when clockwise is set.
 */
using UnityEngine;

public class FidgetGear : MonoBehaviour
{
    public bool clockwise;

    private swipemananger swipeman;
    
    void Start()
    {
        swipeman = FindObjectOfType<swipemananger>();
    }

    void Update()
    {
        if(!clockwise)
            transform.Rotate(0, 0, swipeman.omega / 10.0f, Space.Self); 
        else
            transform.Rotate(0, 0, -swipeman.omega / 10.0f, Space.Self);
    }
}
