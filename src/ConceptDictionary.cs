using System.Collections.Generic;

/// <summary>
/// The concepts that have pictures (word to three icon names), other accepted forms of words, and
/// the character names that are never offered as words to learn.
/// </summary>
public static class ConceptDictionary
{
    public static Dictionary<string, string> conceptDictionary = new Dictionary<string, string>
    {
        { "rabbit", "rabbit1,rabbit2,rabbit3" },
        { "sun", "sun1,sun2,sun3" },
        { "city", "city1,city2,city3" }
    };

    public static Dictionary<string, string> synonyms = new Dictionary<string, string>
    {
        { "rabbit", "bunny" }
    };

    public static List<string> names = new List<string>
    {
        "Raven", "Rabbit", "Turtle", "Lion", "Captain", "Crocodile", "Deer", "Donkey", "Painter"
    };

    public static List<string> selectableWords = new List<string>();

    /// <summary>
    /// The choice game's pool: the concept words the current locale translates, or their
    /// translations when learning English.
    /// </summary>
    public static void InitSelectableWords(bool learningEnglish)
    {
        selectableWords.Clear();
        foreach (string word in conceptDictionary.Keys)
        {
            if (!LocalizationManager.instance.HasTranslation(word))
            {
                continue;
            }
            selectableWords.Add(learningEnglish ? LocalizationManager.instance.Translate(word) : word);
        }
    }
}
