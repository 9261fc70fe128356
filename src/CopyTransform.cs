/*
 * Each frame copies target's local rotation onto this object, leaving position and scale alone.
 */
using UnityEngine;

public class CopyTransform : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        transform.localRotation = target.transform.localRotation;
    }
}
