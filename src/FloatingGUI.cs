/*
 * Makes an object pulse in scale without end. Start works out a smaller and a larger scale around
 * the object's starting scale, and Update moves from one to the other and back once per
 * scale_duration.
 */
using UnityEngine;

public class FloatingGUI : MonoBehaviour {

	[Header("SCALE")]
	public bool enable_scaling;
	public Vector3 scaleFactor;
	public float scale_duration;
	public bool uniform_scale;
	public bool random_start_time;

	private Vector3 start_scale;
	private Vector3 end_scale;
	private float scale_time;
	private float inv_duration;

	void Start () {
	
		if(enable_scaling)
		{
			Vector3 scale = transform.localScale;

			if(uniform_scale)
			{
				// scaleFactor is a percentage per axis: with scale 1 and a factor of 10, start is
				// 0.9 and end is 1.1. In the non-uniform branch x runs opposite to y and z, so the
				// object widens while it flattens.
				start_scale = new Vector3(scale.x*(1f-scaleFactor.x*0.01f),
					scale.y*(1f-scaleFactor.y*0.01f),
					scale.z*(1f-scaleFactor.z*0.01f));
				
				end_scale = new Vector3(scale.x*(1f+scaleFactor.x*0.01f),
					scale.y*(1f+scaleFactor.y*0.01f),
					scale.z*(1f+scaleFactor.z*0.01f));
			}
			else
			{
				start_scale = new Vector3(scale.x*(1f+scaleFactor.x*0.01f),
					scale.y*(1f-scaleFactor.y*0.01f),
					scale.z*(1f-scaleFactor.z*0.01f));
				
				end_scale = new Vector3(scale.x*(1f-scaleFactor.x*0.01f),
					scale.y*(1f+scaleFactor.y*0.01f),
					scale.z*(1f+scaleFactor.z*0.01f));
			}

			// scale_duration must be above zero, or this value becomes infinite.
			inv_duration =1f/scale_duration;

			if(random_start_time )
			{
				// Starts the cycle at a random phase instead of at the start scale.
				scale_time = Random.Range(0f,scale_duration);
			}

		}
	}
	
	// Update is called once per frame
	void Update () {

		if(enable_scaling)
		{
			// t is the phase in 0..1: the first half grows from start to end and the second half
			// returns. With a duration of 2 and scale_time 1.5, t is 0.75 and the scale sits
			// halfway back from end to start.
			float t = scale_time*inv_duration;

			if(t<=0.5)
			{
				transform.localScale = Vector3.Slerp(start_scale,
				                                     end_scale,
				                                     t*2f);
			}
			else 
			{
				transform.localScale = Vector3.Slerp(end_scale,
				                                     start_scale,
				                                     (t-0.5f)*2f);
			}
		
			scale_time +=Time.deltaTime;
			// Wraps to the start of the cycle once a full duration has passed.
			if(scale_time>scale_duration)scale_time =0;

		}
	}
}
