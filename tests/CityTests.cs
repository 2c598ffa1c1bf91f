/*
 * Drives a fresh Spanish game through Play's command host and checks the street: walking, and the
 * footstep sound the ground picks; clicking a character to walk up to it and open the
 * conversation; clicking objects for their word pop-up; collecting signs; and the broken bridge
 * pop-up. Each test builds its own Play, which resets static fields and uses a new prefs file, so
 * no state carries between tests. Assertions read the text Run prints, the active objects that
 * Play.Find returns, and the PlayerMovement and PlayerManager singletons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4, 5 and 8: walking, talking to a character, objects.</summary>
public class CityTests
{
    [Fact]
    public void WalkingFollowsTheCameraAndTheGroundPicksTheFootsteps()
    {
        var play = Play.Spanish();
        // The player starts at the origin, so after walking with 0 1 2 the position must be more
        // than 3.5 along z with x still near zero.
        string street = play.Run("walk 0 1 2");
        Vector3 p = PlayerMovement.instance.transform.position;
        Assert.True(p.z > 3.5f && Mathf.Abs(p.x) < 0.01f);
        Assert.Contains("audio Footsteps: play concrete", street);
        // Footsteps stop as the walk ends, so the stop line is the last one printed.
        Assert.EndsWith("audio Footsteps: stop concrete\n", street);
        play.Run("wait 1");
        // After a second's wait with no input, the position must not drift from where the walk
        // ended.
        Assert.Equal(p, PlayerMovement.instance.transform.position);

        Assert.Contains("audio Footsteps: play sand", play.Run("walk 1 0 17"));
        Assert.Contains("audio Footsteps: play grass", play.Run("walk -1 0 32"));
        // Clicking the street must not start any footstep sound.
        Assert.DoesNotContain("Footsteps", play.Run("click street", "wait 1"));
    }

    [Fact]
    public void ClickingACharacterWalksToItAndOpensTheConversation()
    {
        var play = Play.Spanish();
        play.Run("click Rabbit", "wait 1");
        // One second in, the player has left the origin but the conversation is not open yet,
        // because walking comes first.
        Assert.True(PlayerMovement.instance.transform.position.magnitude > 1);
        Assert.Null(Play.Find("Conversation"));

        string screen = play.Run("wait 4", "screen");
        float distance = Vector3.Distance(PlayerMovement.instance.transform.position, Play.Find("Rabbit").transform.position);
        // The expected stop distance is 2 plus the collider's bounds diagonal minus 2.5. A
        // diagonal of 1.5 gives 2 + 1.5 - 2.5 = 1.0, and the check below then accepts 0.9 to 1.0.
        float stopDistance = 2f + Play.Find("Rabbit").GetComponent<CapsuleCollider>().bounds.size.magnitude - 2.5f;
        Assert.InRange(distance, stopDistance - 0.1f, stopDistance);
        Assert.False(Play.Find("Rabbit").GetComponent<NPCDialogue>().ui.activeSelf);
        Assert.Contains("Sentence: Soy un <color=#B70000><b>conejo</b></color>.", screen);
        Assert.False(PlayerMovement.instance.canMove);
    }

    [Fact]
    public void ACharacterWithoutLinesIsNotWalkedTo()
    {
        var play = Play.Spanish();
        play.Run("click Lion", "wait 2");
        // A character with no lines is not walked to, so the player stays exactly at the origin.
        Assert.Equal(Vector3.zero, PlayerMovement.instance.transform.position);
        Assert.Null(Play.Find("Conversation"));
    }

    [Fact]
    public void ClickingATranslatedObjectShowsAndLearnsItsWord()
    {
        var play = Play.Spanish();
        Material paint = Play.Find("Bench").GetComponent<MeshRenderer>().sharedMaterials[0];
        Assert.Equal("Bench paint outline", paint.name);
        Assert.Contains("cursor: hand", play.Run("hover Bench", "screen"));

        string screen = play.Run("click Bench", "screen");
        Assert.Contains("Word: Bench", screen);
        Assert.Contains("Translation: banco", screen);
        Assert.Equal("Bench paint", Play.Find("Bench").GetComponent<MeshRenderer>().sharedMaterials[0].name);
        // vocabOriginal and vocabTranslated are parallel lists, so the index of "Bench" in one
        // finds "banco" in the other.
        Assert.Equal("banco", PlayerManager.instance.saveGameInfo.vocabTranslated[PlayerManager.instance.saveGameInfo.vocabOriginal.IndexOf("Bench")]);
        play.Run("walk 0 1 1");
        // While the pop-up is open, walking moves nothing. Return closes it, and after that the
        // same walk works.
        Assert.Equal(Vector3.zero, PlayerMovement.instance.transform.position);

        Assert.DoesNotContain("Translation", play.Run("key Return", "screen"));
        play.Run("walk 0 1 1");
        Assert.True(PlayerMovement.instance.transform.position.z > 1);
    }

    [Fact]
    public void AnObjectWithoutTranslationGetsNoHandCursorAndNoPopUp()
    {
        var play = Play.Spanish();
        // Hover and click share one Run, so both screen dumps land in one string, and neither may
        // show a hand cursor or a pop-up.
        string screen = play.Run("hover Trashcan", "screen", "click Trashcan", "screen");
        Assert.DoesNotContain("cursor: hand", screen);
        Assert.DoesNotContain("Word: Trashcan", screen);
        Assert.DoesNotContain("Trashcan", PlayerManager.instance.saveGameInfo.vocabOriginal);
        play.Run("walk 0 1 1");
        Assert.True(PlayerMovement.instance.transform.position.z > 1);
    }

    [Fact]
    public void ASignIsCollectedAndLeavesTheStreet()
    {
        var play = Play.Spanish();
        // Collecting the sign takes it off the street, records it in saveGameInfo.signs and places
        // a clone under SignCollection.
        play.Run("click StopSign");
        Assert.Null(Play.Find("StopSign"));
        Assert.Equal(new[] { "StopSign" }, PlayerManager.instance.saveGameInfo.signs);
        Assert.Equal("StopSign(Clone)", Play.Find("SignCollection").transform.GetChild(0).name);
    }

    [Fact]
    public void TheBrokenBridgeShowsItsPopUpAndTheWalkGoesOn()
    {
        var play = Play.Spanish();
        Assert.Contains("BrokenBridgePopUp", play.Run("click bridge_broken", "screen"));
        // The bridge pop-up does not block walking, and it is gone again after three seconds.
        play.Run("walk 0 1 1");
        Assert.True(PlayerMovement.instance.transform.position.z > 1);
        Assert.DoesNotContain("BrokenBridgePopUp", play.Run("wait 3", "screen"));
    }
}
