/*
 * Hides this object's mesh on wake, keeping it invisible.
 */
using UnityEngine;

public class ColliderBehaviour : MonoBehaviour
{
    void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }
}
