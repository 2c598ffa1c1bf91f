/*
 * Plays the captain's lines through to the end of the game and checks that the new playthrough
 * keeps progress flags but resets the used lines. Also checks that jumping to a named dialogue
 * knot loads only that knot's lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 11 and 12: the end of the game, dialogue knots.</summary>
public class EndTests
{
    [Fact]
    public void AfterTheCaptainsLastLineTheShipSailsAndANewPlaythroughBegins()
    {
        var play = Play.Spanish();
        // Answers the captain's lines. Afterwards the captain is flagged for the end-game
        // sequence, and the next click sails the ship off.
        play.Run("click Captain", "wait 40", "type city", "key Return", "wait 1", "key Return", "wait 4", "key Return", "wait 3");
        Assert.True(Play.Find("Captain").GetComponent<NPCDialogue>().endGameSequence);

        play.Run("click Captain", "wait 5.5");
        Assert.True(Play.Find("Ship").transform.position.x < -116);
        Assert.NotNull(Play.Find("Fader"));

        play.Run("wait 3");
        // After the fade, slot 0 is a later playthrough with used lines cleared. The menu is
        // skipped, the rabbit has its three lines back, and the "Subsequent" intro replaces
        // "FirstPlaythrough".
        Assert.False(play.Slot(0).isFirstPlayThrough);
        Assert.Empty(play.Slot(0).usedSentences);
        Assert.Null(Play.Find("ChooseLanguage"));
        Assert.Equal(3, Play.Find("Rabbit").GetComponent<NPCDialogue>().dialogue.Count);
        Assert.NotNull(Play.Find("Subsequent"));
        Assert.Null(Play.Find("FirstPlaythrough"));
    }

    [Fact]
    public void GoingToAKnotReadsThatKnotsLines()
    {
        new Play().Run("wait 0.1");
        DialogueManager.instance.GoToKnot("harbour");
        // GoToKnot replaces dialogueStrings with just the harbour knot's single line.
        Assert.Equal(new[] { "Captain: The harbour is quiet.\n" }, DialogueManager.instance.dialogueStrings);
    }
}
