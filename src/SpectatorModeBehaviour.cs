using UnityEngine;

/// <summary>
/// The spectator view of the city behind the language menu; choosing a language turns it off.
/// </summary>
public class SpectatorModeBehaviour : MonoBehaviour
{
    public static SpectatorModeBehaviour instance;

    void Awake()
    {
        instance = this;
    }
}
