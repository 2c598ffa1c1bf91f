using UnityEngine;

/// <summary>
/// The black screen that covers the city until a language is chosen and closes at the end of the
/// game.
/// </summary>
public class SceneFaderBehaviour : MonoBehaviour
{
    public static SceneFaderBehaviour instance;
    public GameObject fader;

    void Awake()
    {
        instance = this;
    }

    public void Dismiss()
    {
        fader.SetActive(false);
    }

    public void Close()
    {
        fader.SetActive(true);
    }
}
