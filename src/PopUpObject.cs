using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pop-up that names a clicked object in both languages, and the outline that marks objects whose
/// word is not learned yet.
/// </summary>
public class PopUpObject : MonoBehaviour
{
    public static PopUpObject instance;
    public GameObject popUp;
    public Text originalText;
    public Text translatedText;
    public Material outlineMaterial;
    public List<Material> originalMaterials = new List<Material>();
    public List<PopUpBehaviour> popUpBehaviours = new List<PopUpBehaviour>();
    public bool canPop = true;
    private Dictionary<Material, Material> outlines = new Dictionary<Material, Material>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Gives every registered object an outline copy of each of its original materials.
    /// </summary>
    public void CreateOutlineMaterials()
    {
        foreach (Material original in originalMaterials)
        {
            if (!outlines.ContainsKey(original))
            {
                Material outline = new Material(outlineMaterial);
                outline.name = original.name + " outline";
                outlines[original] = outline;
            }
        }
        foreach (PopUpBehaviour popUpBehaviour in popUpBehaviours)
        {
            foreach (MeshRenderer mesh in popUpBehaviour.meshes)
            {
                mesh.sharedMaterials = mesh.sharedMaterials.Select(m => outlines.ContainsKey(m) ? outlines[m] : m).ToArray();
            }
        }
    }

    /// <summary>
    /// Shows the word and its translation and learns the word, stored as Success stores words: the
    /// player's language in vocabOriginal and the learned language in vocabTranslated.
    /// </summary>
    public void Pop(string word, GameObject target, bool isBusStop, bool unused, bool isEmotion)
    {
        string translation = LocalizationManager.instance.Translate(word, true);
        originalText.text = word;
        translatedText.text = translation;
        popUp.SetActive(true);

        SaveGameInfo save = PlayerManager.instance.saveGameInfo;
        string original = save.learningEnglish ? translation : word;
        string learned = save.learningEnglish ? word : translation;
        if (!save.vocabOriginal.Contains(original))
        {
            save.vocabOriginal.Add(original);
            save.vocabTranslated.Add(learned);
        }

        PopUpBehaviour popUpBehaviour = target.GetComponent<PopUpBehaviour>();
        foreach (MeshRenderer mesh in popUpBehaviour.meshes)
        {
            mesh.sharedMaterials = mesh.sharedMaterials.Select(m => outlines.FirstOrDefault(o => o.Value == m).Key ?? m).ToArray();
        }
    }

    public void Hide()
    {
        popUp.SetActive(false);
        PlayerMovement.instance.showingPopUp = false;
        PlayerMovement.instance.canMove = true;
    }
}
