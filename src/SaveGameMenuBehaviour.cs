using UnityEngine;

/// <summary>
/// The save-game menu; while it is open the pause menu and objects do not react.
/// </summary>
public class SaveGameMenuBehaviour : MonoBehaviour
{
    public static SaveGameMenuBehaviour instance;
    public bool isOpen;

    void Awake()
    {
        instance = this;
    }
}
