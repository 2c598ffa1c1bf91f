/*
 * Checks the pause menu opened by Escape. While it is open, walking and clicks on objects or
 * characters do nothing. Closing it saves the player's position to slot 0. A click outside closes
 * the credits first and the menu only on the next click. The shadows toggle switches the sun's
 * shadows and the saved flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 10: the pause menu and shadows.</summary>
public class MenuTests
{
    [Fact]
    public void EscapeOpensTheMenuAndClosingItSavesTheGame()
    {
        var play = Play.Spanish();
        play.Run("walk 0 1 1", "key Escape");
        Assert.NotNull(Play.Find("Menu"));
        Vector3 at = PlayerMovement.instance.transform.position;
        play.Run("walk 0 1 1");
        Assert.Equal(at, PlayerMovement.instance.transform.position);

        play.Run("key Escape", "wait 0.5");
        Assert.Null(Play.Find("Menu"));
        // Closing the menu saves the game, so slot 0 holds the z where the player stopped, to
        // three decimals.
        Assert.Equal(at.z, play.Slot(0).lastPosition.z, 3);
        play.Run("walk 0 1 1");
        Assert.True(PlayerMovement.instance.transform.position.z > at.z + 1);
    }

    [Fact]
    public void WhileTheMenuIsOpenObjectsAndCharactersCannotBeUsed()
    {
        var play = Play.Spanish();
        // With the menu open, clicking the bench or the rabbit opens nothing and does not move the
        // player from the origin.
        play.Run("key Escape", "click Bench", "click Rabbit", "wait 2");
        Assert.Null(Play.Find("PopUp"));
        Assert.Null(Play.Find("Conversation"));
        Assert.Equal(Vector3.zero, PlayerMovement.instance.transform.position);
    }

    [Fact]
    public void AClickOutsideFirstHidesTheCreditsThenClosesTheMenu()
    {
        var play = Play.Spanish();
        play.Run("walk 0 1 1", "key Escape", "click Credits");
        Assert.NotNull(Play.Find("Credits"));

        play.Run("click street");
        Assert.Null(Play.Find("Credits"));
        Assert.NotNull(Play.Find("Menu"));
        // Hiding the credits does not close the menu, so nothing is saved yet and the slot still
        // holds z = 0 from the start.
        Assert.Equal(0, play.Slot(0).lastPosition.z);

        play.Run("click street");
        Assert.Null(Play.Find("Menu"));
        Assert.True(play.Slot(0).lastPosition.z > 1);
    }

    [Fact]
    public void TheShadowsToggleSwitchesTheLightAndTheSave()
    {
        var play = Play.Spanish();
        play.Run("key Escape", "wait 0.1");
        var sun = Play.Find("Sun").GetComponent<Light>();
        Assert.True(Play.Find("ShadowsToggle").GetComponent<Toggle>().isOn);

        // Turning the toggle off and closing the menu removes the sun's shadows and writes
        // shadowsDisabled to slot 0. Turning it on again restores hard shadows.
        play.Run("click ShadowsToggle", "key Escape");
        Assert.Equal(LightShadows.None, sun.shadows);
        Assert.True(play.Slot(0).shadowsDisabled);

        play.Run("key Escape", "click ShadowsToggle");
        Assert.Equal(LightShadows.Hard, sun.shadows);
        Assert.False(PlayerManager.instance.saveGameInfo.shadowsDisabled);
    }
}
