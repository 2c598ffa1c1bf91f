/*
 * Loads an Ink story from a JSON text asset and renders its lines into a TextMeshPro speech
 * bubble, with markup that depends on the language. Awake and GoToKnot refill dialogueStrings by
 * continuing the story. TypeText runs as a coroutine and does the rendering: it sizes the bubble,
 * may play a voice clip pitched by ChangePitch, and types the line one character at a time. It
 * then replaces that text with a final version in which wordToLearn is red and known vocabulary is
 * wrapped in coloured link tags. Word matching relies on the player's saved vocabulary lists,
 * ConceptDictionary synonyms and the separator arrays. AudioRecording picks a voice clip for a
 * character by comparing clip names with a phrase.
 */
using Ink.Runtime;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;
using System.Linq;
using System.Linq.Expressions;
using ArabicSupport;
using System.Text.RegularExpressions;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Compiled Ink story JSON. Awake reads its text, so a null asset throws there.
    /// </summary>
    [SerializeField]
    private TextAsset inkJsonAsset;
    
    /// <summary>
    /// Ink runtime that GoToKnot resets and redirects and UpdateText reads lines from.
    /// </summary>
    internal Story story;
    /// <summary>
    /// Cleared and refilled on each UpdateText call, holding lines in story order.
    /// </summary>
    public List<string> dialogueStrings = new List<string>();
    
    /// <summary>
    /// Points at whichever DialogueManager last ran Awake.
    /// </summary>
    public static DialogueManager instance;
    
    /// <summary>
    /// Set at the start of TypeText and cleared only at its last step, so it stays true through all
    /// the typing delays.
    /// </summary>
    internal bool busyTyping;
    
    public TMP_FontAsset currentNativeFont;
    public TMP_FontAsset cyrillicFont;
    public TMP_FontAsset chineseFont;
    public TMP_FontAsset japaneseFont;
    public TMP_FontAsset koreanFont;
    public TMP_FontAsset latinFont;
    public TMP_FontAsset greekFont;
    public TMP_FontAsset arabicFont;

    internal string currentABC;
    internal string cyrillicABC = "БГД";
    internal string chineseABC = "汉字";
    internal string greekABC = "αβγ";
    internal string japaneseABC = "漢字";
    internal string koreanABC = "通";
    internal string arabicABC = "ا ب ت";

    public static List<string> rightToLeftLanguages = new List<string> { "arabic" , "hebrew", "persian" };

    /// <summary>
    /// Seconds between typed characters, before TypeText scales it by the measured frame rate.
    /// </summary>
    private float typingSpeed = 0.02f;
    
    /// <summary>
    /// When set, TypeText plays this clip instead of the generic talk sound.
    /// </summary>
    internal AudioClip currentAudioRecording = null;

    /// <summary>
    /// Unlike sepperatorsWordForWord, this set also splits on the apostrophe and the full-width
    /// comma. TypeText pairs the two splits by index, so word i of each must refer to the same
    /// word.
    /// </summary>
    public static char[] sepperators = { ' ', '-', '*', ',', '_', '、', '_', '\'', '。', '\u3000', '_', '，' };
    public static char[] sepperatorsWordForWord = { ' ', '-', '*', ',', '_', '、', '_', '。', '\u3000' };
    /// <summary>
    /// Lets AudioRecording split a clip name once, at its first space.
    /// </summary>
    private static char[] SpaceCharArray = new char[] { ' ' };
    /// <summary>
    /// Lower-case character names that ChangePitch treats as male voices.
    /// </summary>
    internal List<string> maleCharacters = new List<string> { "rabbit", "crocodile", "oldman", "donkey", "lion", "painter", "lonelyboy", "mantismale" };
    void Awake ()
    {
        // instance is assigned before the story is built, and UpdateText runs at once, so the
        // lines are ready as soon as the object wakes.
        instance = this;

        story = new Story (inkJsonAsset.text);
        UpdateText ();
    }
    
    public void GoToKnot (string knot)
    {
        // Resetting first means the knot's lines are not mixed with state or output left from an
        // earlier position.
        story.ResetState ();
        story.ChoosePathString (knot);
        UpdateText ();
    }

    /// <summary>
    /// Each Continue call returns the next line from the current position. The list always starts
    /// empty, even when the story cannot continue.
    /// </summary>
    public void UpdateText ()
    {
        dialogueStrings.Clear ();
        // levelCount is reset on every reload, but only when an AnalyticsManager exists.
        if (AnalyticsManager.instance != null)
            AnalyticsManager.instance.levelCount = 0;
        // This pulls at most 500 lines from the Ink story's current position, so a story with more
        // lines is cut off there.
        for (int i = 0; i < 500; i++)
        {
            // Once canContinue is false (a choice or the end is reached), the remaining iterations
            // add nothing.
            if (story.canContinue)
            {
                string text = story.Continue ();

                dialogueStrings.Add (text);
            }
        }
        
    }

    /// <summary>
    /// dialogue is the line to show, and wordForWordDialogue is an optional gloss split into words
    /// that line up with it. wordToLearn is painted red, and instant skips the typing pass. On
    /// every path speechBubble.text ends as the fully marked-up dialogue.
    /// </summary>
    public IEnumerator TypeText (string dialogue, string wordForWordDialogue, TextMeshProUGUI speechBubble, string wordToLearn = null, bool instant = false)
    {
        
        

        busyTyping = true;
        speechBubble.text = string.Empty;

        var parentRect = speechBubble.transform.parent.GetComponent<RectTransform>();
        Dictionary<string, string> nativeScriptDic = new Dictionary<string, string>();
        // Each saved entry is split on commas, and its first two fields become key and value. An
        // identical pair is skipped. This map lets a translated word be matched against its
        // native-script spelling.
        foreach (var item in PlayerManager.instance.saveGameInfo.nativeScriptDic)
        {
            if (!nativeScriptDic.Contains(new KeyValuePair<string, string>(item.Split(',')[0], item.Split(',')[1])))
                nativeScriptDic.Add(item.Split(',')[0], item.Split(',')[1]);
        }
        // The bubble starts at 202x22. A line over 27 characters gets width 270, and a shorter
        // non-empty one gets 278. An empty line keeps 202 because the loop does not run.
        parentRect.sizeDelta = new Vector2(202, 22);
        int counter = dialogue.Length;
        float speed = typingSpeed;
        if (counter > 27)
        {
            parentRect.sizeDelta = new Vector2(270, parentRect.rect.height);
        }
        else
        {
            for (int i = 0; i < counter; i++)
            {
                parentRect.sizeDelta = new Vector2(278, parentRect.rect.height);
            }
        }
        // One extra row per full 27 characters. For example, 60 characters gives 2 rows, so the
        // height grows by 48, or by 86.4 with the Japanese native-script factor of 1.8.
        int lines = counter / 27;
        
        float langModifier = 1;
        if (ConceptSceneBehaviour.instance.usingNativeScript && LocalizationManager.instance.GetLanguage().ToLower().StartsWith("japanese"))
            langModifier = 1.8f;
        
        for (int i = 0; i < lines; i++)
        {
            parentRect.sizeDelta = new Vector2(parentRect.rect.width, parentRect.rect.height + (24 * langModifier));
        }
        
        // The voice clip plays only on the typed path. Pitch is set first so the clip starts at
        // the right pitch.
        if (!instant && currentAudioRecording != null)
        {
            ConceptSceneBehaviour.instance.speakerButton.SetActive(true);
            ChangePitch();
            AudioManagerBehaviour.instance.PlayAudioRecording(currentAudioRecording);
        }
           

        // Arabic counts only when native script is shown. Native Arabic and every Tlingit line
        // skip typing and appear at once.
        bool learningArabic = LocalizationManager.instance.GetLanguage().ToLower().StartsWith("arabic");
        if (learningArabic && (!ConceptSceneBehaviour.instance.usingNativeScript) )
        {
            learningArabic = false;
        }
        if (learningArabic)
        {
            instant = true;
        }
        if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("tlingit"))
                instant = true;

        // The body sets instant to true at its end, so this loop runs at most once. It is used as
        // a skippable block.
        while (!instant)
        {
            float frameRate = FrameRateBehaviour.instance.frameRate;
            // Speed is scaled by the actual frame rate against the target. For example, 0.02 / 60
            // * 30 = 0.01 seconds per character.
            speed = speed / Application.targetFrameRate * frameRate;


            int charCount = 0;
            foreach (char letter in dialogue)
            {
                // Markers in the source text are turned into display form while typing: '*' and
                // '_' become tiny text, '+' a space, '$' an apostrophe. The Russian apostrophe,
                // Tlingit '§' and spaces in native Chinese get their own handling.
                if (letter.Equals('*'))
                {
                    speechBubble.text += "<size=1>" + letter + "</size>";
                }
                else if (letter.Equals('+'))
                {
                    speechBubble.text += " ";
                }
                else if (letter.Equals('\'') && LocalizationManager.instance.GetLanguage().ToLower().StartsWith("russian"))
                {
                    speechBubble.text += "<size=1> </size>" + letter + "<size=1> </size>";
                }
                else if (letter.Equals('§') && LocalizationManager.instance.GetLanguage().ToLower().StartsWith("tlingit"))
                {
                    speechBubble.text += ".";
                }
                else if (letter.Equals('_') && !LocalizationManager.instance.GetLanguage().ToLower().StartsWith("french"))
                {
                    speechBubble.text += "<size=1> </size>";
                }
                else if (letter.Equals('$'))
                {
                    speechBubble.text += "'";
                }
                else if (letter.Equals(' ') && ConceptSceneBehaviour.instance.usingNativeScript && LocalizationManager.instance.GetLanguage().ToLower().StartsWith("chinese"))
                    speechBubble.text += "<size=1> </size>";
                else
                {
                    speechBubble.text += letter;
                }
                yield return new WaitForSeconds(speed);
                counter++;

                // Without a recording, one talk sound plays with the first character only.
                if (currentAudioRecording == null && charCount == 0)
                {
                    AudioManagerBehaviour.instance.PlayTalkSound();
                }
                charCount++;
                
                if (instant)
                    break;
            }
            instant = true;
        }
       

        bool hasWordForWordDialogue = !string.IsNullOrEmpty(wordForWordDialogue);
        

        // dialogue and wordToLearn both go through ArabicFixer.Fix, so they stay in the same form
        // for the Contains and Replace checks below.
        if (learningArabic)
        {
            dialogue = ArabicFixer.Fix(dialogue);
            if (!string.IsNullOrEmpty(wordToLearn))
                wordToLearn = ArabicFixer.Fix(wordToLearn);
            speechBubble.lineSpacing = -80;
        }
        else
            speechBubble.lineSpacing = 0;
        // The French markers are turned into their real characters first, so that a word like
        // "aujourd'hui" can match.
        if (wordToLearn != null)
        {
            if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("french"))
            {
                dialogue = dialogue.Replace("$", "'");
                dialogue = dialogue.Replace("_", "-");
            }
            // If the word is not found as given, the capitalised form is tried. For example,
            // "apple" becomes "Apple" when the line starts with it.
            if (!dialogue.Contains(wordToLearn))
            {
                // first letter in UPPERCASE
                string upperCaseVersion = wordToLearn.Substring(0, 1).ToUpper() + wordToLearn.Substring(1, wordToLearn.Length - 1);
                if (dialogue.Contains(upperCaseVersion))
                {
                    wordToLearn = upperCaseVersion;
                }
            }
            // Multi-word items may be stored with '+' between words. For example, "ice+cream" in
            // the line is rewritten to "ice cream" so the next step can find it.
            if (!dialogue.Contains(wordToLearn))
            {
                string cleanedWordToLearn = wordToLearn.Replace(" ", "+");
                if(dialogue.Contains(cleanedWordToLearn))
                {
                    dialogue = dialogue.Replace(cleanedWordToLearn, wordToLearn);
                }
            }
                
            // With a gloss, the word is bold as well unless native script is used. Without a
            // gloss, a plain Replace colours every occurrence, even inside longer words.
            if (hasWordForWordDialogue)
            {
                string bullshit = string.Empty;
                if (ConceptSceneBehaviour.instance.usingNativeScript)
                {
                    bullshit = "<color=#B70000>" + wordToLearn + "</color>";
                }
                else
                {
                    bullshit = "<color=#B70000><b>" + wordToLearn + "</b></color>";
                }
                string pattern = string.Empty;
                if (!ConceptSceneBehaviour.instance.usingNativeScript)
                {
                    // add \b on both sides in Arabic it causes problems
                    if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("russian") && wordToLearn.Contains("\'"))
                    {
                        pattern = string.Format("{0}", Regex.Escape(wordToLearn));
                    } 
                    else
                    {
                        // The \b anchors keep a word from being coloured inside a longer word.
                        // They are left off for native script, and for Russian words that contain
                        // an apostrophe, because \b fails next to those characters.
                        pattern = string.Format(@"\b{0}\b", Regex.Escape(wordToLearn));
                    }
                }
                else
                {
                    pattern = string.Format(@"{0}", Regex.Escape(wordToLearn));
                }

                // Every regex match is replaced, not just the first.
                dialogue = Regex.Replace(dialogue, pattern, bullshit);

                speechBubble.text = dialogue;
            }
            else
            {
                dialogue = dialogue.Replace(wordToLearn, "<color=#B70000>" + wordToLearn + "</color>");
            }

            
        }

        
        if (!string.IsNullOrEmpty(wordForWordDialogue))
        {
            // The gloss and the displayed sentence are split with different separator sets. Their
            // items are then paired by index i.
            List<string> wordForWordList = wordForWordDialogue.Split(sepperatorsWordForWord).ToList();
            string[] originalSentenceString = dialogue.Split(sepperators);

            if (learningArabic)
            {
                // The display words are reversed so their order matches the gloss for
                // right-to-left text. Empty gloss entries are dropped, and punctuation is stripped
                // from each display word.
                Array.Reverse(originalSentenceString);
                wordForWordList.RemoveAll(ConceptSceneBehaviour.IsNullOrEmpty);

                for (int i = 0; i < originalSentenceString.Length; i++)
                {
                    originalSentenceString[i] = RemovePunctuation(originalSentenceString[i]);
                }
                Debug.Log(wordForWordList.Count + "/" + originalSentenceString.Length);
                
                for (int i = 0; i < wordForWordList.Count; i++)
                {
                    Debug.Log(wordForWordList[i] + "/" + originalSentenceString[i] + " index:" + i);
                }
            }
            for (int i = 0; i < wordForWordList.Count; i++)
            {
                string word = wordForWordList[i];
                // Each gloss word is normalised the same way as the vocabulary: French markers
                // become real characters, punctuation is removed and '+' becomes a space.
                if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("french"))
                {
                    word = word.Replace('_', '-');
                    word = word.Replace('$', '\'');
                }
                
                word = RemovePunctuation(word);
                
                word = word.Replace("+", " ");
                string synonym = string.Empty;
                // If the word is a synonym value, its key is taken. If it is also a key, its value
                // overrides that.
                if (ConceptDictionary.synonyms.ContainsValue(word))
                {
                    synonym = ConceptDictionary.synonyms.FirstOrDefault(x => x.Value == word).Key;
                }
                if (ConceptDictionary.synonyms.ContainsKey(word))
                {
                    synonym = ConceptDictionary.synonyms[word];
                }
                bool isTranslatedSentence = false;
                // The word counts as known only if the display word at the same index equals its
                // saved translation. Failing that, it may equal the native-script form from
                // nativeScriptDic, or the translation written with '+' for spaces.
                if (PlayerManager.instance.saveGameInfo.vocabOriginal.Contains(word))
                {
                    int indexOfWord = PlayerManager.instance.saveGameInfo.vocabOriginal.IndexOf(word);
                    var translatedWordVersion = PlayerManager.instance.saveGameInfo.vocabTranslated[indexOfWord];
                    isTranslatedSentence = RemovePunctuation(originalSentenceString[i]).Equals(translatedWordVersion);
                    Debug.Log("word: " + word + " translatedSentenceWord: " + originalSentenceString[i] + " translatedversionofthisword: " + translatedWordVersion);
                    if(!isTranslatedSentence && nativeScriptDic.ContainsKey(translatedWordVersion))
                    {
                        var nativeWord = nativeScriptDic[translatedWordVersion];
                         if(nativeWord.Equals(RemovePunctuation(originalSentenceString[i])))
                        {
                            // this is native script version word
                            isTranslatedSentence = true;
                        }
                    }
                    
                    if (!isTranslatedSentence)
                    {
                        
                        translatedWordVersion = translatedWordVersion.Replace(" ", "+");
                        isTranslatedSentence = RemovePunctuation(originalSentenceString[i]).Equals(translatedWordVersion);
                    }
                    
                }

                // A known word, or one whose synonym is in the vocabulary, is wrapped in a colour
                // and link tag wherever it appears in the line.
                if (isTranslatedSentence || PlayerManager.instance.saveGameInfo.vocabOriginal.Contains(synonym))
                {
                    string colorizedWord = originalSentenceString[i];
                    // The French '$' and '_' are swapped for 'ß' and 'ö' in both strings so the
                    // regex sees word characters. They are swapped back near the end.
                    if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("french"))
                    {
                        colorizedWord = colorizedWord.Replace("$", "ß");
                        colorizedWord = colorizedWord.Replace("_", "ö");
                        dialogue = dialogue.Replace("$", "ß");
                        dialogue = dialogue.Replace("_", "ö");
                    }
                    colorizedWord = RemovePunctuation(colorizedWord);
                    // "XYZ" stands in for '+' so that \b can anchor multi-word items. The line is
                    // restored after the replace.
                    colorizedWord = colorizedWord.Replace("+", "XYZ");
                    // Red is 0.6 plus a random tenth from 0 to 4, blue is 0.8 and green is 0. For
                    // example, a roll of 2 gives red 0.8, which is "CC00CCFF".
                    string hexColor = ColorUtility.ToHtmlStringRGBA(new Vector4(0.6f+UnityEngine.Random.Range(0,5)/10f, 0.0f, 0.8f, 1f));

                    string colorTag = string.Empty;
                    hexColor = "<color=#" + hexColor + "><link=id_01>";
                    // this is a word

                    colorTag = hexColor + colorizedWord + "</link></a></color>";
                    dialogue = dialogue.Replace("+", "XYZ");

                    string pattern = string.Empty;
                    if (!ConceptSceneBehaviour.instance.usingNativeScript)
                    {
                        // add \b on both sides in Arabic it causes problems
                        if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("russian") && colorizedWord.Contains("\'"))
                        {
                            pattern = string.Format("{0}", Regex.Escape(colorizedWord));
                        }
                        else
                        {
                            pattern = string.Format(@"\b{0}\b", Regex.Escape(colorizedWord));
                        }
                    }
                    else
                    {
                        pattern = string.Format(@"{0}", Regex.Escape(colorizedWord));
                    }


                    dialogue = Regex.Replace(dialogue, pattern, colorTag);

                    dialogue = dialogue.Replace("XYZ", "+");
                    ConceptSceneBehaviour.instance.PurpleWordTutorial();
                }

            }
        }
        else
        {
            // With no gloss, each vocabulary word (or its synonym key) is translated and coloured
            // wherever it appears as a whole word.
            foreach (var word in PlayerManager.instance.saveGameInfo.vocabOriginal)
            {
                string translatedWord = word;
                if(ConceptDictionary.synonyms.ContainsValue(word))
                {
                    translatedWord = ConceptDictionary.synonyms.FirstOrDefault(x => x.Value == word).Key;
                }

                translatedWord = LocalizationManager.instance.Translate(translatedWord, true);
                string hexColor = ColorUtility.ToHtmlStringRGBA(new Vector4(0.6f+UnityEngine.Random.Range(0,5)/10f, 0.0f, 0.8f, 1f));

                hexColor = "<color=#" + hexColor + "><link=id_01>";
                string colorTag = hexColor + translatedWord + "</link></a></color>";
                string pattern = string.Format(@"\b{0}\b", Regex.Escape(translatedWord));
                dialogue = Regex.Replace(dialogue, pattern, colorTag);
                // After a successful replace, the tag still contains the word, so the capitalised
                // retry runs only when the lower-case form was absent.
                if (!dialogue.Contains(translatedWord))
                {
                    // first letter in UPPERCASE
                    string upperCaseVersion = translatedWord.Substring(0, 1).ToUpper() + translatedWord.Substring(1, translatedWord.Length - 1);
                    translatedWord = upperCaseVersion;

                    pattern = string.Format(@"\b{0}\b", Regex.Escape(upperCaseVersion));
                    colorTag = hexColor + upperCaseVersion + "</link></a></color>";
                    dialogue = Regex.Replace(dialogue, pattern, colorTag);
                }

                if (dialogue.Contains(translatedWord))
                {
                    ConceptSceneBehaviour.instance.PurpleWordTutorial();
                }
            }
        }
        
        // The final pass turns the remaining source markers into display markup, whichever branch
        // ran above.
        dialogue = dialogue.Replace("*", "<size=1> </size>");

        // Apostrophes are padded with tiny spaces, except for Russian and for players learning
        // English.
        if (!LocalizationManager.instance.GetLanguage().ToLower().StartsWith("russian") && !PlayerManager.instance.saveGameInfo.learningEnglish)
        {
            dialogue = dialogue.Replace("'", "<size=1> </size>'<size=1> </size>");
        }
        // "id_01" is protected as "id-01" so the '_' replacements below leave the link id alone,
        // and it is restored afterwards.
        dialogue = dialogue.Replace("id_01", "id-01");

        if (ConceptSceneBehaviour.instance.usingNativeScript && LocalizationManager.instance.GetLanguage().ToLower().StartsWith("chinese"))
            dialogue = dialogue.Replace(" ", "<size=1> </size>");
        // In French the placeholders go back to '$' and '_', and every '_' then becomes a hyphen.
        // Other languages turn '_' into a tiny space.
        if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("french"))
        {
            dialogue = dialogue.Replace("ß", "$");
            dialogue = dialogue.Replace("ö", "_");
            dialogue = dialogue.Replace("_", "-");
        }
        else
        {
            dialogue = dialogue.Replace("_", "<size=1> </size>");
        }
        if (LocalizationManager.instance.GetLanguage().ToLower().StartsWith("tlingit"))
        {
            // A k or x followed by a combining low line becomes an underlined letter tag, and '§'
            // becomes a period.
            dialogue = dialogue.Replace("k̲","<u>k</u>");
            dialogue = dialogue.Replace("x̲", "<u>x</u>");
            dialogue = dialogue.Replace("§", ".");
        }
        dialogue = dialogue.Replace("$", "'");
        dialogue = dialogue.Replace("+", " ");
        dialogue = dialogue.Replace("id-01", "id_01");
        speechBubble.text = dialogue;
        

        if (learningArabic)
        {
            // After a 0.05 second delay, the bubble's first child, if any, gets height 128 + 15
            // per row. For example, 2 rows gives 158.
            LeanTween.delayedCall(0.05f, () =>
            {
                if (speechBubble.transform.childCount > 0)
                {
                    Debug.Log("num->"+lines);
                var goRect = speechBubble.transform.GetChild(0).GetComponent<RectTransform>();
                // push talktoit dialogue way up
                goRect.sizeDelta = new Vector2(goRect.sizeDelta.x, 128 + (lines *15));// right to left
                }
            });
        }
        instant = false;

        // This is cleared only here, so any caller that waits on busyTyping waits for the full
        // markup to be set.
        busyTyping = false;
    }

    
    /// <summary>
    /// Deletes ASCII and full-width punctuation, '*' and '_', then trims the ends. For example,
    /// "Hello, world!" becomes "Hello world". Inner spaces stay.
    /// </summary>
    public static string RemovePunctuation(string word)
    {
        word = word.Replace(".", string.Empty);
        word = word.Replace(",", string.Empty);
        word = word.Replace("!", string.Empty);
        word = word.Replace("?", string.Empty);
        word = word.Replace("*", string.Empty);
        word = word.Replace("_", string.Empty);
        word = word.Replace("。", string.Empty);
        word = word.Replace("、", string.Empty);
        word = word.Replace("？", string.Empty);
        word = word.Replace("！", string.Empty);
        word = word.Replace("，", string.Empty);
        word = word.Trim();
        return word;
    }

    /// <summary>
    /// Only '*' and '+' are deleted, so "ice+cream" becomes "icecream".
    /// </summary>
    public static string RemoveWordForWordPunctuation(string word)
    {
        word = word.Replace("*", string.Empty);
        word = word.Replace("+", string.Empty);

        word = word.Trim();
        return word;
    }
    
    /// <summary>
    /// Returns a clip that exactly matches the first '/' part of complete, or key. Otherwise it
    /// returns the last clip whose word is a prefix of either, or null.
    /// </summary>
    public  static AudioClip AudioRecording(string key, string complete, string character)
    {
        AudioClip bestMatch = null;
        foreach (AudioClip audioClip in VoiceRecordingsManager.instance.audioClips)
        {
            // The clip name must contain the character name, ignoring case.
            if (!audioClip.name.ToLower().Contains(character.ToLower()))
            {
                continue;
            }

            string audioWord = audioClip.name.ToLower();
            // The text after the first space of the clip name is taken as the spoken word. For
            // example, "rabbit hello" gives "hello".
            audioWord = audioClip.name.Split(SpaceCharArray, 2)[1];

            audioWord = audioWord.Replace("'", string.Empty).Trim().ToLower();
            // complete is cut at its first '/' and stripped of apostrophes and commas. Repeating
            // this on later clips leaves it the same.
            complete = complete.Replace("'", string.Empty).Split('/')[0].Trim();
            key = key.Replace("'", string.Empty);

            audioWord = audioWord.Replace(",", string.Empty).Trim().ToLower();
            complete = complete.Replace(",", string.Empty).Split('/')[0].Trim().ToLower();
            key = key.Replace(",", string.Empty).ToLower();
            string[] allWords = complete.Split('/');
            
            // An exact match returns at once. A prefix match is only remembered, so a later exact
            // match still wins.
            if (allWords[0].Trim().Equals(audioWord))
            {
                return audioClip;
            }
            else if(key.Trim().Equals(audioWord))
            {
                return audioClip;
            }
            else if (allWords[0].Trim().StartsWith(audioWord))
            {
                bestMatch = audioClip;
            }
            else if (key.Trim().StartsWith(audioWord))
            {
                bestMatch = audioClip;
            }
            
        }
        if (bestMatch != null)
        {
            return bestMatch;
        }
        return null;
    }

    /// <summary>
    /// Finds the saved original word whose translation equals word, and returns an empty string if
    /// none matches or the sentence is not word-for-word. If several match, the last one is
    /// returned.
    /// </summary>
    private string TranslatedFromArabic(string word)
    {
        string complete = string.Empty;
        int counter = 0;
        if (ConceptSceneBehaviour.instance.isWordForWordSentence)
        {
            if (ConceptSceneBehaviour.instance.usingNativeScript)
            {
                // In native script, the word is first mapped to its romanised form by its position
                // in translatedSentenceWordsNativeScript.
                int sentenceCounter = 0;
                foreach (var translatedWord in ConceptSceneBehaviour.instance.translatedSentenceWordsNativeScript)
                {
                   string translatedWordNative = RemovePunctuation(translatedWord);
                    if (translatedWordNative.Equals(word))
                    {
                        word = RemovePunctuation(ConceptSceneBehaviour.instance.translatedSentenceWords[sentenceCounter]);
                        break;
                    }
                  sentenceCounter++;
                }
            }
            // vocabOriginal and vocabTranslated are read by the same index, so the two lists must
            // stay parallel.
            foreach (string key in PlayerManager.instance.saveGameInfo.vocabOriginal)
            {
                var val = PlayerManager.instance.saveGameInfo.vocabTranslated[counter];
                if (val.Equals(word))
                {
                    complete = PlayerManager.instance.saveGameInfo.vocabOriginal[counter];
                }
                counter++;
            }
        }
        return complete;
    }

    /// <summary>
    /// The characters are copied into invertedStr from the end down to index 1. That string is then
    /// reversed again and rebuilt one character at a time.
    /// </summary>
    private string ReverseText(string source)
    {
        string invertedStr = string.Empty;
        List<char> arr = new List<char>();
        foreach (char c in source)
        {
            arr.Add(c);
        }

        int charCount = 0;
        for (int i = arr.Count - 1; i > 0; i--)
        {
            invertedStr = invertedStr + arr[i];
            charCount++;
            if (charCount > 30)
            {
                if(arr[i].Equals(' '))
                    charCount = 0;
            }
        }
        arr.Clear();
        foreach (char c in invertedStr)
        {
            arr.Add(c);
        }
        arr.Reverse();

        source = string.Empty;
        foreach (char c in arr)
        {
            source = source + c;
        }

        return source;
    }

    private void ChangePitch()
    {
        // When the pitch is not set here, the talking source keeps the pitch from the previous
        // call.
        string currentLanguage = LocalizationManager.instance.GetLanguage().ToLower();

        if (PlayerManager.instance.saveGameInfo.learningEnglish
            || currentLanguage.StartsWith("german"))
            return;
        bool langIsHighPitched = currentLanguage.StartsWith("spanish") || currentLanguage.StartsWith("french");

        // The last speaker's name is lowered before it is compared with maleCharacters.
        string lastChar = ConceptSceneBehaviour.lastChar.ToLower();
        // Spanish and French voices are raised to 1.1 for characters not in the male list. Other
        // languages are lowered to 0.9 for male characters. Any other case speaks at pitch 1.
        if (langIsHighPitched && !maleCharacters.Contains(lastChar))
        {
            AudioManagerBehaviour.instance.talkingAudioSource.pitch = 1.1f;
        }
        else
            if ( (!langIsHighPitched) && maleCharacters.Contains(lastChar))
        {
            AudioManagerBehaviour.instance.talkingAudioSource.pitch = 0.9f;
        }
        else
        {
            AudioManagerBehaviour.instance.talkingAudioSource.pitch = 1f;
        }
        
    }

}
