/*
 * For each language start, checks every loaded dialogue line against its translation, requiring
 * the sentence and its gloss to have the same word count when split on
 * DialogueManager.sepperators.
 */
using System.Linq;
using Xunit;

/// <summary>The game's data: no dialogue line is dropped for want of a translation, glosses aligned.</summary>
public class DataTests
{
    [Theory]
    [InlineData("Spanish")]
    [InlineData("Russian")]
    [InlineData("Arabic")]
    [InlineData("Deutsch", "Englisch")]
    public void EveryLineHasATranslationWithAnAlignedGloss(params string[] buttons)
    {
        var play = new Play();
        play.Run("wait 2");
        foreach (string button in buttons)
            play.Run("click " + button, "wait 0.5");
        Assert.Equal(11, DialogueManager.instance.dialogueStrings.Count);
        foreach (string line in DialogueManager.instance.dialogueStrings)
        {
            // The key is the text between the speaker's colon and any bracket. For example,
            // "Rabbit: Is the city good for a rabbit? (No.)" gives "Is the city good for a
            // rabbit?".
            string key = line.Split(':')[1].Split('(')[0].Trim();
            string[] parts = LocalizationManager.instance.Translate(key).Split('/');
            // When learning English, the key is compared with the first translated part.
            // Otherwise, all parts split on '/' are compared with each other.
            string[] sentences = PlayerManager.instance.saveGameInfo.learningEnglish ? new[] { key, parts[0] } : parts;
            int[] words = sentences.Select(s => s.Trim().Split(DialogueManager.sepperators).Length).ToArray();
            Assert.True(words.All(w => w == words[0]), key);
        }
    }
}
