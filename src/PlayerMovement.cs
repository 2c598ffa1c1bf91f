/*
 * Moves the player character each frame from two kinds of input. Keyboard or joystick axes turn
 * the character relative to the camera and push the NavMeshAgent forward. A mouse click on an NPC
 * sets a navmesh destination, and MoveToNPC checks it each frame until the player is close enough
 * to hand that NPC's dialogue to the scene. The flags walking, justStartedWalking, stopped and
 * npcClicked, together with targetedNPC, are shared by Update, MoveToNPC and Stop. Stop returns at
 * once while stopped is set, so any code that starts walking clears it again. The class also
 * parents the player to the ship for the boat ride and runs a timed stand-up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;

public class PlayerMovement : MonoBehaviour {

    public NavMeshAgent navMeshAgent;
    /// <summary>
    /// The NPC the player is walking towards after a click, cleared on arrival, by Stop and by new
    /// axis input.
    /// </summary>
    private Transform targetedNPC;
    private Ray shootRay;
    private RaycastHit shootHit;
    internal bool walking;
    private bool npcClicked;
    private float nextFire;
    /// <summary>
    /// Arrival radius for the current NPC, set from stopDistance and the NPC's collider size when
    /// it is clicked.
    /// </summary>
    internal float currentStopDistance;
    internal float stopDistance = 2f;
    public Camera cam;
    public static PlayerMovement instance;
    private Animator anim;
    public bool canMove = true;
    public List<BrokenBridgeBehaviour> brokenBridgeBehaviours = new List<BrokenBridgeBehaviour>();
    public GameObject moveTutorial;
    public TextMeshProUGUI moveTutorialText;
    private float npcSize;

    public List<Collider> bandColliders = new List<Collider>();

    public bool showingPopUp;

    public Transform targetPosition;
    private CharacterController characterController;

    public float rotationSpeed;
    public float walkingSpeed;
    private bool justStartedWalking; // for start animation
    private enum startingDirection { forward, left, right, back };
    private startingDirection currentStartingDirection;
    private Vector3 forward;
    private float frameRateSpeedAdjustment;
    private Vector3 lastDirection;

    /// <summary>
    /// NPCs whose dialogue was taken. Stop sends each one to a new position once the player is more
    /// than 20 units away.
    /// </summary>
    public List<NPCDialogue> justSpokenToCharacters = new List<NPCDialogue>();

    // BoatScene stuff
    public Transform ship;
    private NPCDialogue npcDialogue;

    /// <summary>
    /// Guard that makes Stop run its work only once until something starts walking again.
    /// </summary>
    private bool stopped;

    private static System.Action gs;
    private static System.Action gt;

    void Awake() {

        // Singleton handle read by other scripts, such as PopUpBehaviour, through
        // PlayerMovement.instance.
        instance = this;
        moveTutorialText = moveTutorial.GetComponent<TextMeshProUGUI>();
        anim = GetComponentInChildren<Animator>();

        navMeshAgent = GetComponent<NavMeshAgent>();
        characterController = GetComponent<CharacterController>();
        characterController.enabled = false;

        // Restores a saved position only when one exists and at least one sentence has been used.
        // The camera is shifted by the same offset, so its framing of the player is kept.
        if (PlayerManager.instance != null && PlayerManager.instance.saveGameInfo.lastPosition != Vector3.zero && PlayerManager.instance.saveGameInfo.usedSentences.Count > 0) {
            Vector3 difference = PlayerManager.instance.saveGameInfo.lastPosition - transform.position;
            cam.transform.position += difference;

            Debug.Log(PlayerManager.instance.saveGameInfo.lastPosition);

            // The agent is switched off while the transform is moved and then back on, so it
            // starts from the restored position.
            navMeshAgent.enabled = false;
            transform.position = PlayerManager.instance.saveGameInfo.lastPosition;

            navMeshAgent.enabled = true;

            canMove = true;
        }
    }

    void Update() {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (showingPopUp) {
            // While a popup is open, a click, Return or Escape closes it, and that frame ends
            // without any movement or NPC clicks.
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape)) {
                PopUpObject.instance.Hide();
            }
            return; // don't want any movement while popup is displayed
        }

        if (!canMove)
            return;

        if (npcClicked)
            MoveToNPC();

        transform.eulerAngles = new Vector3(0, transform.rotation.eulerAngles.y, 0);

        float horizontal = Input.GetAxis("Horizontal");
        // Vertical input is doubled and, unlike horizontal, not clamped here. A raw 0.3 becomes
        // 0.6. MovementManagement caps the combined speed at 1.
        float vertical = Input.GetAxis("Vertical") * 2;
        if (horizontal < -1)
            horizontal = -1;
        else if (horizontal > 1)
            horizontal = 1;

        // Dead zone of ±0.1 on both axes. With no input, the player only stops if no NPC walk is
        // pending, so a click-walk keeps going on its own.
        if (horizontal < 0.1f && vertical < 0.1f && horizontal > -0.1f && vertical > -0.1f) // if not pressing anything
        {
            // stop walking
            if (npcClicked == false)
                Stop();
        }
        else
        {
            // First frame of axis input. Stop resets state and cancels any NPC walk, but only if
            // stopped was false. stopped is then cleared so a later Stop will run.
            if (justStartedWalking == false) {
                Stop();
                stopped = false;
                navMeshAgent.enabled = true;
                AudioManagerBehaviour.instance.StartWalking();
                justStartedWalking = true;
                targetedNPC = null;
                anim.SetTrigger("start");
            }

            // player walks in the direction that the joystick/buttons is/are pushed
            // whatever direction the left button is means the character goes in the forward direction for that camera!
            // once the left stick is released, the character will stop

            RaycastHit hit;
            // Casts 1 unit down from targetPosition. The hit object's name, not its tag, picks the
            // footstep clip. A clip is swapped only when it differs, so the sound doesn't restart
            // every frame.
            Ray ray = new Ray(targetPosition.position, -targetPosition.up);
            bool brokenBridge = false;

            if (Physics.Raycast(ray, out hit, 1)) {
                string objectTag = hit.transform.name;
                // On a broken bridge the character still turns, but the forward move below is
                // skipped.
                if (objectTag.Contains("bridge_broken")) {
                    brokenBridge = true;
                }
                else {
                    anim.SetBool("onStairs", objectTag.Contains("stairs"));

                    if (objectTag.Contains("beach") || objectTag.Contains("sand")) {
                        if (AudioManagerBehaviour.instance.walkingAudioSource.clip != AudioManagerBehaviour.instance.playerWalkSand) {
                            AudioManagerBehaviour.instance.StopWalking();
                            AudioManagerBehaviour.instance.walkingAudioSource.clip = AudioManagerBehaviour.instance.playerWalkSand;
                            AudioManagerBehaviour.instance.StartWalking();
                        }
                    }
                    else if (objectTag.Contains("smallPark") || objectTag.Contains("hill")) {
                        if (AudioManagerBehaviour.instance.walkingAudioSource.clip != AudioManagerBehaviour.instance.playerWalkGrass) {
                            AudioManagerBehaviour.instance.StopWalking();
                            AudioManagerBehaviour.instance.walkingAudioSource.clip = AudioManagerBehaviour.instance.playerWalkGrass;
                            AudioManagerBehaviour.instance.StartWalking();
                        }
                    }
                    else {
                        if (AudioManagerBehaviour.instance.walkingAudioSource.clip != AudioManagerBehaviour.instance.playerWalkConcrete) {
                            AudioManagerBehaviour.instance.StopWalking();
                            AudioManagerBehaviour.instance.walkingAudioSource.clip = AudioManagerBehaviour.instance.playerWalkConcrete;
                            AudioManagerBehaviour.instance.StartWalking();
                        }
                    }
                }
            }

            MovementManagement(horizontal, vertical); // do the actual moving

            if (!brokenBridge && !npcClicked) {
                // Scales the step to a 60 fps baseline. At 30 fps the factor is 2, so each frame
                // moves twice as far and distance per second stays about the same.
                frameRateSpeedAdjustment = 60f / FrameRateBehaviour.instance.frameRate;
                navMeshAgent.Move(transform.TransformDirection(Vector3.forward) * walkingSpeed * .032f * frameRateSpeedAdjustment);
            }

            walking = true;
        }

        // RaycastHit for when user clicks on NPC
        Ray shootRay = cam.ScreenPointToRay(Input.mousePosition);

        // Acts on mouse release, with a raycast of at most 100 units.
        if (Input.GetMouseButtonUp(0)) {
            RaycastHit shootHit;
            if (Physics.Raycast(shootRay, out shootHit, 100)) {
                // Any click not on a thought bubble lets the currently stopped NPC continue.
                if (NPCMovementManager.instance.currentStoppedNPC != null && !shootHit.collider.CompareTag("ThoughtBubble")) {
                    NPCMovementManager.instance.currentStoppedNPC.Continue();
                }
                if (shootHit.collider.CompareTag("NPC")) {
                    targetedNPC = shootHit.transform;
                    npcDialogue = targetedNPC.GetComponent<NPCDialogue>();
                    if (npcDialogue.canTalkTo) {
                        AudioManagerBehaviour.instance.StartWalking();
                        stopped = false;
                        walking = true;
                        justStartedWalking = false;
                        AudioManagerBehaviour.instance.PlayUiSound("click");
                        // The destination is set half a unit below the NPC's position.
                        navMeshAgent.destination = new Vector3(targetedNPC.position.x, targetedNPC.position.y - 0.5f, targetedNPC.position.z);
                        navMeshAgent.Resume();
                        npcClicked = true;

                        // This comparison uses the stop distance left from the previous target,
                        // because it is recomputed just below.
                        if (Vector3.Distance(transform.position, targetedNPC.position) >= currentStopDistance * 2)
                            anim.SetTrigger("start");

                        npcSize = shootHit.transform.GetComponent<CapsuleCollider>().bounds.size.magnitude;
                        // Example: a collider whose bounds size has magnitude 3 gives 2 + 3 - 2.5
                        // = 2.5 units.
                        currentStopDistance = stopDistance + npcSize - 2.5f;
                    }
                    else {
                        targetedNPC = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns the character, then sets walkingSpeed to the input length clamped to 1. Input (0.6,
    /// 1.6) gives 1, and (0.3, 0.4) gives 0.5.
    /// </summary>
    void MovementManagement(float horizontal, float vertical) {
        Rotating(horizontal, vertical);

        var activeValue = new Vector2(horizontal, vertical);
        walkingSpeed = Vector2.ClampMagnitude(activeValue, 1).magnitude;
    }

    void Rotating(float horizontal, float vertical) {

        // The camera's forward is flattened to the ground plane. (z, 0, -x) is the vector
        // perpendicular to it, so input maps onto camera-relative forward and right.
        Vector3 forward = cam.transform.TransformDirection(Vector3.forward);
        forward.y = 0;
        forward = forward.normalized;
        Vector3 right = new Vector3(forward.z, 0, -forward.x);
        Vector3 targetDirection = forward * vertical + right * horizontal;
        Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
        // Each frame turns 6% of the remaining angle towards the target, so the turn eases in
        // rather than snapping.
        Quaternion newRotation = Quaternion.Slerp(transform.rotation, targetRotation, .06f);
        transform.rotation = newRotation;

        lastDirection = targetDirection;
    }

    /// <summary>
    /// Runs each frame while npcClicked is set. Nothing happens until the player is within
    /// currentStopDistance of the target.
    /// </summary>
    void MoveToNPC() {
        if (targetedNPC == null)
            return;

        float distance = Vector3.Distance(transform.position, targetedNPC.position);
        if (distance < currentStopDistance) {
            walking = false;
            justStartedWalking = false;
            AudioManagerBehaviour.instance.StopWalking();
            npcClicked = false;
            // Rotates the NPC over 1 second to the player's yaw plus 90 degrees.
            LeanTween.rotateY(targetedNPC.gameObject, transform.rotation.eulerAngles.y + 90f, 1f).setEase(LeanTweenType.easeOutQuad); // so they're facing the player
            ConceptSceneBehaviour.npcPosition = targetedNPC.position;
            navMeshAgent.Stop();
            transform.LookAt(targetedNPC);

            // The dialogue lines are moved into the scene's dialogue list and then cleared, so
            // talking to this NPC again adds nothing. The guide is paused and the base scene
            // continues.
            if (npcDialogue.dialogue.Count > 0) {
                ConceptSceneBehaviour.dialogueString.AddRange(npcDialogue.dialogue);
                npcDialogue.dialogue.Clear();
                npcDialogue.ui.SetActive(false); // hide it again
                instance.justSpokenToCharacters.Add(npcDialogue);

                GuideBehaviour.instance.Pause();
                PlayerManager.instance.saveGameInfo.guideNPCTutorial = true;
                BaseSceneBehaviour.instance.Continue();
            }
            else if (npcDialogue == NPCDialogue.captainDialogue && npcDialogue.endGameSequence) {
                npcDialogue.EndGameClick();
            }

            targetedNPC = null;
            Stop();
            // LookAt above faces the NPC, so this small negative move steps the player back when
            // they ended up closer than 1.5 units.
            if (distance < 1.5f)
                navMeshAgent.Move(transform.TransformDirection(Vector3.forward) * -.02f);
        }
    }

    public void Stop() {
        if (stopped)
            return;

        stopped = true;

        targetedNPC = null;
        walking = false;
        justStartedWalking = false;
        AudioManagerBehaviour.instance.StopWalking();
        anim.SetTrigger("stop");
        bool nearBand = false;
        // nearBand is true if the player's position lies inside any band collider's bounds. The
        // animator uses it for the idle pose.
        foreach (Collider c in bandColliders) {
            if (c.bounds.Contains(transform.position)) {
                nearBand = true;
                break;
            }
        }

        anim.SetBool("nearBand", nearBand);

        npcClicked = false;
        if (navMeshAgent.isOnNavMesh)
            navMeshAgent.Stop();

        List<NPCDialogue> toDelete = new List<NPCDialogue>();
        foreach (NPCDialogue d in justSpokenToCharacters) {
            if (Vector3.Distance(d.transform.position, transform.position) > 20f) {
                d.GoToNewPosition();
                toDelete.Add(d);
            }
        }

        // Except also drops duplicate entries, so each remaining NPC appears once.
        justSpokenToCharacters = justSpokenToCharacters.Except(toDelete).ToList();
    }

    /// <summary>
    /// Player and captain are parented to the ship so they ride along with it. The controller,
    /// agent and collider are turned off. At 2 s the ship starts a 10-second local move, at 5 s the
    /// fader closes, and at 7 s CityScene is unloaded and BaseScene loaded.
    /// </summary>
    public void HopOnBoat() {
        transform.parent = ship;
        NPCDialogue.captainDialogue.transform.parent = ship;
        characterController.enabled = false;
        navMeshAgent.enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<Animation>().Play();

        LeanTween.delayedCall(2, () => {
            LeanTween.moveLocalX(ship.gameObject, -172, 10).setEase(LeanTweenType.easeInOutSine);
        });

        LeanTween.delayedCall(5, () => {
            SceneFaderBehaviour.instance.Close();
        });

        LeanTween.delayedCall(7, () => {
            SceneManager.UnloadSceneAsync("CityScene");
            SceneManager.LoadSceneAsync("BaseScene");
        });
    }

    /// <summary>
    /// Blocks movement and disables the controller while the standUp animation plays. After 6
    /// seconds it re-enables the camera, guide, movement and controller, and shows the move
    /// tutorial.
    /// </summary>
    public void StandUp() {
        GuideBehaviour.instance.Pause();
        canMove = false;
        characterController.enabled = false;
        anim.SetTrigger("standUp");

        LeanTween.delayedCall(6, () => {
            CameraBehaviour.instance.enabled = true;
            GuideBehaviour.instance.Continue();
            canMove = true;
            characterController.enabled = true;
            instance.moveTutorial.SetActive(true);
            instance.moveTutorialText.alignment = TextAlignmentOptions.MidlineLeft;
        });
    }
}
