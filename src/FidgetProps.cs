/*
 * Holds inspector-set data for one fidget: its name, id, ownership flag and physical values.
 */
using UnityEngine;

public class FidgetProps : MonoBehaviour
{
    public string fidgetname;
    public string id;
    public bool owned;
    public float weight;
    public float diameter;
    public float inner_bearing_diameter;
	public float friction;
}
