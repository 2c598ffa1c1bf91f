/*
 * Builds and runs the language menu: a row of native-language buttons from the ToEnglish
 * resources, then a second later the target-language buttons from the Locales resources, with
 * official languages in one panel and the rest in columns of up to five. Choosing a native
 * language other than English removes the target buttons and leaves a single button for learning
 * English. Choosing a language, or starting with a save that already holds one, goes through
 * SelectLanguage. It sets the localization path and locale and drops dialogue lines that have no
 * translation. It then sets fonts, alphabets and word separators, initializes the scene systems
 * and saves. The parents list and officialParent hold the created panels so that a change of
 * native language can destroy them before rebuilding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArabicSupport;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChooseLanguageSceneBehaviour : MonoBehaviour
{
    public GameObject languageButtonPrefab;
    public GameObject languageButtonParent;
    /// <summary>
    /// Panel for official-language buttons, kept out of parents so SetNativeLanguage destroys it
    /// separately.
    /// </summary>
    private GameObject officialParent;
    public GameObject canvas;
    public static ChooseLanguageSceneBehaviour instance;
    public Text languageDetails;
    public GameObject toEnglishparent;
    public TextMeshProUGUI wantToLearnText;
    public GameObject officialText;
    public GameObject unofficialText;
    private PopVisible languageDetailsPopVisible;
    /// <summary>
    /// A new column panel starts whenever the count of non-official buttons is a multiple of this,
    /// so counts 0, 5 and 10 each open one.
    /// </summary>
    int maxLanguagesPerColumn = 5;

    /// <summary>
    /// Column panels from CreateButtons, plus the learn-English button in the non-English native
    /// path; SetNativeLanguage destroys everything here.
    /// </summary>
    List<Transform> parents = new List<Transform>();
    /// <summary>
    /// Native-language button images, so selecting one can reset the others to white before tinting
    /// it.
    /// </summary>
    List<Image> nativeLanguagaImages = new List<Image>();

    void Awake()
    {
        // Set in Awake so other objects can reach the menu from their own Start.
        instance = this;
    }

    void Start()
    {
        // The player is frozen until SelectLanguage re-enables movement or starts the stand-up.
        if (PlayerMovement.instance != null)
        {
            PlayerMovement.instance.canMove = false;
        }

        // A save with a chosen language skips the menu and reapplies the stored choice and
        // direction; the popup and buttons are then never built.
        if (PlayerManager.instance != null && !String.IsNullOrEmpty(PlayerManager.instance.saveGameInfo.chosenLanguage))
        {
            SelectLanguage(PlayerManager.instance.saveGameInfo.chosenLanguage, PlayerManager.instance.saveGameInfo.learningEnglish);
            return;
        }

        // ShowLanguageContent and HideLanguageContent use this PopVisible, found on the parent of
        // languageDetails.
        languageDetailsPopVisible = languageDetails.transform.parent.GetComponent<PopVisible>();

        AddToEnglishLanguageButtons();

        // Target-language buttons appear one second after the native row.
        LeanTween.delayedCall(1f, () =>
        {
            CreateButtons();
        });
    }

    public void CreateButtons()
    {
        // Each asset under Locales becomes a button; its name is the language key and, with the
        // first letter capitalized, the label.
        var locales = Resources.LoadAll("Locales/");
        int localesAmount = locales.Length;
        GameObject parent = null;
        officialParent = null;

        int columnCount = 0;
        int amount = 0;

        parents.Clear();

        // The official panel sits at a fixed anchored position and begins with its header text.
        officialParent = Instantiate(languageButtonParent, transform.position, Quaternion.identity, canvas.transform);
        RectTransform rt = officialParent.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector3(-345, 50);
        var t = Instantiate(officialText, transform.position, Quaternion.identity, officialParent.transform);

        GameObject unofficialT = null;

        foreach (UnityEngine.Object locale in locales)
        {
            GameObject b = null;
            String langName = String.Empty;

            // Official languages go into the single official panel and do not advance columnCount.
            if (LocalizationManager.instance.officialLanguages.Contains(locale.name))
            {
                b = Instantiate(languageButtonPrefab, transform.position, Quaternion.identity, officialParent.transform);
                langName = locale.name;
                langName = char.ToUpper(langName[0]) + langName.Substring(1);
                b.GetComponentInChildren<Text>().text = langName;

                var button = b.GetComponent<Button>();
                var val = locale.name;
                // officialLanguage true suppresses hover triggers; showOnMouseOver true makes the
                // click pass learningEnglish false.
                AddListener(button, val, true, true);
            }
            else
            {
                if (columnCount % maxLanguagesPerColumn == 0)
                {
                    parent = Instantiate(languageButtonParent, transform.position, Quaternion.identity, canvas.transform);
                    RectTransform r = parent.GetComponent<RectTransform>();
                    // The first column sits at x -280, later ones at x -90, and each panel drops
                    // 35 units: amount 0, 1, 2 give y 15, -20, -55.
                    if (columnCount == 0)
                    {
                        r.anchoredPosition = new Vector3(-280, 15 - 35 * amount);
                    }
                    else
                    {
                        r.anchoredPosition = new Vector3(-90, 15 - 35 * amount);
                    }
                    parents.Add(parent.transform);
                    amount++;

                    // Only the first column gets the unofficial header, so it holds one more child
                    // than its buttons.
                    if(columnCount == 0) {
                        unofficialT = Instantiate(unofficialText, transform.position, Quaternion.identity, parent.transform);
                    }
                }

                b = Instantiate(languageButtonPrefab, transform.position, Quaternion.identity, parent.transform);
                langName = locale.name;
                langName = char.ToUpper(langName[0]) + langName.Substring(1);
                b.GetComponentInChildren<Text>().text = langName;

                var button = b.GetComponent<Button>();
                var val = locale.name;
                AddListener(button, val, true);
                columnCount++;
            }

            var pop = b.GetComponent<PopVisible>();

            // Locales with ten or more counted entries pop in sooner, at 1 s instead of 1.5 s, and
            // get a pale yellow tint.
            if (WordCount(langName) >= 10)
            {
                pop.startDelay = 1f;
                b.GetComponent<Image>().color = new Color(1f, 1f, 0.8f, 1f);
            }
            else
            {
                pop.startDelay = 1.5f;
            }

            pop.gameObject.SetActive(true);
        }

        // Pads the last column with transparent buttons up to the first column's child count. For
        // example, a header plus five buttons is 6, and two buttons in the last column add 4 clear
        // ones.
        int first = parents[parents.Count - 1].childCount;
        int second = parents[0].childCount;
        int dif = second - first;

        if (dif > 0)
        {
            for (int i = 0; i < dif; i++)
            {
                var ba = Instantiate(languageButtonPrefab, transform.position, Quaternion.identity, parents[parents.Count - 1]);
                ba.GetComponent<Image>().color = Color.clear;
                ba.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Builds the native-language row: a fixed English button, tinted as the default selection,
    /// then one button per ToEnglish asset.
    /// </summary>
    private void AddToEnglishLanguageButtons()
    {
        RectTransform rt = toEnglishparent.GetComponent<RectTransform>();
        var locales = Resources.LoadAll("ToEnglish/");

        var englishButton = Instantiate(languageButtonPrefab, transform.position, Quaternion.identity, toEnglishparent.transform);
        string langName = "English";
        englishButton.transform.parent = toEnglishparent.transform;
        englishButton.SetActive(true);
        englishButton.GetComponentInChildren<Text>().text = langName;
        var eImage = englishButton.GetComponent<Image>();
        eImage.color = new Color(1f, 1f, 0.8f, 1f);

        nativeLanguagaImages.Add(eImage);

        englishButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            SetNativeLanguage(eImage, langName);
        });

        foreach (UnityEngine.Object locale in locales)
        {
            // PlusConversion assets are variants that SelectLanguage loads when learning English,
            // not languages of their own.
            if (locale.name.Contains("PlusConversion"))
            {
                continue;
            }

            var button = Instantiate(languageButtonPrefab, transform.position, Quaternion.identity, toEnglishparent.transform);
            string langName2 = locale.name;

            langName2 = char.ToUpper(langName2[0]) + langName2.Substring(1);
            button.GetComponentInChildren<Text>().text = langName2;
            button.SetActive(true);

            // This one name is hidden; its label was already set, so ArabicFixer.Fix changes only
            // the name passed to SetNativeLanguage.
            if (locale.name.Equals("العَرَبِيَّة\u200E"))
            {
                Debug.Log("?");
                langName2 = ArabicFixer.Fix(langName2);

                button.SetActive(false);
            }

            var im = button.GetComponent<Image>();
            nativeLanguagaImages.Add(im);

            // langName2 and im are declared inside the loop, so each closure captures its own
            // button's name and image.
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                SetNativeLanguage(im, langName2);
            });
        }

        // The layout group arranges the children once and is then disabled, which freezes their
        // positions.
        LeanTween.delayedCall(0.1f, () =>
        {
            toEnglishparent.GetComponent<HorizontalLayoutGroup>().enabled = false;
        });
    }

    /// <summary>
    /// A click calls SelectLanguage with learningEnglish equal to !showOnMouseOver, so the
    /// learn-English button passes false here. Hover entries are added only for non-official target
    /// buttons.
    /// </summary>
    void AddListener(Button b, String value, bool showOnMouseOver = true, bool officialLanguage = false)
    {
        b.onClick.AddListener(() => SelectLanguage(value, !showOnMouseOver));

        if (showOnMouseOver && !officialLanguage)
        {
            var trigger = b.gameObject.AddComponent<EventTrigger>();
            var pointerEnter = new EventTrigger.Entry();
            pointerEnter.eventID = EventTriggerType.PointerEnter;
            pointerEnter.callback.AddListener((eventData) => ShowLanguageContent(value));
            trigger.triggers.Add(pointerEnter);


            var pointerExit = new EventTrigger.Entry();
            pointerExit.eventID = EventTriggerType.PointerExit;
            pointerExit.callback.AddListener((eventData) => HideLanguageContent());
            trigger.triggers.Add(pointerExit);
        }
    }

    /// <summary>
    /// Reloads every Locales asset and, for the one whose name equals the lowercased input, splits
    /// its text on a quote-comma pair. It counts the pieces that contain no '.', '!' or '?'. For
    /// example, "a":"dog","b":"Run!","c":"cat" splits into three pieces, and the one with '!' is
    /// skipped, giving 2. An unmatched name returns 0.
    /// </summary>
    int WordCount(String lang)
    {
        lang = lang.ToLower();
        var locales = Resources.LoadAll("Locales/");
        int count = 0;
        foreach (UnityEngine.Object locale in locales)
        {
            if (locale.name == lang)
            {
                string[] entries = locale.ToString().Split(new string[] { "\"," }, StringSplitOptions.None);
                foreach (string s in entries)
                {
                    if (!s.Contains(".") && !s.Contains("!") && !s.Contains("?"))
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    public void ShowLanguageContent(String lang)
    {
        int count = WordCount(lang);

        // Capitalizes the first letter for display only; WordCount above gets the raw name.
        lang = char.ToUpper(lang[0]) + lang.Substring(1);

        languageDetails.text = lang + " currently has " + count + " translated sentences.";
        languageDetails.transform.parent.gameObject.SetActive(true);
        languageDetailsPopVisible.Pop();
    }

    public void HideLanguageContent()
    {
        languageDetailsPopVisible.popHide();
    }

    /// <summary>
    /// Tints the clicked native button, removes the target buttons, then either rebuilds the normal
    /// target menu for English or shows a learn-English button for any other native language.
    /// </summary>
    private void SetNativeLanguage(Image thisImage, string langName)
    {
        foreach (Image im in nativeLanguagaImages)
        {
            im.color = Color.white;
        }

        thisImage.color = new Color(1f, 1f, 0.8f, 1f);

        // DestroyImmediate removes the panels at once, before CreateButtons adds new ones in the
        // same frame.
        foreach (Transform parent in parents)
        {
            DestroyImmediate(parent.gameObject);
        }
        parents.Clear();


        // Reset on every selection before the prompt text and font change.
        wantToLearnText.isRightToLeftText = false;
        if (langName == "English")
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.latinFont;
            wantToLearnText.font = DialogueManager.instance.latinFont;
            wantToLearnText.text = "I want to learn";
            if (officialParent != null)
                Destroy(officialParent.gameObject);
            CreateButtons();
        }
        else
        {
            if (officialParent != null)
                Destroy(officialParent.gameObject);
            // The ToEnglish path with the native language as locale lets Translate give the word
            // English in the native language.
            Mgl.I18n.SetPath("ToEnglish/");
            Debug.Log(langName);

            LocalizationManager.instance.SetLanguage(langName.ToLower());
            wantToLearnText.text = "I want to learn";
            LocalizationManager.instance.UpdateText(wantToLearnText);



            // This single button replaces the columns and goes into parents, so a later native
            // change destroys it too.
            var englishButton = Instantiate(languageButtonPrefab, transform.position, Quaternion.identity, canvas.transform);
            parents.Add(englishButton.transform);
            string langName2 = LocalizationManager.instance.Translate("English", true);

            // Picks the prompt font by the exact native-language name; any unlisted name uses the
            // latin font.
            if (langName.ToLower().Equals("ру́сский язы́к"))
            {
                DialogueManager.instance.currentNativeFont = DialogueManager.instance.cyrillicFont;
            }
            else if (langName.ToLower().Equals("ﺖﻴﺑﺮﻌﻟا"))
            {
                DialogueManager.instance.currentNativeFont = DialogueManager.instance.arabicFont;
            }
            else if (langName.ToLower().Equals("日本語"))
            {
                DialogueManager.instance.currentNativeFont = DialogueManager.instance.japaneseFont;
            }
            else if (langName.ToLower().Equals("普通话"))
            {
                DialogueManager.instance.currentNativeFont = DialogueManager.instance.chineseFont;
            }
            else
            {
                DialogueManager.instance.currentNativeFont = DialogueManager.instance.latinFont;
            }

            wantToLearnText.font = DialogueManager.instance.currentNativeFont;
            Debug.Log(wantToLearnText.font);
            // When the translated label equals this string, both the prompt and the label are
            // passed through ArabicFixer.Fix.
            if (langName2.Equals("الإنجليزية"))
            {
                wantToLearnText.text = ArabicFixer.Fix(wantToLearnText.text);
                langName2 = ArabicFixer.Fix(langName2);
            }
            englishButton.GetComponentInChildren<Text>().text = langName2;

            var button = englishButton.GetComponent<Button>();

            var val = langName.ToLower();
            // showOnMouseOver false makes the click call SelectLanguage with the lowercased native
            // name and learningEnglish true, and adds no hover entries.
            AddListener(button, val, false);

            englishButton.name = "LearnEnglish";
            englishButton.SetActive(true);
            englishButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Applies a chosen language. It sets the resource path, records the choice and filters
    /// dialogue. Then it sets fonts and separators, initializes the scene systems, and finally
    /// saves and runs the playthrough variations.
    /// </summary>
    public void SelectLanguage(String lang, bool learningEnglish = false)
    {
        if (learningEnglish)
        {
            Mgl.I18n.SetPath("ToEnglish/");
            PlayerManager.instance.saveGameInfo.learningEnglish = true;
        }
        else
        {
            Mgl.I18n.SetPath("Locales/");
        }

        // A first-ever choice plays a click, logs analytics, stands the player up and dismisses
        // the fader after 1 s. A reloaded choice dismisses at once and restores movement after 0.1
        // s.
        var nullPreviousLanguage = false;
        if (String.IsNullOrEmpty(PlayerManager.instance.saveGameInfo.chosenLanguage))
        {
            nullPreviousLanguage = true;

            AudioManagerBehaviour.instance.PlayUiSound("click");
            AnalyticsManager.instance.LogEvent("Language: " + lang);
            PlayerMovement.instance.StandUp();
            LeanTween.delayedCall(1f, () =>
            {
                SceneFaderBehaviour.instance.Dismiss();
            });
        }
        else
        {
            SceneFaderBehaviour.instance.Dismiss();
            LeanTween.delayedCall(0.1f, () =>
            {
                PlayerMovement.instance.canMove = true;
            });

        }

        // Written before SaveGame at the end, and checked by Start on the next load.
        PlayerManager.instance.saveGameInfo.chosenLanguage = lang;

        SpectatorModeBehaviour.instance.enabled = false;
        PauseMenuBehaviour.instance.gameObject.SetActive(true);
        DictionaryMenuBehaviour.instance.gameObject.SetActive(true);

        // Uses the conversion locale to rewrite each dialogue key into its translation before
        // SetLanguage switches locale. For example, "npc: greet (x)" gives parts[1] " greet (x)"
        // and the key "greet".
        if (learningEnglish && Resources.Load("ToEnglish/" + lang + "PlusConversion") != null)
        {
            Mgl.I18n.SetLocale(lang + "PlusConversion");
            for (int i = 0; i < DialogueManager.instance.dialogueStrings.Count; i++)
            {
                var parts = DialogueManager.instance.dialogueStrings[i].Split(new char[] { ':' });
                var tempKey = parts[1].Split(new char[] { '(' })[0].Trim();
                DialogueManager.instance.dialogueStrings[i] = DialogueManager.instance.dialogueStrings[i].Replace(tempKey, LocalizationManager.instance.Translate(tempKey, false));
            }
        }

        LocalizationManager.instance.SetLanguage(lang);

        // Lines are collected first and removed afterward, because a List cannot change during its
        // own foreach.
        List<string> invalids = new List<string>();
        foreach (string s in DialogueManager.instance.dialogueStrings)
        {
            var parts = s.Split(new char[] { ':' });
            // Drops each dialogue line whose key has no translation in the now-active language.
            if (!LocalizationManager.instance.HasTranslation(parts[1].Split(new char[] { '(' })[0].Trim(), true))
            {
                invalids.Add(s);
            }
        }

        foreach (string i in invalids)
        {
            DialogueManager.instance.dialogueStrings.Remove(i);
        }

        // Scene and dialogue assignment run after filtering, so they only see lines that have
        // translations.
        BaseSceneBehaviour.instance.CityScene();
        if (NPCMovementManager.instance != null)
        {
            NPCMovementManager.instance.AssignDialogue();
        }

        AssignDialogueBehaviour.instance.Init(true);

        PopUpObject.instance.CreateOutlineMaterials();

        bool shouldDisplayNativeScriptButton = false;

        // Matches lowercased English language names to set font, alphabet and the native-script
        // toggle. Russian and Tlingit drop apostrophe and hyphen from the separators, and Arabic
        // and Persian drop the apostrophe.
        if (lang.ToLower().Equals("russian"))
        {
            DialogueManager.sepperators = DialogueManager.sepperators.Except(new char[] { '\'' }).ToArray();
            DialogueManager.sepperators = DialogueManager.sepperators.Except(new char[] { '-' }).ToArray();
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.cyrillicFont;
            DialogueManager.instance.currentABC = DialogueManager.instance.cyrillicABC;
            shouldDisplayNativeScriptButton = true;

        }
        else if (lang.ToLower().Equals("chinese"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.chineseFont;
            DialogueManager.instance.currentABC = DialogueManager.instance.chineseABC;

            shouldDisplayNativeScriptButton = true;

        }
        else if (lang.ToLower().Equals("greek"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.greekFont;
            DialogueManager.instance.currentABC = DialogueManager.instance.greekABC;

            shouldDisplayNativeScriptButton = true;
        }
        else if (lang.ToLower().Equals("japanese"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.japaneseFont;
            DialogueManager.instance.currentABC = DialogueManager.instance.japaneseABC;

            shouldDisplayNativeScriptButton = true;
        }
        else if (lang.ToLower().Equals("arabic") || lang.ToLower().Equals("persian"))
        {
            DialogueManager.sepperators = DialogueManager.sepperators.Except(new char[] { '\'' }).ToArray();
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.arabicFont;
            DialogueManager.instance.currentABC = DialogueManager.instance.arabicABC;

            shouldDisplayNativeScriptButton = true;
        }
        else if (lang.ToLower().Equals("macedonian"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.cyrillicFont;
            DialogueManager.instance.currentABC = DialogueManager.instance.cyrillicABC;
            shouldDisplayNativeScriptButton = true;
        }
        else if (lang.ToLower().Equals("tlingit"))
        {
            DialogueManager.sepperators = DialogueManager.sepperators.Except(new char[] { '\'' }).ToArray();
            DialogueManager.sepperators = DialogueManager.sepperators.Except(new char[] { '-' }).ToArray();
        }

        // These native names come from the learn-English button, which passes the lowercased
        // native name; only the font changes.
        if (lang.ToLower().Equals("ру́сский язы́к"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.cyrillicFont;
        }
        else if (lang.ToLower().Equals("ﺖﻴﺑﺮﻌﻟا"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.arabicFont;
        }
        else if (lang.ToLower().Equals("日本語"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.japaneseFont;
        }
        else if (lang.ToLower().Equals("普通话"))
        {
            DialogueManager.instance.currentNativeFont = DialogueManager.instance.chineseFont;
        }

        // The native-script toggle is shown only to learners of those languages, not to English
        // learners.
        if (shouldDisplayNativeScriptButton && !learningEnglish)
        {
            ToggleNativeScript.instance.gameObject.SetActive(true);
        }

        VoiceRecordingsManager.instance.Init(learningEnglish);


        // English learners lose the apostrophe as a separator, except for the one native name
        // tested here.
        if (learningEnglish && !lang.ToLower().Equals("ру́сский язы́к"))
        {
            DialogueManager.sepperators = DialogueManager.sepperators.Except(new char[] { '\'' }).ToArray();
        }

        // These initializers run after the language, fonts and separators are final.
        ConceptDictionary.InitSelectableWords(learningEnglish);

        GateProgressBehaviour.instance.UpdateWordCount();

        SignsBehaviour.instance.Init();

        GuideBehaviour.instance.Init();

        // First choice only: counts a new save, places the camera at a fixed pose, disables its
        // behaviour and tweens it over 6 s to the start view.
        if (nullPreviousLanguage)
        {
            PlayerManager.instance.numberOfSaveGames++;
            CameraBehaviour.instance.transform.position = new Vector3(1.7f, 3.8f, 7.8f);
            CameraBehaviour.instance.transform.eulerAngles = new Vector3(45f, -132f, 0f);
            CameraBehaviour.instance.enabled = false;
            LeanTween.rotate(CameraBehaviour.instance.gameObject, new Vector3(45f, .0f, .0f), 6f);
            LeanTween.move(CameraBehaviour.instance.gameObject, new Vector3(-.66f, 3.8f, 2.5f), 6f);
        }

        // Saves once all choices are applied, then each playthrough variation initializes against
        // the new state.
        PlayerManager.instance.SaveGame(false);

        foreach (PlaythroughVariationBehaviour p in PlayerManager.instance.playthroughVariations)
        {
            p.Init();
        }
    }
}
