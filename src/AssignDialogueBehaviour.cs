using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands each dialogue line "Speaker: sentence" to the character whose object is named after the
/// speaker; lines already used in this playthrough are left out.
/// </summary>
public class AssignDialogueBehaviour : MonoBehaviour
{
    public static AssignDialogueBehaviour instance;
    public List<NPCDialogue> characters = new List<NPCDialogue>();

    void Awake()
    {
        instance = this;
    }

    public void Init(bool reset)
    {
        if (reset)
        {
            foreach (NPCDialogue character in characters)
            {
                character.dialogue.Clear();
            }
        }

        List<string> usedSentences = PlayerManager.instance.saveGameInfo.usedSentences;
        foreach (string line in DialogueManager.instance.dialogueStrings)
        {
            // A question line is stored with the chosen answer only, so it is compared up to its "(".
            int answers = line.IndexOf('(');
            string question = answers < 0 ? null : line.Substring(0, answers + 1);
            if (question == null ? usedSentences.Contains(line)
                : usedSentences.Exists(used => used.StartsWith(question, System.StringComparison.Ordinal)))
            {
                continue;
            }
            string speaker = line.Split(':')[0].Trim();
            foreach (NPCDialogue character in characters)
            {
                if (character.name == speaker)
                {
                    character.dialogue.Add(line);
                }
            }
        }

        foreach (NPCDialogue character in characters)
        {
            if (character.dialogue.Count > 0)
            {
                character.canTalkTo = true;
                character.ui.SetActive(true);
            }
        }
    }
}
