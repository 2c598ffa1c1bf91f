using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many words the player has learned, and the pop-up of a broken bridge.
/// </summary>
public class GateProgressBehaviour : MonoBehaviour
{
    public static GateProgressBehaviour instance;
    public Text wordCount;
    public GameObject brokenBridgePopUp;

    void Awake()
    {
        instance = this;
    }

    public void UpdateWordCount()
    {
        wordCount.text = PlayerManager.instance.saveGameInfo.vocabOriginal.Count.ToString();
    }

    /// <summary>
    /// The pop-up hides itself after three seconds; the player may go on moving meanwhile.
    /// </summary>
    public void DisplayBrokenBridgePopUp()
    {
        brokenBridgePopUp.SetActive(true);
        LeanTween.delayedCall(3f, () =>
        {
            brokenBridgePopUp.SetActive(false);
        });
    }
}
