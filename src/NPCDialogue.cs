using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character the player can talk to: its queued dialogue lines, its talk marker, and for the
/// captain the end of the game.
/// </summary>
public class NPCDialogue : MonoBehaviour
{
    public static NPCDialogue captainDialogue;
    public List<string> dialogue = new List<string>();
    public bool canTalkTo;
    public GameObject ui;
    public bool endGameSequence;
    public List<Transform> positions = new List<Transform>();

    void Awake()
    {
        if (name == "Captain")
        {
            captainDialogue = this;
        }
    }

    public void GoToNewPosition()
    {
        if (positions.Count > 0)
        {
            transform.position = positions[Random.Range(0, positions.Count)].position;
        }
    }

    /// <summary>
    /// After the captain's last line, clicking him again boards the ship.
    /// </summary>
    public void EndGameSequence()
    {
        endGameSequence = true;
        canTalkTo = true;
        ui.SetActive(true);
    }

    public void EndGameClick()
    {
        PlayerManager.instance.DeleteSaveGame(true);
        PlayerMovement.instance.HopOnBoat();
    }
}
