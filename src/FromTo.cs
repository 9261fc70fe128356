/*
 * Moves and rotates the object from a start pose to an end pose over a fixed time, then raises
 * OnArrived. StartMovement stores the poses and resets the clock. Update advances the clock each
 * frame and interpolates, either linearly or with SmoothStep easing and in local or world space,
 * stopping on the frame the end is reached. Until StartMovement is called, duration and t are both
 * zero, so Update does nothing.
 */
using UnityEngine;
using System;

public class FromTo : MonoBehaviour {

    #region events management
    /// <summary>
    /// Raised once per movement, on the frame step reaches 1, after the final pose has been set.
    /// </summary>
    public event EventHandler OnArrived;

    protected virtual void Arrived(EventArgs e)
    {
        if (OnArrived != null)
        {
            OnArrived(this, e);
        }
    }
    #endregion

    float duration;
    
    /// <summary>
    /// Seconds elapsed in the current movement; the movement runs while t is below duration.
    /// </summary>
    float t=0;

    Vector3 spos;
    Vector3 epos;
    Quaternion srot;
    Quaternion erot;
    
    bool isSmooth;
    bool isLocal;

    /// <summary>
    /// Cleared on arrival so a finished movement sets no further transform values.
    /// </summary>
    bool compute_position=false;
    bool compute_rotation=false;


	


	void Update () {
	
		if(t<duration)
        {

            t +=Time.deltaTime;
            
            // Fraction of the movement done. It is clamped to 1 so the last frame lands exactly on
            // the end pose even when deltaTime overshoots; for example, duration 1 and t 1.02 give
            // 1.
            float step = t / duration;
            
            if(step >=1.0f)
            {
                step =1.0f;
            }

            if(compute_position)
                {
                    if (!isSmooth )
                        {
                            if(isLocal)
                            {
                                transform.localPosition = Vector3.Lerp(spos, epos, step);
                            }
                            else
                            {
                                transform.position =  Vector3.Lerp(spos, epos, step);
                            }
                    
                        }
                    else
                        {
                            if(isLocal)
                            {
                                // SmoothStep eases the fraction so the motion starts and ends
                                // slowly while still covering 0 to 1.
                                transform.localPosition =  Vector3.Lerp(spos, epos, Mathf.SmoothStep(0.0f, 1.0f, step));
                            }
                            else
                            {
                                transform.position =  Vector3.Lerp(spos, epos, Mathf.SmoothStep(0.0f, 1.0f, step));
                            }

                        }
         
                }
          
            
            if(compute_rotation)
                {
                    if(!isSmooth)
                        {
                            if(isLocal)
                            {
                                // Quaternion.Lerp blends the two rotations that StartMovement
                                // built from Euler angles.
                                transform.localRotation =  Quaternion.Lerp(srot, erot, step);
                            }
                            else
                            {
                                transform.rotation =  Quaternion.Lerp(srot, erot, step);
                            }
                       
                        }
                    else
                        {
                            if(isLocal)
                            {
                                transform.localRotation =  Quaternion.Lerp(srot, erot, Mathf.SmoothStep(0.0f, 1.0f, step));
                            }
                            else
                            {
                                transform.rotation =  Quaternion.Lerp(srot, erot, Mathf.SmoothStep(0.0f, 1.0f, step));
                            }
                        
                        }
                }

            // The exact comparison holds because step was clamped to 1.0 above.
            if(step ==1)
                {

                    compute_position=false;
                    compute_rotation=false;
                    
                    
                    Arrived (EventArgs.Empty);
                        
                }
        }
	}


    /// <summary>
    /// Starts a new movement, restarting any running one from the new start pose. Rotations are
    /// given as Euler angles in degrees, and both position and rotation are always animated. A time
    /// of zero or less leaves t not below duration, so nothing moves and OnArrived is not raised.
    /// </summary>
    public void StartMovement(Vector3 startpos, Vector3 endpos, 
                              Vector3 startrot, Vector3 endrot,
                              float time, bool smooth,bool local)
    {
        
        spos = startpos;
        epos = endpos;
        
        compute_position = true;
        
        srot = Quaternion.Euler(startrot);
        erot = Quaternion.Euler(endrot);
        
        compute_rotation = true;
        
        duration = time;
        t =0;
        
        isSmooth = smooth;
        isLocal=local;
    }
    
    /// <summary>
    /// True while a movement is in progress; after arrival t has passed duration and this returns
    /// false.
    /// </summary>
    public bool IsScrolling()
    {
        return t < duration;
    } 

}
