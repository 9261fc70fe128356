/*
 * Shows the player's cash in a UI Text and animates increases. Init loads the saved value, and Add
 * saves the new total at once, after which Update counts the displayed number from the old total
 * to the new one over one second while a sound plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsCash : MonoBehaviour
{
    public long current;
    Text outText;
    long amount_to_add;
    long old_total;
    long new_total;
    float t;
    bool doAnim = false;

    public AudioSource audiosrc;
    public AudioSource asNoCashSound;
    
    public void Init()
    {
        outText = GetComponent<Text>();

        PlayerData.Instance.LoadCashData();
        SetCurrent( PlayerData.Instance.cash );
    }

    private void Update()
    {
        if (!doAnim)
            return;

        t += Time.deltaTime;
        if (t < 1)
        {
            // Example: going from 100 to 600, t = 0.5 shows 350.
            current = (long)Mathf.Lerp(old_total, new_total, t);
            if(!audiosrc.isPlaying)
                audiosrc.Play();
        }
        else
        {
            current = new_total;
            doAnim = false;
        }


        UpdateText();
    }

    public void Add(int amount)
    {
        old_total = current;
        new_total = old_total + amount;
        // current jumps to the final value so it can be saved, but Update then writes the
        // interpolated value back into it until the animation ends.
        current = new_total;

        PlayerData.Instance.cash = current;
        PlayerData.Instance.SaveCashData();

        t = 0;
        doAnim = true;
    }

    public void SetCurrent(long amount)
    {
        current = amount;
        UpdateText();
    }

    private void UpdateText()
    {
        // The 0,0 format adds group separators and pads to at least two digits, so 5 shows as 05
        // and 1234567 as 1,234,567 in a culture that uses commas.
        outText.text = string.Format("{0:0,0}", current);
    }

    public void PlayNoCashSound()
    {
        asNoCashSound.Play();
    }
}
