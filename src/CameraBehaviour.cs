using UnityEngine;

/// <summary>
/// Follows the player at the offset the camera has when the city starts.
/// </summary>
public class CameraBehaviour : MonoBehaviour
{
    public static CameraBehaviour instance;
    public Camera bubbleCam;
    private Vector3 offset;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        offset = transform.position - PlayerMovement.instance.transform.position;
    }

    void Update()
    {
        transform.position = PlayerMovement.instance.transform.position + offset;
    }
}
