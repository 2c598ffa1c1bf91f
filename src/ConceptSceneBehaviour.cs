/*
 * Runs one line of NPC dialogue as a short vocabulary exercise. Start takes the speaker from the
 * head of the static dialogueString queue and may pan the camera and UI in. Init translates the
 * sentence and splits it into word-for-word parts. It then picks either one concept word, which
 * the player types, or a set of candidate words for a three-button guessing game, and
 * EnableCorrectGame starts the matching game. Each game ends in Success, which records the learned
 * pair in the save data and then shows either Continue or a question built from the line's
 * parenthesised answers. Continue logs the line as used, removes it from the queue and hands
 * control back to BaseSceneBehaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using System;
using System.Collections;
using UnityEngine.UI;


/// <summary>
/// MonoBehaviour for the concept scene. Other code reaches it through the static instance, which
/// Awake assigns.
/// </summary>
public class ConceptSceneBehaviour : MonoBehaviour {

 
	
	/// <summary>
	/// Queue of dialogue lines, shaped "Speaker: sentence (answer/answer)". Start cuts the speaker
	/// off entry 0, Init then cuts it down to the bare sentence, and Continue removes it.
	/// </summary>
	public static List<string> dialogueString = new List<string> ();
	/// <summary>
	/// Speaker of the current line. It is static, so it survives to the next line, and a repeat
	/// speaker does not set panInUI.
	/// </summary>
	public static string lastChar;
	public TextMeshProUGUI speechBubble;
	public TextMeshProUGUI purpleWordTutorialText;
	public GameObject speakerButton;

	public GameObject conceptParent, selectWordParent;
	public List<Image> conceptImages;
	public Button helpButton;

	public InputField inputField;
	List<string> selectableWords = new List<string>();
	 
	public GameObject continueButton;

	public Text continueText;
	public Text selectWordExplanation;
	public GameObject livesParent;
	public GameObject uiParent;
	string conceptWord;
	/// <summary>
	/// Set true by Start whenever the speaker differs from the previous line's speaker.
	/// </summary>
	public static bool panInUI;
	public Image npcSpriteRen;
	public static ConceptSceneBehaviour instance;
	public TextMeshProUGUI playerSpeechBubble;
	/// <summary>
	/// panInDistance is overwritten by PanInUI with the real player-to-NPC distance, so only the
	/// camera height keeps its starting value.
	/// </summary>
	float panInCamHeight = 2.5f, panInDistance = 1.7f;
	public GameObject answerQuestionUIParent, helpExplanation;

	/// <summary>
	/// Camera local pose relative to the player, saved by PanInUI before the pan and restored by
	/// PanOutUI.
	/// </summary>
	static Vector3 normalCameraPos, normalCameraRot;
	/// <summary>
	/// World position that PanInUI measures against to set the camera's sideways offset.
	/// </summary>
	public static Vector3 npcPosition;
	internal List<GameObject> textPopups = new List<GameObject>();


	internal bool hasNativeScript;
	public GameObject swapScriptButton;
	public Text wordToLearnText;
	public CanvasScaler canvasScaler;
	private static bool toggleNativeScriptWasActive;

	string translatedSentence, wordForWordSentence, nativeScriptSentence;
	/// <summary>
	/// Init fills these word lists from one sentence, and later steps read them all with the same
	/// index, so position i in each is taken to be the same word.
	/// </summary>
	internal string[] wordForWordWords;
	internal List<string> translatedSentenceWords, translatedSentenceWordsNativeScript;
	internal bool isWordForWordSentence;
	/// <summary>
	/// Foreign (or, for English learners, English) word shown as the target. Success clears both
	/// values so that the next retype has no highlight.
	/// </summary>
	string wordToLearn = string.Empty, wordToLearnNativeScript = string.Empty;

	void Awake(){
		instance = this;
	}

	/// <summary>
	/// The canvas width shrinks by 200 per textSize step, for example 700 at 0 and 500 at 1, so
	/// larger text settings scale the UI up. Lives are reset before the line is parsed. The speaker
	/// is then split off, and Init runs whether or not the pan-in plays.
	/// </summary>
	void Start () {
		// fix for different screen resolutions
		canvasScaler.referenceResolution = new Vector2(700 - 200*PlayerManager.instance.saveGameInfo.textSize, canvasScaler.referenceResolution.y);
		continueText = continueButton.GetComponentInChildren<Text>();
		SetStartingLives ();
		// Only the text between the first and second colon becomes the sentence, and the speaker
		// name is trimmed before it is compared.
		string[] breakdownChatter = dialogueString [0].Split (':'); 
		breakdownChatter [0] = breakdownChatter [0].Trim ();
		if (!breakdownChatter [0].Equals (lastChar)) {
			panInUI = true;
		}
		lastChar = breakdownChatter [0];
		dialogueString [0] = breakdownChatter [1];

		if (panInUI) {
			PanInUI ();
			Init ();
		} else {
			Init ();
		}
		// PanInUI has already stored whether this toggle was active, so PanOutUI can turn it back
		// on after it is hidden here.
		ToggleNativeScript.instance.gameObject.SetActive (false);

		// Help costs a life, so it is disabled unless at least two lives remain.
		if(PlayerManager.instance.lives < 2){
			helpButton.interactable = false;
		}
	}

	/// <summary>
	/// Replays the recording that Init looked up for this sentence.
	/// </summary>
	public void PlayAudioRecordingAgain() {
		AudioManagerBehaviour.instance.PlayAudioRecording (DialogueManager.instance.currentAudioRecording);
	}
	/// <summary>
	/// Handle of the pending delayed submit, kept so that Help can cancel an answer that is still
	/// being checked.
	/// </summary>
	LTDescr submittingInputField;
	/// <summary>
	/// Return first advances the dialogue when Continue is visible, and the early return stops the
	/// same key press from also submitting. Otherwise the input field is kept focused, Return
	/// submits, and other key presses play a typing sound unless the mouse button is held.
	/// </summary>
	void Update () {
		if (Input.GetKeyDown (KeyCode.Return) && continueButton.activeInHierarchy) {
			Continue ();return;
		}
		if (inputField!=null && !inputField.gameObject.activeInHierarchy) {
			return;
		}
		if (!inputField.isFocused) {
			inputField.Select ();
			StartCoroutine (MoveTextEnd ());
		}
		// keystroke
		if (Input.GetKeyDown(KeyCode.Return)) {
			InputFieldSubmit();
		}
		// typing sound
		else if (Input.anyKeyDown && !Input.GetMouseButton(0)) {
			AudioManagerBehaviour.instance.PlayUiSound ("typing");
		}
	}

	/// <summary>
	/// Waits until the end of the frame, after Update's Select call, and then puts the caret after
	/// the existing text.
	/// </summary>
	IEnumerator MoveTextEnd(){
		yield return new WaitForEndOfFrame ();
		inputField.MoveTextEnd (true);
	}

	/// <summary>
	/// Returns true only for the empty string. Init uses it as a RemoveAll predicate to drop the
	/// empty pieces that splitting leaves between adjacent separators.
	/// </summary>
	public static bool IsNullOrEmpty(string s){
		return s.ToLower().Equals(string.Empty);
	}
		
	/// <summary>
	/// Stores the native-script toggle state and delays the pop-in of the input, images, help and
	/// word buttons so they appear after the 1 s camera move. It then parents the camera to the
	/// player and tweens it beside the NPC.
	/// </summary>
	void PanInUI(){
		toggleNativeScriptWasActive = ToggleNativeScript.instance.gameObject.activeSelf;
		inputField.transform.parent.GetComponent<PopVisible>().startDelay = 1.5f;
		conceptImages [0].GetComponent<PopVisible> ().startDelay = 2;
		conceptImages [1].GetComponent<PopVisible> ().startDelay = 2.25f;
		helpButton.GetComponent<PopVisible> ().startDelay = 2.5f;

		foreach(Transform button in selectWordParent.transform.Find("ButtonParent")){
			button.GetComponent<PopVisible>().startDelay += 1.25f;
		}

		CameraBehaviour.instance.bubbleCam.gameObject.SetActive (false);
		CameraBehaviour.instance.enabled = false;

		// From here on the camera pose is in player-local space, which is the space
		// normalCameraPos and normalCameraRot are recorded in.
		CameraBehaviour.instance.transform.parent = PlayerMovement.instance.transform;

		normalCameraPos = CameraBehaviour.instance.transform.localPosition;
		normalCameraRot = CameraBehaviour.instance.transform.localRotation.eulerAngles;
		panInDistance = Vector3.Distance (PlayerMovement.instance.transform.position, npcPosition);
		// x is the distance to the NPC, y is 2.5, and z grows with how far the player stopped
		// beyond the normal stop distance: a 0.5 overshoot gives z = 1.1.
		Vector3 goalPos = new Vector3 (panInDistance, panInCamHeight, 0.6f + PlayerMovement.instance.currentStopDistance - PlayerMovement.instance.stopDistance);
		LeanTween.moveLocal (CameraBehaviour.instance.gameObject, goalPos, 1).setEase (LeanTweenType.easeInOutSine);
		// The pitch drops by 13 degrees per unit of overshoot, so 0.5 gives 27.5 degrees, and the
		// yaw is fixed at −77.
		Vector3 goalRot = new Vector3 (34-(PlayerMovement.instance.currentStopDistance - PlayerMovement.instance.stopDistance)*13, -77, 0);
		LeanTween.rotateLocal (CameraBehaviour.instance.gameObject, goalRot, 1).setEase (LeanTweenType.easeInOutSine);


		// The UI is dropped 10 units at once. After the 1 s camera tween it slides back to its
		// starting height over another second.
		float startingYPos = uiParent.transform.position.y;
		uiParent.transform.position = new Vector3(uiParent.transform.position.x, uiParent.transform.position.y - 10, uiParent.transform.position.z);
		LeanTween.delayedCall(1, ()=>{
			LeanTween.moveLocalY(uiParent.gameObject, startingYPos, 1).setEase (LeanTweenType.easeInOutSine);
		});
	}

	/// <summary>
	/// Reverses PanInUI. The camera and UI tween away over 1 s, camera control is re-enabled once
	/// that time has passed, and the camera is unparented from the player only when the rotation
	/// tween completes.
	/// </summary>
	public void PanOutUI(){
		if(toggleNativeScriptWasActive){
			ToggleNativeScript.instance.gameObject.SetActive (true);
		}
		LeanTween.delayedCall (1, () => {
			CameraBehaviour.instance.enabled = true;
		});
		CameraBehaviour.instance.bubbleCam.gameObject.SetActive (true);
		LeanTween.moveLocalY (uiParent.gameObject, uiParent.transform.localPosition.y - 350, 1).setEase (LeanTweenType.easeInOutSine);
		LeanTween.moveLocal (CameraBehaviour.instance.gameObject, normalCameraPos, 1).setEase (LeanTweenType.easeInOutSine);
		LeanTween.rotateLocal (CameraBehaviour.instance.gameObject, normalCameraRot, 1).setEase (LeanTweenType.easeInOutSine).setOnComplete (
			()=>{
				CameraBehaviour.instance.transform.parent = null;
			});
	}

	/// <summary>
	/// Finds the exercise for the current sentence. The first word that maps to a ConceptDictionary
	/// entry becomes the typed concept and stops the scan. Unknown words scanned before it that the
	/// player has not learned are collected in randomWordsToLearn for the selection game. Some
	/// inconsistent word counts end the line at once through Success with no word.
	/// </summary>
	void Init(){
		bool foundConceptWord = false;

		// Only the text before the first '(' is translated. The parenthesised part holds question
		// answers and is kept separately in completeDialogue.
		translatedSentence = LocalizationManager.instance.Translate(dialogueString [0].Split ('(')[0].Trim (), true);

		DialogueManager.instance.currentAudioRecording = null;
		DialogueManager.instance.currentAudioRecording = DialogueManager.AudioRecording (dialogueString [0].Split ('(')[0].Trim (), translatedSentence, lastChar);

		// The translation may come as "A / B / C": one slash adds a word-for-word gloss B, and a
		// second adds a native-script form C.
		isWordForWordSentence = translatedSentence.Split ('/').Length > 1;
		hasNativeScript = translatedSentence.Split ('/').Length > 2;

		if(hasNativeScript){
			nativeScriptSentence = translatedSentence.Split ('/')[2].Trim();
			// Adds a space after each ideographic comma and full-width comma in the native-script
			// text before it is split into words.
			nativeScriptSentence = nativeScriptSentence.Replace ("、", "、 ");
			nativeScriptSentence = nativeScriptSentence.Replace ("，", "， ");
			swapScriptButton.SetActive (true);
			swapScriptTxt = swapScriptButton.GetComponentInChildren<TextMeshProUGUI> ();
		}

		// English learners always take the word-for-word path. For them the translation itself
		// serves as the gloss, and the original English text becomes the sentence to learn from.
		if(PlayerManager.instance.saveGameInfo.learningEnglish){
			isWordForWordSentence = true;
		}

		// may or may not contain / signs
		if (isWordForWordSentence) {
			// Split before the slash parts are separated. For English learners it supplies the
			// translated word paired with each English word, and its "NT" entries.
			List<string> seperatorCounter = translatedSentence.Trim().Split (DialogueManager.sepperators).ToList();
			if(PlayerManager.instance.saveGameInfo.learningEnglish){
				wordForWordSentence = LocalizationManager.instance.Translate(dialogueString [0].Split ('(')[0].Trim (), true);
				translatedSentence = dialogueString [0].Split ('(')[0].Trim ();
			}
			else{
				wordForWordSentence = translatedSentence.Split ('/')[1].Trim();
				translatedSentence = translatedSentence.Split ('/')[0].Trim();
			}
			wordForWordWords = wordForWordSentence.Trim().Split (DialogueManager.sepperatorsWordForWord);
			translatedSentenceWords = translatedSentence.Trim().Split (DialogueManager.sepperators).ToList();

			if(hasNativeScript){
				translatedSentenceWordsNativeScript = nativeScriptSentence.Trim().Split (DialogueManager.sepperators).ToList();
			}
			// in case this concept is not in the dictionary, sort these words out
			List<string> allForeignSentenceWords = new List<string>();
			// The list scanned for concepts holds English words in both modes: the original
			// sentence for English learners, the gloss for everyone else.
			if(PlayerManager.instance.saveGameInfo.learningEnglish){
				allForeignSentenceWords.AddRange(translatedSentenceWords);
			}
			else{
				allForeignSentenceWords.AddRange(wordForWordWords);
			}

			// Empty pieces are removed from each list on its own, so the shared index below stays
			// in step only when the lists line up word for word.
			translatedSentenceWords.RemoveAll(IsNullOrEmpty);
			allForeignSentenceWords.RemoveAll(IsNullOrEmpty);
			if(translatedSentenceWordsNativeScript!=null){
				translatedSentenceWordsNativeScript.RemoveAll(IsNullOrEmpty);
			}
			seperatorCounter.RemoveAll(IsNullOrEmpty);
				
			for(int i = 0; i < allForeignSentenceWords.Count; i ++){
				string word = allForeignSentenceWords [i];				
				word = DialogueManager.RemovePunctuation (word);

				// A synonym is mapped back to its dictionary key by value, so for example a listed
				// synonym of a concept finds that concept's icons.
				if (ConceptDictionary.synonyms.ContainsValue (word)) {
					word = ConceptDictionary.synonyms.FirstOrDefault (x => x.Value == word).Key;
				}

				// conceptWord is the answer InputFieldSubmit expects: the translated word for
				// English learners, otherwise the English word. imageWord is the dictionary key
				// used for the icons.
				if (ConceptDictionary.conceptDictionary.ContainsKey (word)) {

					if (PlayerManager.instance.saveGameInfo.learningEnglish) {
						conceptWord = wordForWordWords [i];
					} else {
						conceptWord = word;
					}
					imageWord = word;
					wordToLearn = translatedSentenceWords [i];
					wordToLearn = DialogueManager.RemovePunctuation (wordToLearn);
					if(hasNativeScript){
						// The native-script word is taken at the same index only when that list is
						// at least as long as the Latin word list.
						if(translatedSentenceWordsNativeScript.Count >= translatedSentenceWords.Count){
							wordToLearnNativeScript = translatedSentenceWordsNativeScript [i];
							wordToLearnNativeScript = DialogueManager.RemovePunctuation (wordToLearnNativeScript);
						}
						else{
							Debug.LogError ("less native script words then latin words!" + translatedSentenceWordsNativeScript.Count + " / " + translatedSentenceWords.Count);
						}
					}

					foundConceptWord = true;
					break;
				} else {
					// Stops the scan when the sentence word list is shorter than the gloss,
					// because index i would fall outside it.
					if (translatedSentenceWords.Count <= i) {
						Debug.Log ("error in word for word. " + translatedSentenceWords.Count + " " + wordForWordWords.Length);
						break;
					}

					// should only skip words like NT or other punctuation
					if (word.Equals (DialogueManager.RemovePunctuation (translatedSentenceWords [i]))
						&& !PlayerManager.instance.saveGameInfo.learningEnglish) {
						Debug.Log ("translated and english word are the same, skipping this word: " + word);
						continue;
					}

					// A word counts as learned only if it is in vocabOriginal and the translation
					// stored at the same index equals this sentence's word. The same English word
					// with a different translation is therefore offered again.
					bool hasBeenLearnedAlready = true;
					if (PlayerManager.instance.saveGameInfo.vocabOriginal.Contains (word)) {
						int pos = PlayerManager.instance.saveGameInfo.vocabOriginal.IndexOf (word);
						string translation = PlayerManager.instance.saveGameInfo.vocabTranslated [pos];
						hasBeenLearnedAlready = translatedSentenceWords [i].Equals (translation);
					} else {
						hasBeenLearnedAlready = false;
					}

					// When the separator list is too short for this index, the exercise is skipped
					// and the line goes straight to its Continue state.
					if(i >= seperatorCounter.Count){
						Debug.Log("error in word order:"+allForeignSentenceWords.Count + "/"+seperatorCounter.Count);
						continueText.text = "Continue";
						completeDialogue = dialogueString[0];
						Success(string.Empty);
						return;
					}

					bool ignoreInEnglishSentence = seperatorCounter[i].Equals("NT") && PlayerManager.instance.saveGameInfo.learningEnglish;

					// A candidate must not be "NT", learned, already a key, a listed name, or a
					// translated word the player knows in either capitalisation. The ContainsKey
					// check also keeps Dictionary.Add from throwing on a repeated word.
					if (!word.Equals ("NT") && !hasBeenLearnedAlready && !randomWordsToLearn.ContainsKey (word) && 
						!ConceptDictionary.names.Contains (word) && 
						!KnowWordInLowerOrUpperCase (translatedSentenceWords [i]) && !ignoreInEnglishSentence) {
						
						if (PlayerManager.instance.saveGameInfo.learningEnglish) {
							// Keys are always the English word and values the foreign word, taken
							// from the separator list for English learners and from the sentence
							// words otherwise.
							randomWordsToLearn.Add (DialogueManager.RemovePunctuation (word), DialogueManager.RemovePunctuation (seperatorCounter [i]));
						} else {

							randomWordsToLearn.Add (DialogueManager.RemovePunctuation (word), DialogueManager.RemovePunctuation (translatedSentenceWords [i]));
							if(hasNativeScript){
								// error check
								if(translatedSentenceWordsNativeScript.Count <= i){
									Debug.Log("error in word order native script:"+i + "/"+translatedSentenceWordsNativeScript.Count);
									continueText.text = "Continue";
									completeDialogue = dialogueString[0];
									Success(string.Empty);
									return;
								}
								else{
									randomWordsToLearnNativeScript.Add (DialogueManager.RemovePunctuation (word), DialogueManager.RemovePunctuation (translatedSentenceWordsNativeScript [i]));
								}
							}
						}
					}
				}
			}

		}

		// completeDialogue keeps the full line, with its answers, for Success and Continue, while
		// the queue entry is cut down to the sentence.
		completeDialogue = dialogueString [0];
		dialogueString [0] = dialogueString [0].Split ('(')[0].Trim ();

		EnableCorrectGame (foundConceptWord, wordToLearn);
	}

	/// <summary>
	/// Removes punctuation and checks vocabTranslated for the all-lowercase form and for the
	/// first-letter-capitalised form; "Casa!" matches "casa" or "Casa". A word that is empty once
	/// punctuation is removed counts as known, so it is never offered.
	/// </summary>
	bool KnowWordInLowerOrUpperCase(string word){
		string remPunctuation = DialogueManager.RemovePunctuation (word);
		if (remPunctuation.Length == 0) {
			return true;
		}
		return PlayerManager.instance.saveGameInfo.vocabTranslated.Contains(remPunctuation.ToLower())
			||	PlayerManager.instance.saveGameInfo.vocabTranslated.Contains(remPunctuation.Substring(0,1).ToUpper() + 
				remPunctuation.Substring(1, remPunctuation.Length-1));
	}

	/// <summary>
	/// Labels the script-swap button and switches to native script if the save prefers it. A
	/// "Color…" speaker in the evening gets no game. Otherwise a found concept takes priority over
	/// the word-selection game, and with neither the line goes straight to Continue.
	/// </summary>
	void EnableCorrectGame(bool foundConceptWord, string wordToLearn){
		if (swapScriptButton.activeInHierarchy) {
			swapScriptTxt.text = DialogueManager.instance.currentABC;
			LocalizationManager.instance.SetFont (swapScriptTxt, false, true);

			if(LocalizationManager.instance.GetLanguage().ToLower().Equals("arabic")){
				swapScriptTxt.text = DialogueManager.instance.currentABC;
			}
		}

		if (hasNativeScript) {
			if(PlayerManager.instance.saveGameInfo.showNativeScript){
				// usingNativeScript starts false, so the toggle here switches into native script.
				SwapScripts ();
			}
		}
		if (lastChar.StartsWith ("Color") && DayNightCycleBehaviour.instance.timeOfDay == DayNightCycleBehaviour.TimeOfDay.Evening) {
			continueText.text = "Continue";
			Success (string.Empty);
			return;
		}
			
		if (foundConceptWord) {
			EnableConceptGame (wordToLearn);
		} else if (selectableWords.Count > 0 || randomWordsToLearn.Count > 0) {
			EnableSelectWordGame ();
		} else {
			continueText.text = "Continue";
			Success (string.Empty);
		}
	}

	private string imageWord, wordToSelect;
	string completeDialogue;
	/// <summary>
	/// Loads one icon per comma-separated name in the concept's entry into conceptImages in order.
	/// It hides the third image until the answer is correct or Help is used, types the sentence
	/// with the target word highlighted, and sets the typing prompt.
	/// </summary>
	void EnableConceptGame(string wordToLearn){
		conceptParent.SetActive (true);
		string[] images = ConceptDictionary.conceptDictionary [imageWord].Split (',');

		List<Image> orderedImages = new List<Image> ();
		for (int i = 0; i < images.Length; i++) {
			Sprite newSprite = Resources.Load<Sprite> ("icons/" + images [i]);
			conceptImages [i].sprite = newSprite;
		}
		conceptImages [2].gameObject.SetActive (false);
		
		if (usingNativeScript) {
			StartCoroutine (DialogueManager.instance.TypeText (nativeScriptSentence, wordForWordSentence, speechBubble, wordToLearnNativeScript));
		} else {
			StartCoroutine (DialogueManager.instance.TypeText (translatedSentence, wordForWordSentence, speechBubble, wordToLearn));
		}

		inputField.text = string.Empty;


		Debug.Log (wordToLearn);
		if (usingNativeScript) {
			if (!string.IsNullOrEmpty (wordToLearnNativeScript)) {
				wordToLearnText.text = "Type the English word for " + wordToLearnNativeScript;
				if (LocalizationManager.instance.GetLanguage ().ToLower ().Equals ("arabic")) {
					wordToLearnText.text = ArabicSupport.ArabicFixer.Fix (wordToLearnNativeScript + " Type the English word for ");
				}
			} else {
				wordToLearnText.text = string.Empty;
			}
		}  else {
			if (!string.IsNullOrEmpty (wordToLearn)) {
				
				if (PlayerManager.instance.saveGameInfo.learningEnglish) {
					string newString = string.Empty;
					// The language name is compared with a fixed string. On a match the translated
					// prompt goes through ArabicFixer before X is replaced by the quoted word.
					if(LocalizationManager.instance.GetLanguage() == "ﺖﻴﺑﺮﻌﻟا"){
					 	newString = ArabicSupport.ArabicFixer.Fix( LocalizationManager.instance.Translate ("Type the YourLanguage word for X", true));
					}
					else{
						newString = LocalizationManager.instance.Translate ("Type the YourLanguage word for X", true);
					}
					newString = newString.Replace ("X", "\""+wordToLearn+"\"");
					wordToLearnText.text = newString;
				} else {
					wordToLearnText.text = "Type the English word for " + wordToLearn;
				}
			} else {
				wordToLearnText.text = string.Empty;
			}
		}
		inputField.Select ();
	}

	/// <summary>
	/// Hides every object held in textPopups.
	/// </summary>
	public void DismissPopup(){
		foreach(GameObject conceptPopup in textPopups){
			conceptPopup.SetActive (false);
		}
	}

	/// <summary>
	/// English word to foreign word, filled by Init with the words the player has not yet learned.
	/// The second dictionary holds the native-script form under the same English key.
	/// </summary>
	Dictionary<string, string> randomWordsToLearn = new Dictionary<string, string>();
	Dictionary<string, string> randomWordsToLearnNativeScript = new Dictionary<string, string>();
	/// <summary>
	/// Picks the correct answer, either at random from Init's candidates or from selectableWords
	/// once known vocabulary is filtered out. It then builds three buttons: the correct word plus
	/// two different distractors from ConceptDictionary.selectableWords, in random order.
	/// </summary>
	void EnableSelectWordGame(){

		if (randomWordsToLearn.Count > 0) {
			List<string> keys = new List<string> ();
			keys.AddRange (randomWordsToLearn.Keys.ToList ());
			int rnd = UnityEngine.Random.Range (0, keys.Count);
			wordToSelect = keys [rnd];
			// The key was just taken from this dictionary's own key list, so this guard passes in
			// every case the shown code produces.
			if (!randomWordsToLearn.ContainsKey (wordToSelect)) {
				Debug.Log ("this shouldnt happen!");
				continueText.text = "Continue";
				Success(string.Empty);return;
			}
			wordToLearn = randomWordsToLearn [wordToSelect];
			if(hasNativeScript){
				if(translatedSentenceWordsNativeScript.Count >= rnd){
					wordToLearnNativeScript = randomWordsToLearnNativeScript [wordToSelect];
				}
				else{
					foreach(string word in translatedSentenceWordsNativeScript){
						Debug.Log (word);
					}
					Debug.LogError ("less native script words then latin words!" + translatedSentenceWordsNativeScript.Count + " / " + rnd);
				}
			}

			// Formatting words
			for (int i = 0; i < keys.Count; i++) {
				// Stored words encode display characters: "+" becomes a space, "$" an apostrophe,
				// "_" a hyphen and "§" a full stop, and underlined letters become <u> tags. For
				// example "ice+cream" becomes "ice cream". wordToSelect gets the same treatment,
				// so ChooseWord can still compare button values with it.
				keys [i] = keys [i].Replace ("+", " ");
				keys [i] = keys [i].Replace ("$", "'");
				keys [i] = keys [i].Replace ("_", "-");
				keys [i] = keys [i].Replace ("§", ".");
				keys [i] = keys [i].Replace ("k̲", "<u>k</u>");
				keys [i] = keys [i].Replace ("x̲", "<u>x</u>");
				keys [i] = keys [i].Replace ("g̲", "<u>g</u>");
			}

			wordToSelect = wordToSelect.Replace ("+", " ");
			wordToSelect = wordToSelect.Replace ("$", "'");
			wordToSelect = wordToSelect.Replace ("_", "-");
			wordToSelect = wordToSelect.Replace ("§", ".");
			wordToSelect = wordToSelect.Replace ("k̲", "<u>k</u>");
			wordToSelect = wordToSelect.Replace ("x̲", "<u>x</u>");
			wordToSelect = wordToSelect.Replace ("g̲", "<u>g</u>");

			wordToLearn = wordToLearn.Replace ("+", " ");
			wordToLearn = wordToLearn.Replace ("$", "'");
			wordToLearn = wordToLearn.Replace ("_", "-");
			wordToLearn = wordToLearn.Replace ("§", ".");
			wordToLearn = wordToLearn.Replace ("k̲", "<u>k</u>");
			wordToLearn = wordToLearn.Replace ("x̲", "<u>x</u>");
			wordToLearn = wordToLearn.Replace ("g̲", "<u>g</u>");

			// available answers
			if (PlayerManager.instance.saveGameInfo.learningEnglish) {
				// For English learners the roles swap: the prompt names the English word, and the
				// correct button is the foreign word.
				string temp = wordToLearn;
				wordToLearn = wordToSelect;
				wordToSelect = temp;
			}
		} else {

			// some words might be already in the vocab list, filter them out

			List<string> randomCopy = new List<string> ();
			// Filtering works on a copy because removing items from selectableWords while
			// enumerating it would throw.
			randomCopy.AddRange (selectableWords);
			foreach (string sw in randomCopy) {
				if (PlayerManager.instance.saveGameInfo.vocabOriginal.Contains (sw)) {
					selectableWords.Remove (sw);
				}
			}

			if (selectableWords.Count == 0) {
				continueText.text = "Continue";
				Success (string.Empty);
				return;
			}

			wordToSelect = selectableWords [UnityEngine.Random.Range (0, selectableWords.Count)];
			wordToLearn = LocalizationManager.instance.Translate (wordToSelect, true);

			if (string.IsNullOrEmpty (wordToSelect)) {
				Success (string.Empty);
				return;
			}
		}

		// The pool leaves out the correct word and empty entries and needs at least two entries.
		// Each distractor is removed from it after being drawn, so the two are always different.
		selectWordParent.SetActive (true);
		List<string> wordsPool = new List<string> ();
		List<string> randomWords = new List<string> ();
		foreach (string sw in ConceptDictionary.selectableWords) {
			if (sw.Equals (wordToSelect)) {
				continue;
			}
			wordsPool.Add (sw);
		}
		wordsPool.RemoveAll (item => item == string.Empty);
		for (int i = 0; i < 2; i++) {
			string word = wordsPool [UnityEngine.Random.Range (0, wordsPool.Count)];
			randomWords.Add (word);
			wordsPool.Remove (word);
		}
		// Random.Range with int bounds excludes the maximum, so Count + 1 allows every slot: with
		// two distractors the answer lands at index 0, 1 or 2.
		randomWords.Insert (UnityEngine.Random.Range (0, randomWords.Count + 1), wordToSelect);

		if(usingNativeScript){
			selectWordExplanation.text = "What do you think \"" + wordToLearnNativeScript + "\" means?";
			if(LocalizationManager.instance.GetLanguage().ToLower().Equals("arabic")){
				selectWordExplanation.text = ArabicSupport.ArabicFixer.Fix(" means? " + wordToLearnNativeScript + " What do you think ");
			}
		}
		else if (PlayerManager.instance.saveGameInfo.learningEnglish) {
			string newString = LocalizationManager.instance.Translate ("What do you think X means?", true).Replace("X", "\""+wordToLearn+"\"");
			selectWordExplanation.text = newString;
		} else if(LocalizationManager.instance.GetLanguage().ToLower().StartsWith("tlingit")){
			string newWordToLearn = wordToLearn;
			newWordToLearn = newWordToLearn.Replace ("<u>k</u>", "k̲");
			newWordToLearn = newWordToLearn.Replace ("<u>x</u>", "x̲");
			newWordToLearn = newWordToLearn.Replace ("<u>g</u>", "g̲");
			selectWordExplanation.text = "What do you think \"" + newWordToLearn + "\" means?";
		} else {
			selectWordExplanation.text = "What do you think \"" + wordToLearn + "\" means?";
		}

		int count = 0;
		foreach (Transform button in selectWordParent.transform.Find("ButtonParent")) {
			Text txt = button.GetComponentInChildren<Text> ();
			// The button label is lowercased. "i" becomes "I" again for non-English learners. For
			// Japanese a label such as "nt(abc)" loses the "nt" and the brackets, leaving "abc".
			txt.text = randomWords [count].ToLower (System.Globalization.CultureInfo.CurrentCulture);
			if (!PlayerManager.instance.saveGameInfo.learningEnglish && txt.text.Equals("i")) {
				txt.text = "I";
			} else if (LocalizationManager.instance.GetLanguage ().ToLower ().Equals ("japanese") && txt.text.StartsWith ("nt(")) {
				txt.text = txt.text.Replace ("nt", string.Empty);
				txt.text = txt.text.Replace ("(", string.Empty);
				txt.text = txt.text.Replace (")", string.Empty);
			}
			// The listener gets the word as drawn, not the lowercased label, so ChooseWord
			// compares it with wordToSelect's original case.
			ChooseWordListener (button.GetComponent<Button> (), randomWords [count]);

			count++;
		}
		if(usingNativeScript){
			StartCoroutine (DialogueManager.instance.TypeText (nativeScriptSentence, wordForWordSentence, speechBubble, wordToLearnNativeScript));
		}
		else{
			StartCoroutine (DialogueManager.instance.TypeText (translatedSentence, wordForWordSentence, speechBubble, wordToLearn));
		}
	}

	/// <summary>
	/// Each call captures its own value, so every button reports the word it was labelled with.
	/// </summary>
	void ChooseWordListener(Button b, string value){

		b.onClick.AddListener (() => {
			ChooseWord (value, b.GetComponent<Image>());
		});
	}

	/// <summary>
	/// Flash tints for right and wrong choices, reset to white after 0.3 s.
	/// </summary>
	Color greenColor = new Color (0.6f, 1, 0.6f, 1);
	Color redColor = new Color (1, 0.6f, 0.6f, 1);

	/// <summary>
	/// Set by the first correct choice so that later clicks are ignored.
	/// </summary>
	bool choseCorrectly = false;

	/// <summary>
	/// Ignored after a correct choice or with no lives left. A match flashes green and calls
	/// Success with the word. A miss flashes red and costs a life.
	/// </summary>
	public void ChooseWord(string word, Image spriteRenderer){
		if (choseCorrectly || PlayerManager.instance.lives < 1) {
			return;
		}
		if (word.Equals (wordToSelect)) {
			spriteRenderer.color = greenColor;
			LeanTween.delayedCall (0.3f, () => {
				spriteRenderer.color = Color.white;
			});
			choseCorrectly = true;
			Success (word);
		} else {
			spriteRenderer.color = redColor;
			LeanTween.delayedCall (0.3f, () => {
				spriteRenderer.color = Color.white;
			});
			LoseLife ();
		}
	}

	/// <summary>
	/// Resets lives to the maximum and matches the heart icons to it. Missing hearts are cloned
	/// from the first child at anchored x = 60 + 20·i, so a maximum of 5 with 3 prefab hearts adds
	/// hearts at 60 and 80. Surplus hearts are hidden from the end.
	/// </summary>
	void SetStartingLives(){
		PlayerManager.instance.lives = PlayerManager.instance.maxLives;
		int prefabLives = (int)livesParent.transform.childCount;
		if (prefabLives == PlayerManager.instance.lives) {
			return;
		}		
		int dif = (int)PlayerManager.instance.lives - prefabLives;

		if(prefabLives < PlayerManager.instance.lives){
			for (int i = 0; i < dif; i++) {
				GameObject heart = livesParent.transform.GetChild (0).gameObject;
				GameObject oldLock = Instantiate (heart, heart.transform.position, Quaternion.identity, livesParent.transform);
				RectTransform oldLockRect = oldLock.GetComponent<RectTransform>();
				oldLockRect.anchoredPosition = new Vector3(60+20*i, 0);
			}
		} else {
			dif *= -1;
			for (int i = 0; i < dif; i++) {
				int index = prefabLives - 1;
				// Each pass subtracts the hearts that are already hidden, so the index lands on the
				// last visible heart.
				foreach(Transform heart in livesParent.transform){
					if (!heart.gameObject.activeSelf) {
						index--;
					}
				}

				Transform child = livesParent.transform.GetChild (index);
				child.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Cancels a submit still waiting on its delay so that it cannot also be judged. Help then
	/// costs one life, removes the help button and reveals the third concept image as a hint.
	/// </summary>
	public void Help(){
		if (submittingInputField != null) {
			LeanTween.cancel (submittingInputField.id);
			submittingInputField = null;
		}
		LoseLife ();
		helpButton.GetComponent<PopVisible> ().popHide ();
		conceptImages [2].gameObject.SetActive (true);
		helpExplanation.SetActive (false);
	}

	/// <summary>
	/// Removes one life and animates the last visible heart away: with 5 hearts and 1 already
	/// hidden the index is 5 − 1 − 1 = 3. The heart is hidden only after its 0.5 s animation. At
	/// zero lives the round ends through Success with no word.
	/// </summary>
	void LoseLife(){
		PlayerManager.instance.lives--;
		AudioManagerBehaviour.instance.PlayUiSound("failure");

		// only show help buttons when we have more than 1 life to spare
		if (PlayerManager.instance.lives < 2) {
			helpButton.interactable = false;
		}
		int prefabLives = (int)livesParent.transform.childCount-1;
		foreach (Transform child in livesParent.transform) {
			if (!child.gameObject.activeSelf) {
				prefabLives--;
			}
		}

		Transform child2 = livesParent.transform.GetChild (prefabLives);
		LeanTween.moveY (child2.gameObject, -10, 0.5f);
		LeanTween.rotateZ (child2.gameObject, 180, 0.5f);
		LeanTween.delayedCall (0.5f, () => {
			child2.gameObject.SetActive (false);
		});
	
		if (PlayerManager.instance.lives <= 0) {
			continueText.text = "Continue";
			wordToLearnText.text = "No guesses remaining";
			if (PlayerManager.instance.saveGameInfo.learningEnglish) {
				LocalizationManager.instance.UpdateText (wordToLearnText);
				if(LocalizationManager.instance.GetLanguage() == "ﺖﻴﺑﺮﻌﻟا"){
					wordToLearnText.text = ArabicSupport.ArabicFixer.Fix( wordToLearnText.text);
				}
			}
			Success (string.Empty);
		}
	}
		
	/// <summary>
	/// Shows the purple-word hint until the save flag records that the player has moused over a
	/// purple word. For English learners the hint text is localised and given the localised font.
	/// </summary>
	public void PurpleWordTutorial(){
		if (PlayerManager.instance.saveGameInfo.hasMousedOverPurpleWord) {
			return;
		}
		purpleWordTutorialText.transform.parent.gameObject.SetActive (true);

		LocalizationManager.instance.UpdateText (purpleWordTutorialText);
		if(PlayerManager.instance.saveGameInfo.learningEnglish){
			LocalizationManager.instance.SetFont (purpleWordTutorialText, true, true);
		}
	}

	/// <summary>
	/// Judging runs after a 0.1 s delay, and the handle is kept for Help. Non-English learners are
	/// judged in lowercase, with synonyms, "-ing" and "to " forms also accepted. English learners
	/// are judged without punctuation, with a capitalised first letter also accepted. A wrong
	/// answer shows a hint and costs a life.
	/// </summary>
	public void InputFieldSubmit(){
		submittingInputField = LeanTween.delayedCall (0.1f, () => {
			if (!PlayerManager.instance.saveGameInfo.learningEnglish) {
				inputField.text = inputField.text.ToLower ();
			}
			bool correct = inputField.text.Equals (conceptWord);

			// accept synonyms of the concept word
			if (!correct && ConceptDictionary.synonyms.ContainsValue (inputField.text) && !PlayerManager.instance.saveGameInfo.learningEnglish) {
				// When the typed synonym's key equals the concept ignoring case, conceptWord is
				// replaced by that synonym, so the comparison below succeeds and the new value
				// persists for later submits.
				string synonymKey = ConceptDictionary.synonyms.FirstOrDefault (x => x.Value == inputField.text).Key;
				if (synonymKey.ToLower ().Equals (conceptWord.ToLower ()))
					conceptWord = ConceptDictionary.synonyms [synonymKey];
				correct = inputField.text.ToLower ().Equals (conceptWord.ToLower ());
			}

			// accept answers ending in "ing" or starting with "to "
			if (!PlayerManager.instance.saveGameInfo.learningEnglish && !correct) {
				string answer = inputField.text;
				if (answer.EndsWith ("ing")) {
					// Only the ending is removed: "singing" becomes "sing".
					answer = answer.Substring (0, answer.Length - 3);
					correct = conceptWord == answer;
					if (correct) {
						inputField.text = answer;
					}
				}
				// "to go" is reduced to "go" and then compared with the concept. A match replaces
				// the field text with the shortened answer.
				if (answer.StartsWith ("to ") && !correct) {
					answer = answer.Replace ("to ", string.Empty);
					correct = conceptWord == answer;
					if (correct) {
						inputField.text = answer;
					}
				}
			}

			// Punctuation is removed from conceptWord itself, so later submits compare against the
			// cleaned word as well.
			if (PlayerManager.instance.saveGameInfo.learningEnglish && !correct) {
				conceptWord = DialogueManager.RemovePunctuation (conceptWord);
				correct = inputField.text.Equals (conceptWord);
			}

			// accept the answer with a capital first letter
			if (PlayerManager.instance.saveGameInfo.learningEnglish && !correct && inputField.text.Length > 0) {
				// Capitalises the first letter only, so "casa" becomes "Casa".
				string capitalized = inputField.text.Substring (0, 1).ToUpper () + inputField.text.Substring (1, inputField.text.Length - 1);
				correct = conceptWord == capitalized;
				if (correct) {
					inputField.text = capitalized;
				}
			}

			if (correct) {
				helpButton.gameObject.SetActive (false);
				conceptImages [2].gameObject.SetActive (true);
				Success (inputField.text);
			} else {
				string[] typedWords = inputField.text.Split (' ');
				string[] conceptWords = conceptWord.Split (' ');
				// When the player typed several words but the answer is a single word, the hint
				// says so instead of "Try again".
				if (typedWords.Length > 1 && conceptWords.Length <= 1) {
					wordToLearnText.text = "The answer is only one word";
				} else {
					wordToLearnText.text = "Try again";
				}
				if (PlayerManager.instance.saveGameInfo.learningEnglish) {
					LocalizationManager.instance.UpdateText (wordToLearnText);
					if (LocalizationManager.instance.GetLanguage () == "ﺖﻴﺑﺮﻌﻟا") {
						wordToLearnText.text = ArabicSupport.ArabicFixer.Fix (wordToLearnText.text);
					}
				}
				LoseLife ();
			}
		});
	}


	/// <summary>
	/// Which script the speech bubble currently shows. SwapScripts is the only shown code that
	/// flips it.
	/// </summary>
	public bool usingNativeScript = false;
	TextMeshProUGUI swapScriptTxt;
	/// <summary>
	/// Toggles between Latin and native script and saves the new choice as showNativeScript before
	/// flipping. Each direction retypes the sentence with the current target highlighted, sets font
	/// and text direction, rewrites both prompts, and relabels the swap button: with the language's
	/// alphabet sample while in Latin, with "ABC" while in native script.
	/// </summary>
	public void SwapScripts(){
		
		string language = LocalizationManager.instance.GetLanguage();

		PlayerManager.instance.saveGameInfo.showNativeScript = !usingNativeScript;

		if (usingNativeScript) {
			speechBubble.font = DialogueManager.instance.latinFont;
			speechBubble.transform.parent.gameObject.SetActive (true);
			speechBubble.isRightToLeftText = false;
			usingNativeScript = false;
			if (!string.IsNullOrEmpty (wordToLearn)) {
				StartCoroutine (DialogueManager.instance.TypeText (translatedSentence, wordForWordSentence, speechBubble, wordToLearn, true));
			}else {
				StartCoroutine (DialogueManager.instance.TypeText (translatedSentence, wordForWordSentence, speechBubble, null, true));
			}

			if (PlayerManager.instance.saveGameInfo.learningEnglish) {
				string newString = LocalizationManager.instance.Translate ("Type the YourLanguage word for X", true);
				newString = newString.Replace ("X", "\""+wordToLearn+"\"");
				wordToLearnText.text = newString;
			} else {
				wordToLearnText.text = "Type the English word for " + wordToLearn;
			}

			// set text
			LocalizationManager.instance.SetFont (swapScriptTxt, false,true);
			swapScriptTxt.isRightToLeftText = false;

			if (language == "russian") {
				swapScriptTxt.text = DialogueManager.instance.cyrillicABC;
			} else if (language == "chinese") {
				swapScriptTxt.text = DialogueManager.instance.chineseABC;
			} else if (language == "greek") {
				swapScriptTxt.text = DialogueManager.instance.greekABC;
			} else if (language == "japanese") {
				swapScriptTxt.text = DialogueManager.instance.japaneseABC;
			}  else if (language == "arabic" || language == "persian") {
				swapScriptTxt.text = DialogueManager.instance.arabicABC;
			}

			speechBubble.isRightToLeftText = false;
			speechBubble.alignment = TextAlignmentOptions.Left;
			if (PlayerManager.instance.saveGameInfo.learningEnglish) {
				string newString = string.Empty;
				if(LocalizationManager.instance.GetLanguage() == "ﺖﻴﺑﺮﻌﻟا"){
					newString = ArabicSupport.ArabicFixer.Fix(LocalizationManager.instance.Translate ("What do you think X means?", true)).Replace("X", "\""+wordToLearn+"\"");
				}
				else{
					newString = LocalizationManager.instance.Translate ("What do you think X means?", true).Replace("X", "\""+wordToLearn+"\"");
				}
				selectWordExplanation.text = newString;
			} else {
				selectWordExplanation.text = "What do you think \"" + wordToLearn + "\" means?";
			}
		} else {
			
			usingNativeScript = true;

			if (!string.IsNullOrEmpty (wordToLearnNativeScript)) {
				StartCoroutine (DialogueManager.instance.TypeText (nativeScriptSentence, wordForWordSentence, speechBubble, wordToLearnNativeScript, true));
			} else {
				StartCoroutine (DialogueManager.instance.TypeText (nativeScriptSentence, wordForWordSentence, speechBubble, null, true));
			}
			LocalizationManager.instance.SetFont (speechBubble, true, false);

			// Right-to-left languages get right-aligned native text. Left alignment is set again
			// when switching back to Latin.
			if (DialogueManager.rightToLeftLanguages.Contains (language)) {
				speechBubble.alignment = TextAlignmentOptions.Right;
			} else {
				speechBubble.alignment = TextAlignmentOptions.Left;
			}

			wordToLearnText.text = "Type the English word for " + wordToLearnNativeScript;
			if(LocalizationManager.instance.GetLanguage().ToLower().Equals("arabic")){
				wordToLearnText.text = ArabicSupport.ArabicFixer.Fix(wordToLearnNativeScript + " Type the English word for ");
			}

			swapScriptTxt.font = DialogueManager.instance.latinFont;
			swapScriptTxt.isRightToLeftText = false;
			swapScriptTxt.text = "ABC";
			selectWordExplanation.text = "What do you think \"" + wordToLearnNativeScript + "\" means?";

			if(LocalizationManager.instance.GetLanguage().ToLower().Equals("arabic")){
				selectWordExplanation.text = ArabicSupport.ArabicFixer.Fix(" means? " + wordToLearnNativeScript + " What do you think ");
			}

			return;
				
		}
	}

	/// <summary>
	/// Set by Success when the line carries answers. Continue then shows the question again instead
	/// of advancing.
	/// </summary>
	bool containsQuestion;
	string[] completeString;
	/// <summary>
	/// Advances the dialogue, unless a question is still pending. It records "speaker:full line" in
	/// usedSentences, removes the line and unloads its audio. When the Captain's last line is done
	/// and that object sits at x &lt; −100, the end sequence starts. BaseSceneBehaviour then moves
	/// on.
	/// </summary>
	public void Continue() {
		if (containsQuestion) {
			EnableQuestion (completeString);
			continueButton.SetActive (false);
			return;
		}
		if (dialogueString.Count > 0) {
			// mark this speech as being completed
			PlayerManager.instance.saveGameInfo.usedSentences.Add (lastChar + ":" + completeDialogue);
			dialogueString.RemoveAt (0);
		}
		if (lastChar.StartsWith ("Captain") && dialogueString.Count == 0) {
			if (NPCDialogue.captainDialogue.transform.position.x < -100) {
				NPCDialogue.captainDialogue.EndGameSequence ();
			}
		}
		AudioManagerBehaviour.instance.UnloadAudio (DialogueManager.instance.currentAudioRecording);

		BaseSceneBehaviour.instance.Continue ();
	}


	/// <summary>
	/// Finishes the exercise. A non-empty word is stored in vocabOriginal, with wordToLearn at the
	/// same index in vocabTranslated, which is the pairing Init and KnowWordInLowerOrUpperCase rely
	/// on; an empty word only plays a click. The sentence is retyped without a highlight, input is
	/// locked, and either the question or Continue is shown.
	/// </summary>
	public void Success(string wordLearnt){

		if(PlayerManager.instance.saveGameInfo.learningEnglish){
			LocalizationManager.instance.UpdateText (continueText);
			if (LocalizationManager.instance.GetLanguage() == "ﺖﻴﺑﺮﻌﻟا") {
				continueText.text = ArabicSupport.ArabicFixer.Fix(continueText.text);
			}
		}
		AnalyticsManager.instance.LevelFunnel ();
		if (!string.IsNullOrEmpty(wordLearnt)) {
			wordLearnt = wordLearnt.Replace ('+', ' ');
			wordLearnt = wordLearnt.Replace ("k̲", "<u>k</u>");
			wordLearnt = wordLearnt.Replace ("x̲", "<u>x</u>");
			wordLearnt = wordLearnt.Replace ("g̲", "<u>g</u>");
			PlayerManager.instance.saveGameInfo.vocabOriginal.Add (wordLearnt);
			PlayerManager.instance.saveGameInfo.vocabTranslated.Add (wordToLearn);
			if(!string.IsNullOrEmpty(wordToLearnNativeScript)){
				if (LocalizationManager.instance.GetLanguage ().ToLower ().Equals ("arabic")) {
					Debug.Log ("word learnt: " + wordToLearnNativeScript+ " fixed: " + ArabicSupport.ArabicFixer.Fix (wordToLearnNativeScript));
					wordToLearnNativeScript = ArabicSupport.ArabicFixer.Fix (wordToLearnNativeScript);
				}
				// Native-script pairs are stored as "translated,native", after ArabicFixer is
				// applied for Arabic.
				PlayerManager.instance.saveGameInfo.nativeScriptDic.Add(wordToLearn + "," + wordToLearnNativeScript);
			}
			AudioManagerBehaviour.instance.PlayUiSound ("success");
		} else {
			AudioManagerBehaviour.instance.PlayUiSound ("click");
		}

		wordToLearn = string.Empty;
		wordToLearnNativeScript = string.Empty;

		if (usingNativeScript) {
			StartCoroutine (DialogueManager.instance.TypeText (nativeScriptSentence, wordForWordSentence, speechBubble, null, true));
		} else {
			StartCoroutine (DialogueManager.instance.TypeText (translatedSentence, wordForWordSentence, speechBubble, null, true));
		}
		inputField.interactable = false;
		// answer questions
		string[] complete = completeDialogue.Split ('(');
		containsQuestion = complete.Length > 1 && complete[1].Contains("/");
		completeString = complete;
		if (containsQuestion) {
			EnableQuestion (complete);
		} else {
			continueButton.SetActive (true);
		} 
	}
	/// <summary>
	/// Hides both games and fills the answer list. The last two characters after '(' are dropped
	/// before splitting on '/'. The first answer is shown because counter starts at 0.
	/// </summary>
	void EnableQuestion(string[] complete){
		answerQuestionUIParent.SetActive (true);
		selectWordParent.SetActive (false);
		conceptParent.SetActive (false);

		string[] answersStrings = complete [1].Substring (0, complete [1].Length - 2).Split ('/');
		answers.AddRange (answersStrings);
		playerSpeechBubble.text = answers [counter];
	}
	int counter;
	List<string> answers = new List<string>();
	/// <summary>
	/// Cycles the displayed answer and wraps to the first after the last.
	/// </summary>
	public void ToggleAnswerText(){
		counter++;
		if (counter >= answers.Count) {
			counter = 0;
		}
		playerSpeechBubble.text = answers [counter];
	}
	/// <summary>
	/// The counter is advanced before the answer is picked, so with two answers the one not on
	/// display is removed. For example "Hi (yes/no)" showing "yes" becomes "Hi (yes)" once "no" and
	/// the slash are removed, and Continue then stores that. Non-English learners are also told the
	/// speaker will remember, except for Turtle and Raven speakers.
	/// </summary>
	public void AnswerQuestion(){
		containsQuestion = false;
		counter++;
		if (counter >= answers.Count) {
			counter = 0;
		}
		string chosenAnswer = answers [counter];
		completeDialogue = ReplaceLastOccurrence (completeDialogue, chosenAnswer, string.Empty);
		completeDialogue = completeDialogue.Replace ("/", string.Empty);
		continueButton.SetActive (true);


		// he will/she will remember this
		if (!PlayerManager.instance.saveGameInfo.learningEnglish && !lastChar.StartsWith("Turtle") && !lastChar.StartsWith("Raven")) {
			purpleWordTutorialText.transform.parent.gameObject.SetActive(true);
			if (DialogueManager.instance.maleCharacters.Contains (lastChar.ToLower ())) {
				purpleWordTutorialText.text = "He will remember this.";
			} else {
				purpleWordTutorialText.text = "She will remember this.";
			}

		}
	}

	/// <summary>
	/// Replaces only the final match and returns Source unchanged when Find is absent. For example
	/// ("a/b/a", "a", "") gives "a/b/".
	/// </summary>
	public static string ReplaceLastOccurrence(string Source, string Find, string Replace){
		 
		int Place = Source.LastIndexOf(Find);
		 
		if(Place == -1)
			return Source;
		 
		string result = Source.Remove( Place, Find.Length ).Insert( Place, Replace );
		return result;
	}

}
