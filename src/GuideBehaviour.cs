using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The guide that points the player to a character until the first conversation, and the districts
/// that are still locked.
/// </summary>
public class GuideBehaviour : MonoBehaviour
{
    public static GuideBehaviour instance;
    public GameObject guide;
    public List<Collider> lockedDistricts = new List<Collider>();
    bool paused;

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        guide.SetActive(!paused && !PlayerManager.instance.saveGameInfo.guideNPCTutorial);
    }

    public void Pause()
    {
        paused = true;
        guide.SetActive(false);
    }

    public void Continue()
    {
        paused = false;
        Init();
    }

    public bool PersonInWrongDistrict(Vector3 position)
    {
        foreach (Collider district in lockedDistricts)
        {
            if (district.bounds.Contains(position))
            {
                return true;
            }
        }
        return false;
    }
}
