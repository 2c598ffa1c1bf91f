/*
 * Builds the game's four scenes in code instead of loading scene files. Register pairs each scene
 * name with a builder that Engine runs when SceneManager loads that name. BaseScene is loaded by
 * Host, and the others by BaseSceneBehaviour. Each builder creates GameObjects through the small
 * helpers at the end, fills in the public fields the game scripts read and wires buttons and event
 * triggers to script methods. Objects meant as prefabs are built inside Engine.Asset callbacks
 * rather than placed in the scene. Several names and labels here are what Host commands and other
 * scripts look up: dialogue speakers, UI sound clip names and button label texts.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's four scenes, made in code with the objects and inspector fields that the scripts read
/// and the buttons wired as the scenes wire them.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("BaseScene", BaseScene);
        Engine.RegisterScene("CityScene", CityScene);
        Engine.RegisterScene("ChooseLanguageScene", ChooseLanguageScene);
        Engine.RegisterScene("ConceptScene", ConceptScene);
    }

    static void BaseScene()
    {
        var baseScene = Make("BaseScene").AddComponent<BaseSceneBehaviour>();
        // Cursor textures are named so that Host's screen command, which prints
        // Cursor.current.name, shows "hand" or "arrow".
        baseScene.selectedTexture = new Texture2D(1, 1) { name = "hand" };
        baseScene.normalTexture = new Texture2D(1, 1) { name = "arrow" };
        Make("PlayerManager").AddComponent<PlayerManager>().mixer = new AudioMixer();

        var dialogue = Make("DialogueManager").AddComponent<DialogueManager>();
        // inkJsonAsset is non-public, so it is set through reflection with the Dialogue text asset
        // from Resources.
        typeof(DialogueManager).GetField("inkJsonAsset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialogue, Resources.Load<TextAsset>("Dialogue"));
        // The Latin font also starts as the current native font.
        dialogue.latinFont = dialogue.currentNativeFont = new TMP_FontAsset("Latin");
        dialogue.cyrillicFont = new TMP_FontAsset("Cyrillic");
        dialogue.arabicFont = new TMP_FontAsset("Arabic");
        dialogue.chineseFont = new TMP_FontAsset("Chinese");
        dialogue.japaneseFont = new TMP_FontAsset("Japanese");
        dialogue.greekFont = new TMP_FontAsset("Greek");

        // Spanish is listed as an official language.
        Make("LocalizationManager").AddComponent<LocalizationManager>().officialLanguages.Add("spanish");

        var audio = Make("AudioManager").AddComponent<AudioManagerBehaviour>();
        audio.walkingAudioSource = Make("Footsteps", audio.transform).AddComponent<AudioSource>();
        audio.talkingAudioSource = Make("Voice", audio.transform).AddComponent<AudioSource>();
        audio.uiAudioSource = Make("UiSounds", audio.transform).AddComponent<AudioSource>();
        audio.playerWalkConcrete = Clip("concrete");
        audio.playerWalkGrass = Clip("grass");
        audio.playerWalkSand = Clip("sand");
        audio.talkSound = Clip("talk");
        // Footsteps start with the concrete clip.
        audio.walkingAudioSource.clip = audio.playerWalkConcrete;
        // These clips are found by name through PlayUiSound, so the strings here are the sound
        // names scripts must use.
        foreach (string sound in new[] { "click", "typing", "success", "failure" })
            audio.uiSounds.Add(Clip(sound));

        Make("Analytics").AddComponent<AnalyticsManager>();
        Make("FrameRate").AddComponent<FrameRateBehaviour>();
        var fader = Make("SceneFader").AddComponent<SceneFaderBehaviour>();
        // The fader object is a child of the SceneFader object.
        fader.fader = Make("Fader", fader.transform);
        Make("VoiceRecordings").AddComponent<VoiceRecordingsManager>();
    }

    static void CityScene()
    {
        // With Ground, the street's top lies at height 0 and the beach and park tops at 0.05. They
        // sit just above the street, 35 units to either side.
        Ground("street", Vector3.zero, 400);
        Ground("beach", new Vector3(35, 0.05f, 0), 20);
        Ground("smallPark", new Vector3(-35, 0.05f, 0), 20);
        var sun = Make("Sun").AddComponent<Light>();
        // The edge wall stands at z 199, next to the far end of the 400-wide street, whose
        // half-width is 200.
        var edge = Make("CityEdge", null, new Vector3(0, 0, 199));
        Box(edge, new Vector3(400, 3, 1));
        edge.AddComponent<MeshRenderer>();
        edge.AddComponent<ColliderBehaviour>();

        // The camera sits above and behind the origin, pitched 45 degrees down, and carries a
        // child camera for bubbles.
        var cameraObject = Make("Main Camera", null, new Vector3(-0.66f, 3.8f, 2.5f));
        cameraObject.transform.eulerAngles = new Vector3(45, 0, 0);
        var cam = cameraObject.AddComponent<Camera>();
        var cameraBehaviour = cameraObject.AddComponent<CameraBehaviour>();
        cameraBehaviour.bubbleCam = Make("BubbleCamera", cameraObject.transform).AddComponent<Camera>();
        cameraObject.AddComponent<SpectatorModeBehaviour>();

        // The HUD root holds the tutorial, hint, pop-up and menu UI for the city.
        var hud = Ui("HUD", null).transform;
        var player = Make("Player");
        var movement = player.AddComponent<PlayerMovement>();
        player.AddComponent<NavMeshAgent>();
        player.AddComponent<CharacterController>();
        player.AddComponent<Animation>();
        // Box puts the collider's centre at half its height, so the 2-tall player box spans from
        // the feet at y 0 to y 2.
        Box(player, new Vector3(0.6f, 2, 0.6f));
        Make("Model", player.transform).AddComponent<Animator>();
        // The movement target point sits half a unit above the player's origin.
        movement.targetPosition = Make("Feet", player.transform, new Vector3(0, 0.5f, 0)).transform;
        movement.cam = cam;
        // Tutorial and hint texts are created and then hidden; their scripts show them when
        // needed.
        movement.moveTutorial = Tmp("MoveTutorial", hud, "Walk with the arrow keys.").gameObject;
        movement.moveTutorial.SetActive(false);
        // The ship lies at x -115, near the Captain, who stands at x -110.
        movement.ship = Make("Ship", null, new Vector3(-115, 0, 0)).transform;

        var assign = Make("AssignDialogue").AddComponent<AssignDialogueBehaviour>();
        // Character object names must equal the speaker names in dialogue lines, because
        // AssignDialogueBehaviour gives a line to the character whose name matches the text before
        // ":".
        assign.characters.Add(Character("Rabbit", new Vector3(6, 0, 6)));
        assign.characters.Add(Character("Turtle", new Vector3(-6, 0, 6)));
        assign.characters.Add(Character("Captain", new Vector3(-110, 0, 0)));
        assign.characters.Add(Character("Lion", new Vector3(0, 0, -8)));

        var guide = Make("Guide").AddComponent<GuideBehaviour>();
        guide.guide = Tmp("GuideHint", hud, "Click a character to talk to it.").gameObject;
        guide.guide.SetActive(false);
        // The locked district box is 400 by 100 by 60 with centre raised by half its height. It
        // therefore spans y -50 to 50 and z -160 to -100, and its collider starts disabled.
        var district = Box(Make("LockedDistrict", null, new Vector3(0, -50, -130)), new Vector3(400, 100, 60));
        district.enabled = false;
        guide.lockedDistricts.Add(district);

        var creatures = Make("Creatures").AddComponent<NPCMovementManager>();
        // x and z each run from -150 to 150 in steps of 10, which is 31 values each, giving 961
        // destinations on one grid.
        for (int x = -150; x <= 150; x += 10)
        {
            for (int z = -150; z <= 150; z += 10)
                creatures.destinations.Add(Make("Destination", null, new Vector3(x, 0, z)).transform);
        }
        // Creature prefabs and their sounds are added in matching order, cat with meow and dog
        // with woof.
        creatures.creaturePrefabs.Add(Creature("Cat"));
        creatures.creaturePrefabs.Add(Creature("Dog"));
        creatures.audioClips.Add(Clip("meow"));
        creatures.audioClips.Add(Clip("woof"));
        var dayNight = Make("DayNightCycle").AddComponent<DayNightCycleBehaviour>();
        // The day length is 120.
        dayNight.dayLength = 120;

        var popUp = Make("PopUpObject").AddComponent<PopUpObject>();
        popUp.popUp = Ui("PopUp", hud);
        popUp.originalText = Ui("Word", popUp.popUp.transform).AddComponent<Text>();
        popUp.translatedText = Ui("Translation", popUp.popUp.transform).AddComponent<Text>();
        popUp.popUp.SetActive(false);
        popUp.outlineMaterial = new Material("outline");
        // Each Thing gets a 1.5 by 1 by 1 box and a material named after it with " paint" added.
        Thing("Bench", new Vector3(4, 0, -4));
        Thing("Trashcan", new Vector3(-4, 0, -4));
        var statue = Thing("Statue", new Vector3(-8, 0, -2));
        // The statue is marked as an emotion with "happy".
        statue.isEmotion = true;
        statue.emotion = "happy";
        // One StopSign prefab is shared by the stop sign object and by SignsBehaviour's prefab
        // list.
        var signPrefab = Engine.Asset(() => Make("StopSign"));
        var sign = Thing("StopSign", new Vector3(8, 0, -2));
        sign.isSign = true;
        sign.signPrefab = signPrefab;
        // The broken bridge object is flagged isBrokenBridge.
        var bridge = Thing("bridge_broken", new Vector3(12, 0, 12));
        bridge.isBrokenBridge = true;

        var gate = Make("GateProgress", hud).AddComponent<GateProgressBehaviour>();
        gate.wordCount = Ui("WordCount", hud).AddComponent<Text>();
        gate.brokenBridgePopUp = Ui("BrokenBridgePopUp", hud, "This bridge is broken. Learn more words to mend it.");
        gate.brokenBridgePopUp.SetActive(false);

        var pauseMenu = Ui("PauseMenu", hud).AddComponent<PauseMenuBehaviour>();
        // The pause menu's CanvasScaler sits on the HUD object, not on the menu.
        pauseMenu.canvasScaler = hud.gameObject.AddComponent<CanvasScaler>();
        pauseMenu.menu = Ui("Menu", pauseMenu.transform);
        // The Menu's trigger calls the pause menu's pointer enter and exit handlers. Host's click
        // sends PointerEnter and PointerExit to ancestors, so clicking any button inside the menu
        // raises them too.
        var pointer = pauseMenu.menu.AddComponent<EventTrigger>();
        Listen(pointer, EventTriggerType.PointerEnter, pauseMenu.OnPointerEnter);
        Listen(pointer, EventTriggerType.PointerExit, pauseMenu.OnPointerExit);
        // Credits starts hidden, and the Credits button shows it.
        pauseMenu.credits = Ui("Credits", pauseMenu.menu.transform, "Made by the city's developers.");
        pauseMenu.credits.SetActive(false);
        Button("CreditsButton", pauseMenu.menu.transform, "Credits", () => pauseMenu.credits.SetActive(true));
        // The toggle's label is a Text on the same object, so Host can click it as "Shadows".
        // Every value change calls ToggleShadows, whatever the new value is.
        var shadowsToggle = Ui("ShadowsToggle", pauseMenu.menu.transform, "Shadows");
        var toggle = shadowsToggle.AddComponent<Toggle>();
        var shadows = shadowsToggle.AddComponent<PerformanceToggleBehaviour>();
        shadows.light = sun;
        toggle.onValueChanged.AddListener(on => shadows.ToggleShadows());
        pauseMenu.menu.SetActive(false);

        Ui("ConfirmDialogue", hud, "Are you sure?").AddComponent<ConfirmDialogueBehaviour>();
        var dictionary = Ui("DictionaryMenu", hud).AddComponent<DictionaryMenuBehaviour>();
        dictionary.dictionary = Ui("Dictionary", dictionary.transform);
        Ui("SaveGameMenu", hud).AddComponent<SaveGameMenuBehaviour>();
        var signs = Make("Signs").AddComponent<SignsBehaviour>();
        signs.signsParent = Make("SignCollection", signs.transform).transform;
        signs.signPrefabs.Add(signPrefab);
        // The button is made without a listener because ToggleNativeScript is added to it
        // afterwards and only then can be wired.
        var nativeScript = Button("NativeScriptToggle", hud, "Script", null).gameObject.AddComponent<ToggleNativeScript>();
        nativeScript.GetComponent<Button>().onClick.AddListener(nativeScript.Toggle);

        var variation = Make("PlaythroughVariation");
        variation.AddComponent<PlaythroughVariationBehaviour>();
        // The first-playthrough text starts shown and the later-playthrough text starts hidden.
        Ui("FirstPlaythrough", variation.transform, "A stranger arrives in the city.");
        Ui("Subsequent", variation.transform, "The city remembers you.").SetActive(false);
    }

    static void ChooseLanguageScene()
    {
        var canvas = Ui("LanguageCanvas", null);
        var menu = Make("ChooseLanguage").AddComponent<ChooseLanguageSceneBehaviour>();
        menu.canvas = canvas;
        // Prefabs for the language list are built through Engine.Asset. The language button prefab
        // is stored inactive with an empty label.
        menu.languageButtonPrefab = Engine.Asset(() =>
        {
            var b = Button("LanguageButton", null, string.Empty, null).gameObject;
            b.AddComponent<Image>();
            b.AddComponent<PopVisible>();
            b.SetActive(false);
            return b;
        });
        menu.languageButtonParent = Engine.Asset(() => Ui("LanguageColumn", null));
        menu.officialText = Engine.Asset(() => Ui("OfficialHeading", null, "Official"));
        menu.unofficialText = Engine.Asset(() => Ui("UnofficialHeading", null, "Unofficial"));

        Ui("ISpeak", canvas.transform, "I speak");
        menu.toEnglishparent = Ui("NativeLanguages", canvas.transform);
        menu.toEnglishparent.AddComponent<HorizontalLayoutGroup>();
        menu.wantToLearnText = Tmp("WantToLearn", canvas.transform, "I want to learn");
        // The details panel holds the details Text in a child object and starts hidden.
        var details = Ui("LanguageDetails", canvas.transform);
        details.AddComponent<PopVisible>();
        menu.languageDetails = Ui("Details", details.transform).AddComponent<Text>();
        details.SetActive(false);
    }

    static void ConceptScene()
    {
        var canvas = Ui("ConceptCanvas", null);
        var concept = Make("Conversation").AddComponent<ConceptSceneBehaviour>();
        // The conversation's CanvasScaler sits on the canvas, and everything else goes under the
        // UI child.
        concept.canvasScaler = canvas.AddComponent<CanvasScaler>();
        concept.uiParent = Ui("UI", canvas.transform);
        var ui = concept.uiParent.transform;
        // The sentence text is a child of SpeechBubble, not the bubble itself.
        concept.speechBubble = Tmp("Sentence", Ui("SpeechBubble", ui).transform, string.Empty);
        concept.speakerButton = Button("Speaker", ui, "Listen", concept.PlayAudioRecordingAgain).gameObject;
        concept.speakerButton.SetActive(false);
        // With a null label the swap button gets no Text child. Its TextMeshPro label starts
        // empty, so Host's Label returns "" and the button is clicked by the name SwapScript.
        concept.swapScriptButton = Button("SwapScript", ui, null, concept.SwapScripts).gameObject;
        Tmp("ScriptLabel", concept.swapScriptButton.transform, string.Empty);
        concept.swapScriptButton.SetActive(false);
        concept.wordToLearnText = Ui("WordToLearn", ui).AddComponent<Text>();
        concept.livesParent = Ui("Lives", ui);
        // Two heart images make up the lives display.
        for (int i = 0; i < 2; i++)
            Ui("Heart", concept.livesParent.transform).AddComponent<Image>();

        concept.conceptParent = Ui("ConceptGame", ui);
        concept.conceptImages = new System.Collections.Generic.List<Image>();
        // Three pictures, Picture1 to Picture3, each with PopVisible and an Image kept in
        // conceptImages in order.
        for (int i = 1; i <= 3; i++)
        {
            var picture = Ui("Picture" + i, concept.conceptParent.transform);
            picture.AddComponent<PopVisible>();
            concept.conceptImages.Add(picture.AddComponent<Image>());
        }
        var answerPanel = Ui("AnswerPanel", concept.conceptParent.transform);
        answerPanel.AddComponent<PopVisible>();
        // The answer InputField is what Host's type command writes into once it has focus.
        concept.inputField = Ui("Answer", answerPanel.transform).AddComponent<InputField>();
        concept.helpButton = Button("Help", concept.conceptParent.transform, "Help", concept.Help);
        concept.helpButton.gameObject.AddComponent<PopVisible>();
        concept.helpExplanation = Ui("HelpExplanation", concept.conceptParent.transform, "Help shows one more picture and costs a heart.");
        // The concept game starts hidden, as do the choose-word game, the continue button, the
        // answer UI and the purple hint below.
        concept.conceptParent.SetActive(false);

        concept.selectWordParent = Ui("ChooseWordGame", ui);
        concept.selectWordExplanation = Ui("ChooseWordPrompt", concept.selectWordParent.transform).AddComponent<Text>();
        var choices = Ui("ButtonParent", concept.selectWordParent.transform);
        for (int i = 1; i <= 3; i++)
        {
            // Choice buttons get empty labels and no listeners here, so they are clicked by the
            // names Choice1 to Choice3.
            var choice = Button("Choice" + i, choices.transform, string.Empty, null).gameObject;
            choice.AddComponent<Image>();
            choice.AddComponent<PopVisible>();
        }
        concept.selectWordParent.SetActive(false);

        concept.continueButton = Button("ContinueButton", ui, "Continue", concept.Continue).gameObject;
        concept.continueButton.SetActive(false);

        concept.answerQuestionUIParent = Ui("AnswerQuestion", ui);
        concept.playerSpeechBubble = Tmp("PlayerSpeech", concept.answerQuestionUIParent.transform, string.Empty);
        // Both answer buttons call methods on the conversation script.
        Button("ToggleAnswer", concept.answerQuestionUIParent.transform, "Other answer", concept.ToggleAnswerText);
        Button("AnswerButton", concept.answerQuestionUIParent.transform, "Answer", concept.AnswerQuestion);
        concept.answerQuestionUIParent.SetActive(false);

        var purpleHint = Ui("PurpleHint", ui);
        concept.purpleWordTutorialText = Tmp("PurpleHintText", purpleHint.transform, "Purple words are words you already know.");
        purpleHint.SetActive(false);
    }

    static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        // With worldPositionStays false and a null parent, the object becomes a root. The position
        // is then local to the parent, and world for a root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A UI element, with a Text when a text is given.</summary>
    static GameObject Ui(string name, Transform parent, string text = null)
    {
        // UI objects get a RectTransform from creation. They are not moved, so they keep the
        // default position.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        if (text != null)
            go.AddComponent<Text>().text = text;
        return go;
    }

    static TextMeshProUGUI Tmp(string name, Transform parent, string text)
    {
        var tmp = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    static Button Button(string name, Transform parent, string label, UnityAction onClick)
    {
        var button = Ui(name, parent).AddComponent<Button>();
        // The label is a child named "Label" with a Text, which Host's Label reads through
        // GetComponentInChildren.
        if (label != null)
            Ui("Label", button.transform, label);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static void Listen(EventTrigger trigger, EventTriggerType type, UnityAction action)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        // Wraps the parameterless action so it fits the trigger's callback, ignoring the event
        // data.
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }

    static BoxCollider Box(GameObject go, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        // Raising the centre by half the height makes the box rest on the object's origin; a size
        // of height 2 gives centre y 1.
        box.center = new Vector3(0, size.y / 2, 0);
        return box;
    }

    /// <summary>Walkable ground whose top is at the position's height.</summary>
    static void Ground(string name, Vector3 top, float width)
    {
        // The object is placed one unit below the given top and its 1-tall box rises back to it.
        // Street at y 0 therefore has its box from -1 to 0.
        Box(Make(name, null, top - new Vector3(0, 1, 0)), new Vector3(width, 1, width));
    }

    static NPCDialogue Character(string name, Vector3 position)
    {
        var go = Make(name, null, position);
        // Characters are tagged NPC, with a capsule centred one unit up and a talk marker that
        // stays hidden until AssignDialogueBehaviour finds lines for them.
        go.tag = "NPC";
        go.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        var npc = go.AddComponent<NPCDialogue>();
        npc.ui = Make("TalkMarker", go.transform, new Vector3(0, 2.5f, 0));
        npc.ui.SetActive(false);
        // The character's single spot is a root object 4 units off in x and z.
        npc.positions.Add(Make(name + "Spot", null, position + new Vector3(4, 0, 4)).transform);
        return npc;
    }

    static GameObject Creature(string name)
    {
        return Engine.Asset(() =>
        {
            var go = Make(name);
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<AudioSource>();
            var creature = go.AddComponent<NPCMovement>();
            Make("Body", go.transform).AddComponent<Animator>();
            // The thought bubble is tagged, clickable through its BoxCollider and hidden. Each
            // accessory below is a hidden child that the creature script can turn on.
            creature.thoughtBubble = Make("ThoughtBubble", go.transform, new Vector3(0, 2.5f, 0));
            creature.thoughtBubble.tag = "ThoughtBubble";
            creature.thoughtBubble.AddComponent<BoxCollider>();
            creature.thoughtBubble.AddComponent<WalkingNPCBubbleBehaviour>();
            Tmp("Thought", creature.thoughtBubble.transform, string.Empty);
            creature.thoughtBubble.SetActive(false);
            foreach (string accessory in new[] { "Hat", "Scarf" })
            {
                var worn = Make(accessory, go.transform);
                worn.SetActive(false);
                creature.accessories.Add(worn);
            }
            return go;
        });
    }

    /// <summary>An object of the city that names itself when clicked.</summary>
    static PopUpBehaviour Thing(string name, Vector3 position)
    {
        var go = Make(name, null, position);
        Box(go, new Vector3(1.5f, 1, 1));
        go.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(name + " paint") };
        return go.AddComponent<PopUpBehaviour>();
    }

    static AudioClip Clip(string name)
    {
        // A named, zero-length, mono, 44100 Hz clip that does not stream. Only its name is used
        // here, for lookups by name.
        return AudioClip.Create(name, 0, 1, 44100, false);
    }
}
