using UnityEngine;

/// <summary>
/// The button that switches between the latin and the native script; shown only for languages with
/// a native script.
/// </summary>
public class ToggleNativeScript : MonoBehaviour
{
    public static ToggleNativeScript instance;

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public void Toggle()
    {
        PlayerManager.instance.saveGameInfo.showNativeScript = !PlayerManager.instance.saveGameInfo.showNativeScript;
    }
}
