using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Stays loaded for the whole game: loads the city and the language menu beside itself, and opens
/// the conversation scene once per dialogue line.
/// </summary>
public class BaseSceneBehaviour : MonoBehaviour
{
    public static BaseSceneBehaviour instance;
    public Texture2D selectedTexture;
    public Texture2D normalTexture;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SceneManager.LoadSceneAsync("CityScene", LoadSceneMode.Additive);
        SceneManager.LoadSceneAsync("ChooseLanguageScene", LoadSceneMode.Additive);
    }

    public void CityScene()
    {
        SceneManager.UnloadSceneAsync("ChooseLanguageScene");
    }

    /// <summary>
    /// Reopens the conversation scene for the next queued line, or pans out and hands control back
    /// to the player when no line is left.
    /// </summary>
    public void Continue()
    {
        if (ConceptSceneBehaviour.dialogueString.Count > 0)
        {
            ConceptSceneBehaviour.panInUI = false;
            if (SceneManager.GetSceneByName("ConceptScene").isLoaded)
            {
                SceneManager.UnloadSceneAsync("ConceptScene");
            }
            SceneManager.LoadSceneAsync("ConceptScene", LoadSceneMode.Additive);
            PlayerMovement.instance.canMove = false;
        }
        else
        {
            ConceptSceneBehaviour.instance.PanOutUI();
            LeanTween.delayedCall(1f, () =>
            {
                SceneManager.UnloadSceneAsync("ConceptScene");
            });
            PlayerMovement.instance.canMove = true;
            GuideBehaviour.instance.Continue();
        }
    }
}
