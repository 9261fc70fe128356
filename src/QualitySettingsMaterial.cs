/*
 * Puts the mesh material that matches a GameSettings quality level on this object.
 */
using UnityEngine;

public class QualitySettingsMaterial : MonoBehaviour 
{


    public Material low;
    public Material normal;
    public Material high;

        public void Apply(GameSettings.GQuality quality)
	{
		// Any value outside the three listed cases leaves the current material as it is.
		switch(quality)
		{
		case GameSettings.GQuality.LOW:
			GetComponent<MeshRenderer>().material = low;
			break;
		case GameSettings.GQuality.NORMAL:
			GetComponent<MeshRenderer>().material = normal;
			break;
		case GameSettings.GQuality.HIGH:
			GetComponent<MeshRenderer>().material = high;
			break;
		}
	}

}
