/*
 * Covers the start of the game. The language menu lists native and learnable languages, and
 * hovering shows a sentence count. Choosing a language stands the player up, moves the camera and
 * saves slot 0. Later starts on the same prefs file skip the menu and restore the latest slot,
 * remaining lines and position. An old single-slot save becomes slot 0, and numbered slots stay in
 * place when one is deleted. Saved and Slot read the prefs file itself, while PlayerManager shows
 * the in-memory state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-3: start and save games, the language menu, choosing a language.</summary>
public class StartTests
{
    [Fact]
    public void MenuShowsNativeAndLearnLanguagesAndHoverTellsTheSentenceCount()
    {
        var play = new Play();
        // At half a second the language labels are not shown yet, but the first-playthrough text
        // is, and the city edge is not rendered.
        string first = play.Run("wait 0.5", "screen");
        Assert.DoesNotContain("Spanish", first);
        Assert.Contains("FirstPlaythrough: A stranger arrives in the city.", first);
        Assert.DoesNotContain("The city remembers you.", first);
        Assert.DoesNotContain("GuideHint", first);
        Assert.False(Play.Find("CityEdge").GetComponent<MeshRenderer>().enabled);

        string screen = play.Run("wait 1.5", "screen");
        string[] lines = screen.Split('\n');
        // The menu lists English before Deutsch. Spanish comes right after the "Official" heading,
        // and Arabic and Russian come after "Unofficial".
        int official = System.Array.FindIndex(lines, l => l.EndsWith(": Official"));
        int unofficial = System.Array.FindIndex(lines, l => l.EndsWith(": Unofficial"));
        Assert.True(System.Array.FindIndex(lines, l => l.EndsWith(": English")) < System.Array.FindIndex(lines, l => l.EndsWith(": Deutsch")));
        Assert.Equal("Label: Spanish", lines[official + 1]);
        Assert.Equal(new[] { "Label: Arabic", "Label: Russian" }, lines.Skip(unofficial + 1).Take(2));

        Assert.Contains("Details: Russian currently has 6 translated sentences.", play.Run("hover Russian", "screen"));
        // Unhovering clears the sentence count within a second.
        Assert.DoesNotContain("translated sentences", play.Run("unhover Russian", "wait 1", "screen"));
    }

    [Fact]
    public void ChoosingALanguageStandsThePlayerUpAndSavesSlotZero()
    {
        var play = new Play();
        play.Run("wait 2", "click Spanish", "wait 3");
        // Three seconds after choosing, the model has stood up, but the player cannot walk yet and
        // the camera has not reached its rest position.
        Assert.Equal("standUp", Play.Find("Model").GetComponent<Animator>().lastTrigger);
        Vector3 start = PlayerMovement.instance.transform.position;
        play.Run("walk 0 1 1");
        Assert.Equal(start, PlayerMovement.instance.transform.position);
        Assert.NotEqual(new Vector3(-0.66f, 3.8f, 2.5f), CameraBehaviour.instance.transform.position);
        Assert.Null(Play.Find("GuideHint"));

        play.Run("wait 3");
        // Three seconds later the camera is at rest, the guide hint shows and walking works.
        Assert.Equal(new Vector3(-0.66f, 3.8f, 2.5f), CameraBehaviour.instance.transform.position);
        Assert.NotNull(Play.Find("GuideHint"));
        play.Run("walk 0 1 1");
        Assert.True(PlayerMovement.instance.transform.position.z > start.z + 1);

        // Saved returns the JSON value as text, so the slot count reads "1".
        Assert.Equal("1", play.Saved("numberOfSaveGames"));
        Assert.Equal("spanish", play.Slot(0).chosenLanguage);
        Assert.True(play.Slot(0).isLatestSaveGame);
    }

    [Fact]
    public void ASecondStartSkipsTheMenuAndLoadsTheLatestSlot()
    {
        var first = Play.Spanish();
        var second = new Play(first.prefs);
        // A second start on the first run's prefs file skips the menu, loads slot 0 in Spanish,
        // and allows walking at once.
        second.Run("wait 1");
        Assert.Null(Play.Find("ChooseLanguage"));
        Assert.Equal("spanish", LocalizationManager.instance.GetLanguage());
        Assert.Equal(0, PlayerManager.instance.currentSaveGameNumber);
        Assert.NotNull(Play.Find("GuideHint"));
        second.Run("walk 0 1 1");
        Assert.True(PlayerMovement.instance.transform.position.z > 1);
    }

    [Fact]
    public void ALaterStartGivesOutOnlyUnusedLinesWhereThePlayerLeft()
    {
        var play = Play.Spanish().TalkToRabbit();
        play.Run("type rabbit", "key Return", "wait 1", "click Continue", "wait 1");
        PlayerManager.instance.SaveGame();
        Vector3 left = PlayerMovement.instance.transform.position;

        new Play(play.prefs).Run("wait 1");
        // After one finished line, the saved game gives the rabbit only its two unused lines and
        // puts the player back where they were.
        Assert.Equal(2, Play.Find("Rabbit").GetComponent<NPCDialogue>().dialogue.Count);
        Assert.Equal(left, PlayerMovement.instance.transform.position);
    }

    [Fact]
    public void ADeutschSpeakerLearnsEnglishWithTheGermanLocale()
    {
        var play = new Play();
        string screen = play.Run("wait 2", "click Deutsch", "wait 0.5", "screen");
        Assert.Contains("WantToLearn: Ich möchte lernen", screen);
        Assert.Contains("Label: Englisch", screen);
        Assert.DoesNotContain("Spanish", screen);

        play.Run("click Englisch", "wait 1");
        Assert.True(PlayerManager.instance.saveGameInfo.learningEnglish);
        Assert.Equal("deutsch", PlayerManager.instance.saveGameInfo.chosenLanguage);
        // A German speaker learning English gets German translations, so "rabbit" becomes "Hase".
        Assert.Equal("Hase", LocalizationManager.instance.Translate("rabbit"));
    }

    [Fact]
    public void AnOldSingleSlotSaveBecomesSlotZero()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "old-" + System.Guid.NewGuid().ToString("N"));
        // Writes a save under the single old key "saveGameInfo". The next start must move it to
        // slot 0 and set the slot count to 1.
        File.WriteAllText(prefs, System.Text.Json.JsonSerializer.Serialize(new { saveGameInfo = Play.Xml(new SaveGameInfo { chosenLanguage = "spanish" }) }));

        var play = new Play(prefs);
        play.Run("wait 1");
        Assert.Equal("1", play.Saved("numberOfSaveGames"));
        Assert.True(play.Slot(0).isLatestSaveGame);
        Assert.Equal("spanish", play.Slot(0).chosenLanguage);
    }

    [Fact]
    public void SaveSlotsKeepTheirNumbersWhenOneIsDeleted()
    {
        var play = Play.Spanish();
        // Adds slots 1 and 2 and a count of three next to slot 0, so the next start sees three
        // slots.
        PlayerPrefs.SetString("multipleSaveGame1", Play.Xml(new SaveGameInfo { chosenLanguage = "russian" }));
        PlayerPrefs.SetString("multipleSaveGame2", Play.Xml(new SaveGameInfo { chosenLanguage = "arabic" }));
        PlayerPrefs.SetInt("numberOfSaveGames", 3);

        var next = new Play(play.prefs);
        // The new start loads slot 0, the latest. Setting slot 2 as latest moves the flag in the
        // file, and a plain SaveGame of slot 0 takes it back.
        Assert.Equal(0, PlayerManager.instance.currentSaveGameNumber);
        PlayerManager.instance.SetSaveGameAsLatest(2);
        Assert.True(next.Slot(2).isLatestSaveGame);
        Assert.False(next.Slot(0).isLatestSaveGame);
        next.Run("wait 1");
        PlayerManager.instance.SaveGame();
        Assert.False(next.Slot(2).isLatestSaveGame);
        PlayerManager.instance.SetSaveGameAsLatest(2);
        // Deleting slot 0 leaves its key as an empty string, so the other slots keep their
        // numbers. On reload slot 0 is null, and the latest slot, 2, loads in Arabic.
        PlayerManager.instance.DeleteSaveGame(false, 0);
        Assert.Equal(string.Empty, next.Saved("multipleSaveGame0"));

        new Play(play.prefs).Run("wait 1");
        Assert.Null(PlayerManager.instance.multipleSaveGames[0]);
        Assert.Equal("russian", PlayerManager.instance.multipleSaveGames[1].chosenLanguage);
        Assert.Equal(2, PlayerManager.instance.currentSaveGameNumber);
        Assert.Equal("arabic", LocalizationManager.instance.GetLanguage());
    }
}
