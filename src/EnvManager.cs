/*
 * Chooses which ground object is visible. Its index lives in PlayerData.selected_env: Init loads
 * it, Change steps it through grounds and saves it, and ApplyGround shows only that ground and
 * applies the current quality level to its QualitySettingsMaterial components.
 */
using UnityEngine;

public class EnvManager : MonoBehaviour
{
    public MainManager main_man;
    public GameObject[] grounds;

    public void Init()
    {
        PlayerData.Instance.LoadSelectedEnv();
        ApplyGround();
    }

    public void Change()
    {
        
        PlayerData.Instance.selected_env = (PlayerData.Instance.selected_env + 1);
        // The index wraps to 0 past the last entry, so with three grounds it goes 0, 1, 2, 0.
        if (PlayerData.Instance.selected_env >= grounds.Length)
            PlayerData.Instance.selected_env = 0;

        ApplyGround();
        PlayerData.Instance.SaveSelectedEnv();
    }

    public void ApplyGround()
    {
        foreach(GameObject g in grounds)
        {
            g.SetActive(false);
        }

        grounds[PlayerData.Instance.selected_env].SetActive(true);
	    QualitySettingsMaterial qsm = grounds[PlayerData.Instance.selected_env].GetComponent<QualitySettingsMaterial>();
	    if(qsm != null)
	    {
		    qsm.Apply(main_man.game_settings.currentQuality);
	    }
	    
	    // GetComponentsInChildren also searches the ground object itself, so a component on the
	    // root receives Apply here as well as above.
	    var qsm_list	= grounds[PlayerData.Instance.selected_env].transform.GetComponentsInChildren<QualitySettingsMaterial>();
	    
	    foreach(QualitySettingsMaterial child_qsm in qsm_list)
	    {
		    child_qsm.Apply(main_man.game_settings.currentQuality);
	    }
    }
}
