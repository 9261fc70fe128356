/*
 * Every frame this turns the object so its forward axis points at the target's position. One of
 * six fixed world axes, chosen by upVector, is the up hint passed to LookAt, and the negative
 * entries flip that hint, which flips the object's roll around the look direction.
 */
using UnityEngine;

public class BillboardFaced : MonoBehaviour
{
    public enum Direction { UP, RIGHT, FORWARD, NEG_UP, NEG_RIGHT, NEG_FORWARD}; 
    public GameObject target;
    public Direction upVector;
    void Update()
    {
        // There is no default case, so only the six enum values rotate the object. If the target
        // lies exactly along the chosen axis, the up hint is parallel to the look direction and
        // LookAt cannot fix a roll from it.
        switch(upVector)
        {
            case Direction.FORWARD:
                {
                    transform.LookAt(target.transform.position, Vector3.forward);
                } break;
            case Direction.UP:
                {
                    transform.LookAt(target.transform.position, Vector3.up);
                }
                break;
            case Direction.RIGHT:
                {
                    transform.LookAt(target.transform.position, Vector3.right);
                }
                break;

            case Direction.NEG_FORWARD:
                {
                    transform.LookAt(target.transform.position, -Vector3.forward);
                }
                break;
            case Direction.NEG_UP:
                {
                    transform.LookAt(target.transform.position, -Vector3.up);
                }
                break;
            case Direction.NEG_RIGHT:
                {
                    transform.LookAt(target.transform.position, -Vector3.right);
                }
                break;
        }
    }
}
