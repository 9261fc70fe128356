/*
 * Fades one color property of this object's mesh material from a start color to an end color over
 * a set time, once StartFade has been called.
 */
using UnityEngine;

public class MaterialFadeIn : MonoBehaviour
{
	
	float duration;
	float t;
	bool isSmooth;
	string shader_prop_name;
	Color start_value;
	Color end_value;
	Material targetMat;
	
	void Update()
	{
		// Once t reaches duration, the last color stays set.
		if(t < duration)
		{
			t += Time.deltaTime;
			float  norm = t / duration;
			// Clamps the last frame so the end color is reached exactly.
			if (norm >= 1f) {
				norm = 1f;
			}
			Color color = Color.black;
			if(isSmooth)
			{
				// With duration 2, t = 0.5 gives norm 0.25, which SmoothStep eases to 0.15625.
				color = Color.Lerp(start_value, end_value, Mathf.SmoothStep(0f, 1f, norm)); 
			}
			else
			{
				color = Color.Lerp(start_value, end_value, norm);
			}
			targetMat.SetColor(shader_prop_name, color);
		} 
	}
	
	public void StartFade(Color start_val, Color end_val, string shader_property_name, float time, bool smooth)
	{
		shader_prop_name = shader_property_name;
		end_value = end_val;
		start_value = start_val;
		duration = time;
		t = 0;
		isSmooth = smooth;
		// Renderer.material gives this renderer its own material instance.
		targetMat = GetComponent<MeshRenderer>().material;
	}
}
