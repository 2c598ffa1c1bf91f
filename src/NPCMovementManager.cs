/*
 * Spawns a fixed set of creatures around the player and moves each active NPC between the
 * `destinations` transforms with its NavMeshAgent. Each frame `Update` gives idle NPCs a nearby
 * destination, checks for arrival and hands arrived or stray NPCs to the `ReachedDestination`
 * coroutine. That coroutine waits, moves NPCs that ended up beyond range into a ring around the
 * player, and at night parks extras in `sleepingNpcs` until `WakeUp`. `Update` and the coroutine
 * share each NPC's `busyReachingDestination` flag, so only one of them handles an NPC at a time.
 * `Update` also shows a thought bubble on a random NPC near the player, using the text that
 * `AssignDialogue` collects.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCMovementManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if more than one manager wakes, the last one to run Awake is kept.
    /// </summary>
    public static NPCMovementManager instance;
    /// <summary>
    /// Used twice: a candidate destination must be farther than this from the NPC, and an NPC has
    /// arrived once its agent's remainingDistance is at or below it.
    /// </summary>
    private float stopDistance = 2.5f;
    [HideInInspector]
    public bool showDestinationSprites;
    public List<Transform> destinations = new List<Transform>();
    public List<NPCMovement> npcs = new List<NPCMovement>();
    public List<NPCMovement> sleepingNpcs = new List<NPCMovement>();
    /// <summary>
    /// One cached wait object is shared by every ReachedDestination coroutine instead of allocating
    /// a new one for each arrival.
    /// </summary>
    WaitForSeconds waitForWhile = new WaitForSeconds(3f);
    public List<string> thoughtText = new List<string>();
    /// <summary>
    /// Every range is measured from the player: beyond 50 an NPC is recycled after arriving, the
    /// spawn ring runs from 50 to 100, agents speed up beyond 50, and beyond 250 an NPC is recycled
    /// at once.
    /// </summary>
    private float maxDistanceToPlayer = 50;
    private int maxCreatures = 20;
    /// <summary>
    /// AddNPC sends an arriving NPC to sleep at night while more than this many NPCs are active.
    /// </summary>
    private int maxNightTimeCreatuers = 10;
    public List<GameObject> creaturePrefabs = new List<GameObject>();
    public Camera bubbleCamera;
    public WalkingNPCBubbleBehaviour currentStoppedNPC;

    //currentstopped is the animal interaction NPC
    //current Bubble NPC is the bubble thought NPC
    public NPCMovement currentThoughtBubbleNPC;
    /// <summary>
    /// Counts up every frame, and is reset only when a bubble is actually shown.
    /// </summary>
    private float bubbleTimer = 0f;

    private void Awake()
    {
        instance = this;
        // CreateNPCs reads PlayerMovement.instance and GuideBehaviour.instance through the
        // destination filters, so it runs after a short tween delay rather than inside Awake.
        LeanTween.delayedCall(0.01f, () =>
        {
            CreateNPCs();
        });
    }
    public string windySentence = "It is very windy.";
    public string rainySentence = "It's raining.";
    public string snowySentence = "It's snowing.";
    public string painterSentence = "The painter has found someone who likes his paintings.";
    /// <summary>
    /// These keep the starting text of the three weather sentences, while AssignDialogue may
    /// overwrite the fields above with a translation.
    /// </summary>
    public string windySentenceOriginal = "It is very windy.";
    public string rainySentenceOriginal = "It's raining.";
    public string snowySentenceOriginal = "It's snowing.";

    /// <summary>
    /// Filled by AssignDialogue with the part of each weather sentence before its first '/'.
    /// </summary>
    public List<string> specialSentences = new List<string>();

    /// <summary>
    /// Keeps only dialogue lines that start with "Bubble:" and have a translation, and uses the
    /// translation unless the save says the player is learning English. Weather lines only replace
    /// their field and never become thoughts. The painter line replaces its field and is also added
    /// to thoughtText. Example: "Bubble: It's raining." gives "It's raining.", which equals
    /// rainySentence, so rainySentence takes the output text and the loop moves on.
    /// </summary>
    public void AssignDialogue()
    {
        foreach (string s in DialogueManager.instance.dialogueStrings)
        {
            if (s.StartsWith("Bubble:"))
            {
                // Only the piece between the first and second ':' is used, so any text after a
                // second colon is dropped.
                string[] splicedSentence = s.Split(':');
                string pureSentence = splicedSentence[1].Trim();

                if (LocalizationManager.instance.HasTranslation(pureSentence))
                {
                    string sentenceToWrite = pureSentence;
                    if (!PlayerManager.instance.saveGameInfo.learningEnglish)
                    {
                        if (LocalizationManager.instance.HasTranslation(pureSentence))
                        {
                            sentenceToWrite = LocalizationManager.instance.Translate(pureSentence);
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // The match is made against the fields' current values, so each field starts
                    // out holding its English text.
                    if (pureSentence.Equals(windySentence))
                    {
                        windySentence = sentenceToWrite;
                        continue;
                    }
                    else if (pureSentence.Equals(rainySentence))
                    {
                        rainySentence = sentenceToWrite;
                        continue;
                    }
                    else if (pureSentence.Equals(snowySentence))
                    {
                        snowySentence = sentenceToWrite;
                        continue;
                    }
                    else if (pureSentence.Equals(painterSentence))
                    {
                        // There is no continue here, so the painter line also becomes a regular
                        // thought.
                        painterSentence = sentenceToWrite;
                    }

                    thoughtText.Add(DialogueManager.RemoveWordForWordPunctuation(sentenceToWrite));
                }
            }
        }
        // Split('/')[0] returns the whole sentence when it contains no '/'.
        specialSentences.Add(windySentence.Split('/')[0]);
        specialSentences.Add(rainySentence.Split('/')[0]);
        specialSentences.Add(snowySentence.Split('/')[0]);
    }

    public List<AudioClip> audioClips = new List<AudioClip>();

    /// <summary>
    /// Makes maxCreatures clones and cycles through the prefabs by index: with 3 prefabs the order
    /// is 0,1,2,0,1,... Each clone is parented under this manager and placed at a random point in
    /// the 50–100 ring. An empty prefab list makes the modulo divide by zero.
    /// </summary>
    void CreateNPCs()
    {
        for (int i = 0; i < maxCreatures; i++)
        {
            GameObject clone = Instantiate(creaturePrefabs[i % creaturePrefabs.Count], MoreDistantDestinations().position, Quaternion.identity, transform);
        }
    }

    /// <summary>
    /// A candidate must lie within 50 of the player and more than stopDistance from the NPC. Points
    /// that GuideBehaviour flags as being in the wrong district are then removed, and one of the
    /// rest is picked at random. Returns null when nothing is left.
    /// </summary>
    internal Transform NearbyDestinations(Vector3 npc)
    {
        List<Transform> validDestinations = new List<Transform>();
        foreach (Transform randomDest in destinations)
        {

            if (TooFarAway(randomDest))
            {
                continue;
            }
            if (Mathf.Abs(Vector3.Distance(npc, randomDest.position)) > stopDistance)
            {
                validDestinations.Add(randomDest);
            }
        }

        if (validDestinations.Count == 0)
        {
            return null;
        }
        //filter 
        List<Transform> transformsInOriginWorld = new List<Transform>();
        for (int i = 0; i < validDestinations.Count; i++)
        {
            if (GuideBehaviour.instance.PersonInWrongDistrict(validDestinations[i].position))
            {
                transformsInOriginWorld.Add(validDestinations[i]);
            }
        }
        // Except also removes duplicate entries, so a destination listed twice is no more likely
        // to be picked.
        validDestinations = validDestinations.Except(transformsInOriginWorld).ToList();
        if (validDestinations.Count == 0)
        {
            return null;
        }

        return validDestinations[UnityEngine.Random.Range(0, validDestinations.Count)];
    }

    
    /// <summary>
    /// Picks a random point in the 50–100 ring around the player that is more than stopDistance
    /// from the NPC, leaving out wrong-district points. An NPC sitting exactly at Vector3.zero gets
    /// no candidates and a null result.
    /// </summary>
    private Transform MoreDistantDestinations(Vector3 npc)
    {
        List<Transform> validDestinations = new List<Transform>();
        foreach (Transform randomDest in destinations)
        {
            if (npc != Vector3.zero)
            {
                if (LittleBitAway(randomDest))
                {
                    if (Mathf.Abs(Vector3.Distance(npc, randomDest.position)) > stopDistance)
                    {
                        validDestinations.Add(randomDest);
                    }
                }
            }
        }

        if (validDestinations.Count == 0)
        {
            Debug.Log("no valid transforms!");
            return null;
        }
        //filter 
        List<Transform> transformsInOriginWorld = new List<Transform>();
        for(int i = 0; i < validDestinations.Count; i++)
        {
            if (GuideBehaviour.instance.PersonInWrongDistrict(validDestinations[i].position))
            {
                transformsInOriginWorld.Add(validDestinations[i]);
            }
        }
        validDestinations = validDestinations.Except(transformsInOriginWorld).ToList();
        if (validDestinations.Count == 0)
        {
            return null;
        }

        return validDestinations[UnityEngine.Random.Range(0, validDestinations.Count)];
    }
    /// <summary>
    /// Same as the overload above but with no NPC distance check; used at spawn time, before any
    /// NPC position exists.
    /// </summary>
    private Transform MoreDistantDestinations()
    {
        List<Transform> validDestinations = new List<Transform>();
        foreach (Transform randomDest in destinations)
        {
            if (LittleBitAway(randomDest))
            {
                    validDestinations.Add(randomDest);
            }
        }

        if (validDestinations.Count == 0)
        {
            Debug.Log("no valid transforms!");
            return null;
        }
        //filter 
        List<Transform> transformsInOriginWorld = new List<Transform>();
        for (int i = 0; i < validDestinations.Count; i++)
        {
            if (GuideBehaviour.instance.PersonInWrongDistrict(validDestinations[i].position))
            {
                transformsInOriginWorld.Add(validDestinations[i]);
            }
        }
        validDestinations = validDestinations.Except(transformsInOriginWorld).ToList();
        if (validDestinations.Count == 0)
        {
            return null;
        }
        return validDestinations[UnityEngine.Random.Range(0, validDestinations.Count)];
    }

    /// <summary>
    /// Iterates over a copy of npcs, because a coroutine started with wait=false runs to completion
    /// inside StartCoroutine. Its AddNPC may then remove the NPC from npcs during the loop.
    /// </summary>
    void Update()
    {
        List<NPCMovement> tmpNPCList = new List<NPCMovement>();
        List<NPCMovement> npcsWithinBubbleView = new List<NPCMovement>();
        bool currentlyAThoughtBubbling = false;
        tmpNPCList.AddRange(npcs);
        foreach (NPCMovement npc in tmpNPCList)
        {
            // Can't assign a new destination when the npc is walking towards specified one or is reaching destination
            if (npc.busyReachingDestination)
            {
                continue;
            }

            bool walking = false;

            // An agent that is off the NavMesh can't take a destination, so it is recycled at once
            // without waiting.
            if (!npc.navMeshAgent.isOnNavMesh)
            {
                walking = false;
                StartCoroutine(ReachedDestination(npc, false));
                continue;
            }
            else
            {
                float distanceToPlayer= Mathf.Abs(Vector3.Distance(npc.transform.position, PlayerMovement.instance.transform.position));
                // Example: an NPC 120 away speeds up to 20 so it can catch up, one 300 away is
                // recycled at once, and one within 50 walks at 1.5.
                if (distanceToPlayer> (maxDistanceToPlayer*5))
                {
                    StartCoroutine(ReachedDestination(npc, false));
                    continue;
                }
                else if(distanceToPlayer > (maxDistanceToPlayer))
                {
                    npc.navMeshAgent.speed = 20;
                }
                else
                {
                    npc.navMeshAgent.speed = 1.5f;
                }
            }

            // An idle NPC gets a fresh nearby point. If none qualifies it is treated as arrived
            // and waits before trying again.
            if (npc.targetDestination == null)
            {
                Transform randomDest = NearbyDestinations(npc.transform.position);

                if (randomDest == null)
                {
                    StartCoroutine(ReachedDestination(npc, true));
                    continue;
                }

                AssignDestination(npc, randomDest);
                walking = true;
            }

            else if (npc.navMeshAgent.remainingDistance <= this.stopDistance)
            {
                // The agent is within 2.5 of its target, so the NPC counts as arrived.
                walking = false;
                StartCoroutine(ReachedDestination(npc, true));
                continue;
            }

            else
            {
                walking = true;
            }

            foreach (Animator anim in npc.anims)
            {
                // Written every frame so the animators follow whatever Update decided for this
                // NPC.
                anim.SetBool("walking", walking);
            }

            if (npc.thoughtBubble.activeSelf)
            {
                // Only one thought bubble is shown at a time; while any NPC shows one, no new
                // bubble starts.
                currentlyAThoughtBubbling = true;
            }

            if (Mathf.Abs(Vector3.Distance(npc.transform.position, PlayerMovement.instance.transform.position)) < 5f)
            {
                // Only NPCs within 5 units of the player can be picked for a bubble.
                npcsWithinBubbleView.Add(npc);
                
            }
        }
        bubbleTimer += Time.deltaTime;

        // The timer keeps growing until every condition holds, so a bubble can appear on the first
        // frame a nearby NPC becomes available after a long gap.
        if (npcsWithinBubbleView.Count > 0 && currentlyAThoughtBubbling==false && bubbleTimer > 5f && thoughtText.Count > 0)
        {
            bubbleTimer = 0f;
            int chosenChar = UnityEngine.Random.Range(0, npcsWithinBubbleView.Count);
            int thoughtClip = UnityEngine.Random.Range(0, audioClips.Count);
            npcsWithinBubbleView[chosenChar].ShowBubble(audioClips[thoughtClip]);
        }
    }

    /// <summary>
    /// Returns at once if the NPC is already being handled. Otherwise it holds the busy flag from
    /// here until the end, which keeps Update from assigning a destination in the meantime.
    /// </summary>
    IEnumerator ReachedDestination(NPCMovement npc, bool wait)
    {
        //get rid of any lingering walking animations
        if (npc.busyReachingDestination)
        {
            yield break;
        }
        npc.busyReachingDestination = true;
        npc.StopWalking();

        // Clearing the target makes Update pick a new destination once the busy flag is released.
        npc.targetDestination = null;

        // Wait for a while
        if (wait)
        {
            yield return waitForWhile;
        }

        // Distance is checked after the wait, so the player's movement during those 3 seconds
        // counts.
        bool tooFarAway = TooFarAway(npc.transform);
        if (npc.navMeshAgent.isOnNavMesh)
        {
            npc.navMeshAgent.Stop();
        }

        // Thanks to: https://forum.unity.com/threads/bug-setdestination-inside-enabled-false-not-updating-destination.511509/
        // I had to disable and re-enable the component to make it work

        if (tooFarAway)
        {
            // The position is changed while the agent is disabled, so the re-enabled agent starts
            // from the new spot.
            npc.navMeshAgent.enabled = false;
            // Stays where it is when no point in the spawn ring qualifies.
            Transform moreDistantDestination = MoreDistantDestinations(npc.transform.position);
            if (moreDistantDestination != null)
                npc.transform.position = moreDistantDestination.position;
            npc.navMeshAgent.enabled = true;
            // A recycled NPC gets a new random accessory when it reappears in the ring.
            npc.WearRandomAccessory();
            AddNPC(npc);
        }

        else
        {
            // Nearby NPCs also go through AddNPC, so the night-time cap applies to them as well.
            AddNPC(npc);
        }

        // Released last, so Update only sees the NPC again once all the work above is done.
        npc.busyReachingDestination = false;
    }

    /// <summary>
    /// At night, with more than 10 NPCs active, the arriving NPC is deactivated and moved to
    /// sleepingNpcs. Example: with 12 active, the next arrival leaves 11 and the one after that
    /// leaves 10, and then no more go to sleep. Otherwise the NPC is added only if it is not
    /// already listed.
    /// </summary>
    private void AddNPC(NPCMovement npc)
    {
        if (DayNightCycleBehaviour.instance.timeOfDay == DayNightCycleBehaviour.TimeOfDay.nighttime && npcs.Count > maxNightTimeCreatuers)
        {
            npcs.Remove(npc);
            sleepingNpcs.Add(npc);
            npc.gameObject.SetActive(false);
        }
        else
        {
            if (!npcs.Contains(npc))
            {
                npcs.Add(npc);
            }
        }
    }

    private bool TooFarAway(Transform t)
    {
        // Strictly greater than 50; an NPC at exactly 50 still counts as near.
        return Mathf.Abs(Vector3.Distance(t.position, PlayerMovement.instance.transform.position)) > maxDistanceToPlayer;
    }

    private bool LittleBitAway(Transform t)
    {
        // True only strictly between 50 and 100 from the player.
        return (Mathf.Abs(Vector3.Distance(t.position, PlayerMovement.instance.transform.position)) > maxDistanceToPlayer
                && Mathf.Abs(Vector3.Distance(t.position, PlayerMovement.instance.transform.position)) < (maxDistanceToPlayer*2));
    }

    public void WakeUp()
    {
        // Every sleeping NPC is reactivated and added back to npcs with no duplicate check, and
        // then the sleeping list is emptied.
        foreach (NPCMovement npc in sleepingNpcs)
        {
            npcs.Add(npc);
            npc.gameObject.SetActive(true);
        }
        sleepingNpcs.Clear();
    }
    private void AssignDestination(NPCMovement npc, Transform randomDest)
    {
        // The same point twice in a row counts as an arrival: the NPC waits and Update picks
        // again, possibly a different point.
        if (npc.lastDestination == randomDest)
        {
            StartCoroutine(ReachedDestination(npc, true));
            return;
        }
        npc.navMeshAgent.destination = randomDest.position;
        npc.targetDestination = randomDest;
        npc.lastDestination = randomDest;
        // Undoes the Stop call made in ReachedDestination so the agent moves again.
        npc.navMeshAgent.Resume();
        npc.StartWalking();
    }
}
