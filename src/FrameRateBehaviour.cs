using UnityEngine;

/// <summary>
/// Asks for 60 frames a second and measures the rate reached, which scales movement and typing.
/// </summary>
public class FrameRateBehaviour : MonoBehaviour
{
    public static FrameRateBehaviour instance;
    public float frameRate;

    void Awake()
    {
        instance = this;
        Application.targetFrameRate = 60;
        frameRate = 60;
    }

    void Update()
    {
        frameRate = 1f / Time.deltaTime;
    }
}
