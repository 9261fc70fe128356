/*
 * Each frame moves and rotates its object by fixed amounts, in local or world space as the two
 * Space fields choose; the amounts are applied once per frame and not scaled by time. SetAsMortal
 * starts a countdown in seconds, after which the object destroys itself, and SetAsImmortal stops
 * that countdown.
 */
using UnityEngine;

public class SimpleTransformation : MonoBehaviour
{
    public Vector3 rotation, translation;
    public Space rotateOnLocal = Space.Self, translateOnLocal;

    private bool immortal = true;
    private float deathTime;

    void Start()
    {
        
    }
    public void SetAsMortal(float time)
    {
        deathTime = time;
        this.immortal = false;
    }
    public void SetAsImmortal()
    {
        this.immortal = true;
    }
    void Update()
    {
        this.transform.Translate(translation, translateOnLocal);
        this.transform.Rotate(rotation, rotateOnLocal);

        if (!immortal)
        {
            deathTime -= Time.deltaTime;
            if(deathTime < 0)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
