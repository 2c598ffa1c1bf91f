/*
 * Keeps a UI toggle and a light's shadows in step. Start copies the light's shadow state into the
 * toggle, and ToggleShadows sets the light to Hard or None and records the choice as
 * shadowsDisabled in the save data.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerformanceToggleBehaviour : MonoBehaviour
{
    private Toggle toggle;
    public Light light;
    void Start()
    {
        toggle = GetComponent<Toggle>();
        if (light.shadows != LightShadows.None)
        {
            toggle.isOn = true;
        }
        else
        {
            toggle.isOn = false;
        }
    }

    public void ToggleShadows()
    {
        if (toggle.isOn)
        {
            PlayerManager.instance.saveGameInfo.shadowsDisabled = false;
            light.shadows = LightShadows.Hard;
        }
        else
        {
            PlayerManager.instance.saveGameInfo.shadowsDisabled = true;
            light.shadows = LightShadows.None;
        }
    }
}
