/*
 * Drives one wandering creature's walk animation, accessory and thought bubble, and registers the
 * creature with NPCMovementManager so the manager can reach it. Awake caches the agent and the
 * animators. Start then adds the creature to the manager's npcs list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A creature that wanders the city; NPCMovementManager gives it its destinations.
/// </summary>
public class NPCMovement : MonoBehaviour
{
    public NavMeshAgent navMeshAgent;
    public List<Animator> anims = new List<Animator>();
    public GameObject thoughtBubble;
    public List<GameObject> accessories = new List<GameObject>();
    public Transform targetDestination;
    public Transform lastDestination;
    public bool busyReachingDestination;

    void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        // Clearing first drops animators assigned in the inspector, so the list holds only those
        // found on this object and its children.
        anims.Clear();
        anims.AddRange(GetComponentsInChildren<Animator>());
    }

    void Start()
    {
        // Registering in Start rather than Awake lets the manager's own Awake set its instance
        // first.
        NPCMovementManager.instance.npcs.Add(this);
    }

    public void StartWalking()
    {
        foreach (Animator anim in anims)
        {
            anim.SetBool("walking", true);
        }
    }

    public void StopWalking()
    {
        foreach (Animator anim in anims)
        {
            anim.SetBool("walking", false);
        }
    }

    public void WearRandomAccessory()
    {
        if (accessories.Count == 0)
        {
            return;
        }
        // The integer Random.Range excludes its upper bound, so chosen runs from 0 to Count - 1.
        // With three accessories and chosen 1, only the second stays active.
        int chosen = Random.Range(0, accessories.Count);
        for (int i = 0; i < accessories.Count; i++)
        {
            accessories[i].SetActive(i == chosen);
        }
    }

    /// <summary>
    /// Shows a random thought for five seconds and plays the creature's sound.
    /// </summary>
    public void ShowBubble(AudioClip clip)
    {
        List<string> thoughts = NPCMovementManager.instance.thoughtText;
        thoughtBubble.SetActive(true);
        // thoughtText must not be empty: Random.Range(0, 0) gives 0, and thoughts[0] then throws.
        thoughtBubble.GetComponentInChildren<TextMeshProUGUI>().text = thoughts[Random.Range(0, thoughts.Count)];
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        NPCMovementManager.instance.currentThoughtBubbleNPC = this;
        // This timer is never cancelled, so a second ShowBubble within five seconds is hidden when
        // the first timer fires.
        LeanTween.delayedCall(5f, () =>
        {
            thoughtBubble.SetActive(false);
        });
    }
}
