using UnityEngine;

public class TempMaterialChanger : MonoBehaviour
{
    private int mat_index = 0;
    public GameObject target;
    public Material[] materials;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Cycles through materials in order and wraps to the first after the last.
    /// </summary>
    public void Change()
    {
        target.GetComponent<MeshRenderer>().material = materials[this.mat_index];
        this.mat_index++;
        if(mat_index >= materials.Length)
        {
            mat_index = 0;
        }
    }
}
