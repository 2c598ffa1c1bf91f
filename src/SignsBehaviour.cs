using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The collection of signs the player has picked up; the save keeps their names.
/// </summary>
public class SignsBehaviour : MonoBehaviour
{
    public static SignsBehaviour instance;
    public bool isOpen;
    public Transform signsParent;
    public List<GameObject> signPrefabs = new List<GameObject>();

    void Awake()
    {
        instance = this;
    }

    public void AddSign(GameObject prefab)
    {
        PlayerManager.instance.saveGameInfo.signs.Add(prefab.name);
        Instantiate(prefab, signsParent);
    }

    /// <summary>
    /// Puts a copy of each saved sign into the collection.
    /// </summary>
    public void Init()
    {
        foreach (string sign in PlayerManager.instance.saveGameInfo.signs)
        {
            GameObject prefab = signPrefabs.Find(p => p.name == sign);
            if (prefab != null)
            {
                Instantiate(prefab, signsParent);
            }
        }
    }
}
