/*
 * Checks the walking creatures that NPCMovementManager keeps in npcs and sleepingNpcs. The tests
 * cover spawning in a ring around the player, roaming near the origin, being moved back when left
 * far behind, thought bubbles with animal sounds that stop a creature when clicked, and half of
 * them sleeping at night. Time passes only through Play's wait command, so each check depends on
 * how many seconds have been waited.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Job 9: creatures.</summary>
public class CreatureTests
{
    [Fact]
    public void TwentyCreaturesSpawnInTheRingAroundThePlayerOutsideLockedDistricts()
    {
        var play = new Play();
        // Just 0.02 seconds after start, all twenty creatures exist, each 50 to 100 units from the
        // player and none in a locked district.
        play.Run("wait 0.02");
        var creatures = Engine.Objects.Select(o => o.GetComponent<NPCMovement>()).Where(c => c != null).ToList();
        Assert.Equal(20, creatures.Count);
        foreach (NPCMovement creature in creatures)
        {
            Assert.InRange(Vector3.Distance(creature.transform.position, PlayerMovement.instance.transform.position), 50f, 100f);
            Assert.False(GuideBehaviour.instance.PersonInWrongDistrict(creature.transform.position));
        }

        play.Run("wait 20");
        // The player stays at the origin, so after 20 seconds every creature is within 50.5 of it
        // and at least one is playing its walking animation.
        Assert.All(NPCMovementManager.instance.npcs, c => Assert.True(Vector3.Distance(c.transform.position, Vector3.zero) <= 50.5f));
        Assert.Contains(NPCMovementManager.instance.npcs, c => c.anims[0].GetBool("walking"));
    }

    [Fact]
    public void CreaturesLeftFarBehindAreMovedBackNearThePlayer()
    {
        var play = Play.Spanish();
        Transform player = PlayerMovement.instance.transform;
        player.position = new Vector3(200, 0, 200);
        // The player is moved to (200, 0, 200), and only creatures more than 250 away are checked.
        // NotEmpty guards against an empty list passing vacuously.
        var farAway = NPCMovementManager.instance.npcs.Where(c => Vector3.Distance(c.transform.position, player.position) > 250).ToList();
        Assert.NotEmpty(farAway);
        play.Run("wait 4");
        Assert.All(farAway, c => Assert.True(Vector3.Distance(c.transform.position, player.position) < 100f));

        player.position = new Vector3(5000, 0, 5000);
        play.Run("wait 4");
        // Even with the player at (5000, 0, 5000), each creature must end with its agent enabled
        // and not stuck reaching a destination.
        Assert.All(NPCMovementManager.instance.npcs, c => Assert.True(c.navMeshAgent.enabled && !c.busyReachingDestination));
    }

    [Fact]
    public void ANearCreatureThinksAloudAndItsBubbleStopsItUntilTheNextClick()
    {
        var play = Play.Spanish();
        string output = string.Empty;
        NPCMovement thinker = null;
        // Waits one second at a time, up to 80, until some creature shows a thought bubble. The
        // printed output is collected for the sound check.
        for (int i = 0; i < 80 && thinker == null; i++)
        {
            output += play.Run("wait 1");
            thinker = NPCMovementManager.instance.npcs.FirstOrDefault(c => c.thoughtBubble.activeSelf);
        }
        Assert.NotNull(thinker);
        string thought = thinker.thoughtBubble.GetComponentInChildren<TextMeshProUGUI>().text;
        Assert.Contains(thought, new[] { "El pintor encontró a alguien que ama sus cuadros. / The painter found NT someone who loves his paintings.", "Amo el sol. / Ilove the sun." });
        Assert.Matches("audio (Cat|Dog)\\(Clone\\): play (meow|woof)", output);

        play.Run("click ThoughtBubble");
        // Clicking the bubble makes it the manager's currentStoppedNPC, and the creature then
        // holds still for the next second.
        Assert.Same(thinker.thoughtBubble.GetComponent<WalkingNPCBubbleBehaviour>(), NPCMovementManager.instance.currentStoppedNPC);
        Vector3 stopped = thinker.transform.position;
        play.Run("wait 1");
        Assert.Equal(stopped, thinker.transform.position);

        // Clicking anywhere else clears the stopped creature, and it starts moving again.
        play.Run("click street", "wait 1");
        Assert.Null(NPCMovementManager.instance.currentStoppedNPC);
        Assert.NotEqual(stopped, thinker.transform.position);
    }

    [Fact]
    public void AtNightOnlyTenCreaturesStayAwakeUntilTheMorning()
    {
        var play = Play.Spanish();
        // After 100 seconds it is night. Ten creatures stay in npcs, and each one in sleepingNpcs
        // is inactive. Twelve seconds later it is morning: all have woken and all twenty are
        // active.
        play.Run("wait 100");
        Assert.Equal(DayNightCycleBehaviour.TimeOfDay.nighttime, DayNightCycleBehaviour.instance.timeOfDay);
        Assert.Equal(10, NPCMovementManager.instance.npcs.Count);
        Assert.All(NPCMovementManager.instance.sleepingNpcs, c => Assert.False(c.gameObject.activeSelf));

        play.Run("wait 12");
        Assert.Empty(NPCMovementManager.instance.sleepingNpcs);
        Assert.Equal(20, NPCMovementManager.instance.npcs.Count(c => c.gameObject.activeSelf));
    }
}
