/*
 * Plays the conversation exercise with the rabbit after a Spanish, German or Russian/Arabic start.
 * The first line is a concept game where the English word for a red word is typed, the second a
 * choose-word game with buttons, and the third a question with a yes/no answer. The step arrays
 * below answer the first two lines so that later tests can start at the line they need. Hearts are
 * counted from the active children of Lives: two at the start, and one is lost per wrong answer or
 * use of help. The last tests switch between native and Latin script.
 */
using System.Linq;
using ArabicSupport;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 6 and 7: the conversation exercise and native script.</summary>
public class ConversationTests
{
    /// <summary>
    /// Types the right answer, submits it, then presses Return again to continue and waits four
    /// seconds for the second line. That line is the choose-word game.
    /// </summary>
    static readonly string[] AnswerFirstLine = { "type rabbit", "key Return", "wait 1", "key Return", "wait 4" };
    /// <summary>
    /// Clicks the right button of the choose-word game, continues, and waits for the third line to
    /// be typed.
    /// </summary>
    static readonly string[] AnswerSecondLine = { "click i eat", "wait 1", "key Return", "wait 4" };

    /// <summary>
    /// Play.Find matches only objects active in the hierarchy, so hidden objects count as not
    /// shown.
    /// </summary>
    static bool Shown(string name) { return Play.Find(name) != null; }
    static int Hearts() { return Play.Find("Lives").transform.Cast<Transform>().Count(h => h.gameObject.activeSelf); }

    [Fact]
    public void TheConceptGameAsksForTheEnglishWordOfTheRedWord()
    {
        var play = Play.Spanish().TalkToRabbit();
        string screen = play.Screen();
        Assert.Contains("Sentence: Soy un <color=#B70000><b>conejo</b></color>.", screen);
        Assert.Contains("WordToLearn: Type the English word for conejo", screen);
        Assert.True(Shown("Picture1") && Shown("Picture2") && !Shown("Picture3"));
        Assert.Equal("rabbit2", Play.Find("Picture2").GetComponent<Image>().sprite.name);

        play.Run("type rabbit", "key Return", "wait 1");
        Assert.True(Shown("Picture3") && Shown("ContinueButton"));
        // The learned pair is stored with the English word as original and the Spanish word as
        // translation.
        Assert.Equal("conejo", PlayerManager.instance.saveGameInfo.vocabTranslated[PlayerManager.instance.saveGameInfo.vocabOriginal.IndexOf("rabbit")]);
    }

    [Fact]
    public void AWrongAnswerCostsAHeartAndLocksHelp()
    {
        var play = Play.Spanish().TalkToRabbit();
        // A wrong answer prints "Try again", takes one of the two hearts, locks Help, and keeps
        // the Continue button hidden.
        Assert.Contains("WordToLearn: Try again", play.Run("type hare", "key Return", "wait 1", "screen"));
        Assert.Equal(1, Hearts());
        Assert.False(Play.Find("Help").GetComponent<Button>().interactable);
        Assert.False(Shown("ContinueButton"));
    }

    [Fact]
    public void AnAnswerOfTwoWordsIsToldTheAnswerIsOneWord()
    {
        var play = Play.Spanish().TalkToRabbit();
        // A two-word answer gets its own message instead of "Try again".
        Assert.Contains("WordToLearn: The answer is only one word", play.Run("type big rabbit", "key Return", "wait 1", "screen"));
    }

    /// <summary>
    /// A synonym, an -ing form and a "to" form all count as right and keep both hearts. The -ing
    /// and "to" changes together ("ingrabbiting") do not.
    /// </summary>
    [Theory]
    [InlineData("bunny", true)]
    [InlineData("rabbiting", true)]
    [InlineData("to rabbit", true)]
    [InlineData("ingrabbiting", false)]
    public void SynonymsAndIngAndToFormsOfTheWordAreAccepted(string answer, bool accepted)
    {
        var play = Play.Spanish().TalkToRabbit();
        play.Run("type " + answer, "key Return", "wait 1");
        Assert.Equal(accepted, Shown("ContinueButton"));
        Assert.Equal(accepted ? 2 : 1, Hearts());
    }

    [Fact]
    public void TheSynonymOfAnotherWordIsWrong()
    {
        var play = Play.Spanish().TalkToRabbit();
        // After the first two lines, the third line's red word is "city", so "bunny", a synonym of
        // "rabbit", is wrong there.
        play.Run(AnswerFirstLine.Concat(AnswerSecondLine).ToArray());
        Assert.Contains("WordToLearn: Try again", play.Run("type bunny", "key Return", "wait 1", "screen"));
        Assert.Equal(1, Hearts());
    }

    [Fact]
    public void HeartsBeyondTheMaximumAreHidden()
    {
        var play = Play.Spanish();
        // maxLives is lowered before the conversation opens, and then no heart shows at all.
        PlayerManager.instance.maxLives = 0;
        play.TalkToRabbit();
        Assert.Equal(0, Hearts());
    }

    [Fact]
    public void HelpShowsTheThirdPictureForAHeartAndNoHeartsEndTheGame()
    {
        var play = Play.Spanish().TalkToRabbit();
        // Help reveals the third picture for one heart. One wrong answer afterwards leaves none:
        // the game ends, offers Continue, and does not save the wrong word.
        play.Run("click Help", "wait 1");
        Assert.True(Shown("Picture3"));
        Assert.Equal(1, Hearts());

        string screen = play.Run("type hare", "key Return", "wait 1", "screen");
        Assert.Contains("WordToLearn: No guesses remaining", screen);
        Assert.True(Shown("ContinueButton"));
        Assert.DoesNotContain("hare", PlayerManager.instance.saveGameInfo.vocabOriginal);
    }

    [Fact]
    public void TheChooseWordGameColoursTheChoiceAndSavesTheRightWord()
    {
        var play = Play.Spanish().TalkToRabbit();
        play.Run(AnswerFirstLine.Take(3).ToArray());
        // The seed is set after the first answer and before the choose-word game is built. This
        // fixes the button order, and with seed 1 the right button is the third.
        Random.InitState(1);
        string screen = play.Run(AnswerFirstLine.Skip(3).Concat(new[] { "screen" }).ToArray());
        Assert.Contains("ChooseWordPrompt: What do you think \"Como\" means?", screen);
        var buttons = Play.Find("ButtonParent").transform.Cast<Transform>().ToList();
        Assert.Equal(3, buttons.Count);
        Assert.Equal("i eat", buttons[2].GetComponentInChildren<Text>().text);
        Transform right = buttons.Single(b => b.GetComponentInChildren<Text>().text == "i eat");
        Transform wrong = buttons.First(b => b != right);

        play.Run("click " + wrong.GetComponentInChildren<Text>().text);
        // A wrong choice turns that button light red. The heart is lost only after the one-second
        // wait.
        Assert.Equal(new Color(1, 0.6f, 0.6f, 1), wrong.GetComponent<Image>().color);
        play.Run("wait 1");
        Assert.Equal(1, Hearts());

        play.Run("click i eat");
        Assert.Equal(new Color(0.6f, 1, 0.6f, 1), right.GetComponent<Image>().color);
        Assert.Contains("I eat", PlayerManager.instance.saveGameInfo.vocabOriginal);
        Assert.True(Shown("ContinueButton"));
    }

    [Fact]
    public void AQuestionIsAnsweredAndTheLineIsStoredWithTheAnswerKept()
    {
        var play = Play.Spanish().TalkToRabbit();
        play.Run(AnswerFirstLine.Concat(AnswerSecondLine).ToArray());
        // Typing "city" answers the question with "Yes."; "Other answer" swaps the reply to "No.";
        // and Answer confirms it with a hint.
        Assert.Contains("PlayerSpeech: Yes.", play.Run("type city", "key Return", "wait 1", "screen"));
        Assert.Contains("PlayerSpeech: No.", play.Run("click Other answer", "screen"));
        Assert.Contains("PurpleHintText: He will remember this.", play.Run("click Answer", "screen"));

        play.Run("click Continue");
        // Each finished line is appended to usedSentences with the chosen answer in brackets and a
        // trailing newline.
        Assert.Contains("Rabbit: Is the city good for a rabbit? (No.)\n", PlayerManager.instance.saveGameInfo.usedSentences);

        PlayerManager.instance.SaveGame();
        // A new Play on the same prefs file loads the save, and the rabbit then has no lines left.
        new Play(play.prefs).Run("wait 1");
        Assert.Empty(Play.Find("Rabbit").GetComponent<NPCDialogue>().dialogue);
    }

    [Fact]
    public void ContinueGoesThroughTheLinesAndThenHandsBackTheCity()
    {
        var play = Play.Spanish();
        Assert.Contains("audio Voice: play Rabbit Soy un conejo", play.Run("click Rabbit", "wait 5"));
        // Listen replays the same voice line that opening the conversation played.
        Assert.Contains("audio Voice: play Rabbit Soy un conejo", play.Run("click Listen"));
        play.Run(AnswerFirstLine.Concat(AnswerSecondLine).ToArray());

        string third = play.Screen();
        // "conejo", learned on the first line, is shown in later lines as a link coloured with six
        // hex digits and an FF alpha.
        Assert.Matches("un <color=#[0-9A-F]{6}FF><link=id_01>conejo</link></a></color>\\?", third);
        play.Run("type city", "key Return", "wait 1", "click Answer", "click Continue");
        // The last Continue gives movement back at once. The conversation closes and the camera is
        // unparented two seconds later.
        Assert.True(PlayerMovement.instance.canMove);
        play.Run("wait 2");
        Assert.Null(Play.Find("Conversation"));
        Assert.Null(CameraBehaviour.instance.transform.parent);
        Vector3 before = PlayerMovement.instance.transform.position;
        play.Run("walk 0 1 1");
        Assert.NotEqual(before, PlayerMovement.instance.transform.position);
    }

    [Fact]
    public void LearningEnglishAsksForTheGermanWord()
    {
        var play = new Play();
        // Choosing Deutsch and then Englisch sets up learning English with German as the native
        // language.
        play.Run("wait 2", "click Deutsch", "wait 0.5", "click Englisch", "wait 7");
        string screen = play.TalkToRabbit().Screen();
        Assert.Contains("WordToLearn: Schreibe das deutsche Wort für \"rabbit\"", screen);
        play.Run("type hase", "key Return", "wait 1");
        Assert.True(Shown("ContinueButton"));
        // When learning English the pair is reversed: the German word is the original and the
        // English word the translation. The lowercase "hase" is still accepted.
        Assert.Equal("rabbit", PlayerManager.instance.saveGameInfo.vocabTranslated[PlayerManager.instance.saveGameInfo.vocabOriginal.IndexOf("Hase")]);
    }

    [Fact]
    public void RussianSwapsToCyrillicAndBack()
    {
        var play = new Play();
        play.Run("wait 2", "click Russian", "wait 7");
        // The label names the script the swap will switch to: Cyrillic letters while Latin shows,
        // and "ABC" while Cyrillic shows.
        Assert.Contains("ScriptLabel: БГД", play.TalkToRabbit().Screen());

        string cyrillic = play.Run("click SwapScript", "screen");
        // The Cyrillic sentence marks the red word with colour only, while the Latin one also
        // makes it bold.
        Assert.Contains("Sentence: Я <color=#B70000>кролик</color>.", cyrillic);
        Assert.Contains("WordToLearn: Type the English word for кролик", cyrillic);
        Assert.Contains("ScriptLabel: ABC", cyrillic);
        Assert.True(PlayerManager.instance.saveGameInfo.showNativeScript);

        string latin = play.Run("click SwapScript", "screen");
        Assert.Contains("Sentence: Ya <color=#B70000><b>krolik</b></color>.", latin);
        Assert.Contains("ScriptLabel: БГД", latin);

        string learned = play.Run("click SwapScript", "type rabbit", "key Return", "wait 1", "screen");
        // Once "rabbit" is learned, the word becomes a link in CC00CCFF.
        Assert.Contains("Sentence: Я <color=#CC00CCFF><link=id_01>кролик</link></a></color>.", learned);
    }

    [Fact]
    public void ArabicIsShapedOrderedRightAlignedAndKeptForTheNextLine()
    {
        var play = new Play();
        play.Run("wait 2", "click Arabic", "wait 7");
        play.TalkToRabbit().Run("click SwapScript");
        var sentence = Play.Find("Sentence").GetComponent<TextMeshProUGUI>();
        // Arabic words are shaped by ArabicFixer and set in reverse order, with the full stop
        // first, so the sentence reads right to left.
        Assert.Equal("." + "<color=#B70000>" + ArabicFixer.Fix("أرنب") + "</color> " + ArabicFixer.Fix("أنا"), sentence.text);
        Assert.Equal(TextAlignmentOptions.Right, sentence.alignment);
        Assert.Equal(ArabicFixer.Fix("أرنب Type the English word for "), Play.Find("WordToLearn").GetComponent<Text>().text);

        play.Run(AnswerFirstLine);
        // After the first line the next sentence is still in Arabic script, so the swap holds
        // across lines.
        Assert.Contains(ArabicFixer.Fix("الجزر"), Play.Find("Sentence").GetComponent<TextMeshProUGUI>().text);
    }
}
