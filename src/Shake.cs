/*
 * Jitters the object around its starting local position, with the jitter dying away linearly.
 */
using UnityEngine;

public class Shake : MonoBehaviour 
{

    Vector3  originalPosition;
    public float shakeStrength = 5f;
        public float shake = 1f;

    void Start () 
	{
        originalPosition = transform.localPosition;
 	}

	public void ShakeIt(float amount)
	{
		shakeStrength = amount;
		shake = amount;
	}

    void LateUpdate () 
	{
        if(Input.GetKeyDown(KeyCode.Q))
        {
            shake = shakeStrength;
        }
		// The offset is a random point inside a sphere with radius shake.
		transform.localPosition = originalPosition + Random.insideUnitSphere* shake;
        // Shake falls by shakeStrength per second, so ShakeIt(2) decays from 2 to 0 in about one
        // second.
        shake = Mathf.MoveTowards(shake, 0f, Time.deltaTime*shakeStrength);

        if(shake == 0)
        transform.localPosition = originalPosition;
	}
}
