using UnityEngine;

/// <summary>
/// The dictionary menu; hidden until a language is chosen.
/// </summary>
public class DictionaryMenuBehaviour : MonoBehaviour
{
    public static DictionaryMenuBehaviour instance;
    public bool isOpen;
    public GameObject dictionary;

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }
}
