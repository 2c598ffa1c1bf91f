using UnityEngine;

/// <summary>
/// A confirmation dialogue; while it is shown the pause menu keeps the player from moving.
/// </summary>
public class ConfirmDialogueBehaviour : MonoBehaviour
{
    public static ConfirmDialogueBehaviour instance;
    public bool open;

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }
}
