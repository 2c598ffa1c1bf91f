/*
 * Stores player progress in PlayerPrefs as XML-serialized SaveGameInfo. Each save has its own
 * "multipleSaveGame"+index key, alongside a "numberOfSaveGames" count and a single "saveGameInfo"
 * key that holds the current save. Awake loads every slot and takes the first one flagged
 * isLatestSaveGame as current. Without a flagged slot it creates a fresh save, or moves an old
 * single-key save into slot 0. SaveGame and SetSaveGameAsLatest flag one slot and clear the flag
 * on the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// XmlSerializer writes these public fields and rebuilds them on load.
/// </summary>
[Serializable]
public class SaveGameInfo
{
    public Vector3 lastPosition;
    public List<string> vocabOriginal = new List<string>();
    public List<string> vocabTranslated = new List<string>();
    public List<string> nativeScriptDic = new List<string>();
    public bool alreadyKnowsRainWord = false;
    public bool alreadyKnowsSnowWord = false;
    public bool alreadyKnowsWindWord = false;
    public bool hasMousedOverPurpleWord = false;
    public string chosenLanguage;
    public bool showNativeScript;
    public bool learningEnglish;
    public bool guideNPCTutorial = false;
    public bool guidePopUpTutorial = false;
    public List<string> usedSentences = new List<string>();
    public List<string> signs = new List<string>();
    public DateTime lastDayPlayedRaven, lastDayPlayedRabbit, lastDayPlayedTurtle, lastDayPlayedLion, lastDayPlayedCaptain,
        lastDayPlayedCrocodile, lastDayPlayedDeer, lastDayPlayedMantisMale, lastDayPlayedMantisFemale, lastDayPlayedOldMan,
        lastDayPlayedDonkey, lastDayPlayedPainter, lastDayPlayedGirl, lastDayPlayedAfraidBoy, lastDayPlayedLover, 
        lastDayPlayedLonelyBoy, lastDayPlayedNewcomer;

    public DateTime dayUnlocked2ndDistrict, dayUnlocked3rdDistrict, dayUnlocked4thDistrict, dayUnlocked5hDistrict;

    public float soundVolume;
    public float musicVolume;
    public bool shadowsDisabled;
    public float textSize;
    public int charsTalkedTo;
    public bool isLatestSaveGame = false;
    public bool isFirstPlayThrough = true;
}

public class PlayerManager : MonoBehaviour
{
    public int numberOfSaveGames = 0;
    /// <summary>
    /// Serves both as the index into multipleSaveGames and as the numeric suffix of the slot's
    /// PlayerPrefs key.
    /// </summary>
    public int currentSaveGameNumber = 0;
    public List<SaveGameInfo> multipleSaveGames = new List<SaveGameInfo>();
    public SaveGameInfo saveGameInfo;
    public static PlayerManager instance;

    internal int lives = 2;
    [HideInInspector]
    public int maxLives;

    public bool deleteSaveGame;

    public AudioMixer mixer;

    public List<PlaythroughVariationBehaviour> playthroughVariations = new List<PlaythroughVariationBehaviour>();

    void Awake()
    {
        // maxLives keeps the starting value of lives (2).
        maxLives = lives;
        instance = this;
        // Wipes every PlayerPrefs key, not just the saves, and skips loading.
        if (deleteSaveGame)
        {
            Debug.Log("deleting save game");
            PlayerPrefs.DeleteAll();
            return;
        }
        bool foundLatestSaveGame = false;

        Debug.Log("haskey:" + PlayerPrefs.HasKey("numberOfSaveGames"));
        if (PlayerPrefs.HasKey("numberOfSaveGames"))
        {
            numberOfSaveGames = PlayerPrefs.GetInt("numberOfSaveGames");
            Debug.Log("number of saved games:" + numberOfSaveGames);
            for (int i = 0; i < numberOfSaveGames; i++)
            {
                var deserializer = new XmlSerializer(typeof(SaveGameInfo));
                string serializedInfo = PlayerPrefs.GetString("multipleSaveGame" + i);
                // An empty slot string adds a null placeholder, so list positions keep matching
                // slot numbers.
                if (string.IsNullOrEmpty(serializedInfo))
                {
                    multipleSaveGames.Add(null);
                    continue;
                }

                multipleSaveGames.Add(deserializer.Deserialize(new StringReader(serializedInfo)) as SaveGameInfo);
            }
            if (multipleSaveGames != null && multipleSaveGames.Count > 0)
            {
                int index = 0;
                foreach (SaveGameInfo info in multipleSaveGames)
                {
                    if (info != null)
                    {
                        if (info.isLatestSaveGame == true)
                        {
                            Debug.Log("found latest save game to load, number: " + index);
                            foundLatestSaveGame = true;
                            saveGameInfo = info;
                            currentSaveGameNumber = index;
                            // The loop breaks before index++, so index holds the flagged slot's
                            // position.
                            break;
                        }
                    }

                    index++;
                }
            }


            if (!foundLatestSaveGame)
            {
                Debug.Log("player is starting new save game");
                // Removing the single key sends the code below into the fresh-save branch.
                PlayerPrefs.DeleteKey("saveGameInfo");
            }
        }
        if (foundLatestSaveGame == false)
        {
            if (!PlayerPrefs.HasKey("saveGameInfo"))
            {
                //starting new save game
                var serializer = new XmlSerializer(typeof(SaveGameInfo));
                saveGameInfo = new SaveGameInfo();
                var writer = new StringWriter();
                serializer.Serialize(writer, saveGameInfo);
                var serializedInfo = writer.ToString();

                PlayerPrefs.SetString("saveGameInfo", serializedInfo);

                // The list already holds one entry per stored slot, so this new entry sits at the
                // index that currentSaveGameNumber is given below.
                multipleSaveGames.Add(saveGameInfo);
                if (PlayerPrefs.HasKey("numberOfSaveGames"))
                {
                    Debug.Log("creating new savegame from menu");
                    numberOfSaveGames = PlayerPrefs.GetInt("numberOfSaveGames");

                    // The count stored is reused as the new slot index; it goes up when the player
                    // chooses this save's language (ChooseLanguageSceneBehaviour.SelectLanguage).
                    PlayerPrefs.SetString("multipleSaveGame" + numberOfSaveGames, serializedInfo);
                    PlayerPrefs.SetInt("numberOfSaveGames", numberOfSaveGames);

                    currentSaveGameNumber = numberOfSaveGames;
                }
                else
                {
                    Debug.Log("creating new savegame from scratch");
                    PlayerPrefs.SetString("multipleSaveGame" + 0, serializedInfo);
                    PlayerPrefs.SetInt("numberOfSaveGames", 0);

                    currentSaveGameNumber = 0;
                }
            }
            else
            {
                // Reached only when "saveGameInfo" exists but no slot count does. The save becomes
                // slot 0 in memory, but multipleSaveGame0 is not written until SaveGame runs.
                Debug.Log("getting old save game");
                var deserializer = new XmlSerializer(typeof(SaveGameInfo));
                var serializedInfo = PlayerPrefs.GetString("saveGameInfo");
                saveGameInfo = deserializer.Deserialize(new StringReader(serializedInfo)) as SaveGameInfo;

                //reset sounds to the ones the player has chosen
                mixer.SetFloat("musicVol", saveGameInfo.musicVolume);
                mixer.SetFloat("uiVol", saveGameInfo.soundVolume);
                mixer.SetFloat("sfxVol", saveGameInfo.soundVolume);
                // This save is the only one in memory, so it is flagged as the latest.
                saveGameInfo.isLatestSaveGame = true;
                multipleSaveGames.Add(saveGameInfo);
                numberOfSaveGames = 1;
                PlayerPrefs.SetInt("numberOfSaveGames", numberOfSaveGames);
                currentSaveGameNumber = 0;
                Debug.Log("number of saved games:" + numberOfSaveGames);
            }
        }
    }

    /// <summary>
    /// Unless a new game is starting, this save is flagged latest and the others are unflagged. The
    /// player's position is recorded, and the same XML goes to both the single key and this save's
    /// slot. The stored count is rewritten unchanged.
    /// </summary>
    public void SaveGame(bool startingNewGame = false)
    {
        if (!startingNewGame)
        {
            saveGameInfo.isLatestSaveGame = true;
            UnflagOtherSaveGames(currentSaveGameNumber);
        }
        saveGameInfo.lastPosition = PlayerMovement.instance.transform.position;
        var serializer = new XmlSerializer(typeof(SaveGameInfo));
        var writer = new StringWriter();
        serializer.Serialize(writer, saveGameInfo);
        var serializedInfo = writer.ToString();

        PlayerPrefs.SetString("saveGameInfo", serializedInfo);
        Debug.Log("saving game... current save game number: " + currentSaveGameNumber);

        Debug.Log(multipleSaveGames);
        // A slot deleted earlier in this session is filled back in with the current save object.
        if (multipleSaveGames[currentSaveGameNumber] == null)
        {
            multipleSaveGames[currentSaveGameNumber] = new SaveGameInfo();
            multipleSaveGames[currentSaveGameNumber] = saveGameInfo;
        }
        PlayerPrefs.SetString("multipleSaveGame" + currentSaveGameNumber, serializedInfo);
        PlayerPrefs.SetInt("numberOfSaveGames", numberOfSaveGames);
    }

    /// <summary>
    /// Flags and writes only the chosen slot, plus any slot it unflags. saveGameInfo and
    /// currentSaveGameNumber stay as they are, and the flagged slot is what the next Awake loads.
    /// </summary>
    public void SetSaveGameAsLatest(int index) {
        multipleSaveGames[index].isLatestSaveGame = true;
        UnflagOtherSaveGames(index);

        var serializer = new XmlSerializer(typeof(SaveGameInfo));
        var writer = new StringWriter();
        serializer.Serialize(writer, multipleSaveGames[index]);
        Debug.Log("setting save as latest: ... current save game number: " + index);

        Debug.Log(multipleSaveGames);
        PlayerPrefs.SetString("multipleSaveGame" + index, writer.ToString());
    }

    /// <summary>
    /// Only one slot is flagged latest, since loading takes the first flagged slot.
    /// </summary>
    private void UnflagOtherSaveGames(int index)
    {
        // Null slots are skipped, and only slots whose flag actually changes are written back.
        for (int i = 0; i < multipleSaveGames.Count; i++)
        {
            if (i != index && multipleSaveGames[i] != null && multipleSaveGames[i].isLatestSaveGame)
            {
                multipleSaveGames[i].isLatestSaveGame = false;
                var writer = new StringWriter();
                new XmlSerializer(typeof(SaveGameInfo)).Serialize(writer, multipleSaveGames[i]);
                PlayerPrefs.SetString("multipleSaveGame" + i, writer.ToString());
            }
        }
    }

    /// <summary>
    /// New game plus keeps the current save but resets the position, clears usedSentences, marks it
    /// as not the first playthrough and saves it as the latest. Otherwise the slot is cleared in
    /// memory and in PlayerPrefs; Awake then reads the slot as empty and adds a null placeholder,
    /// and the slot count stays the same.
    /// </summary>
    public void DeleteSaveGame(bool newGamePlus, int index = 0)
    {
        Debug.Log("deleting save game. newgameplus?" + newGamePlus);
        if (newGamePlus)
        {
            saveGameInfo.lastPosition = Vector3.zero;
            saveGameInfo.usedSentences.Clear();
            saveGameInfo.isFirstPlayThrough = false;
            SaveGame();
        }
        else
        {
            multipleSaveGames[index] = null;
            PlayerPrefs.SetString("multipleSaveGame" + index, null);
        }
    }
}
