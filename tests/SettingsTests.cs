/*
 * Drives the settings menu through scripted commands passed to Run, then checks the shown texts,
 * the rebind pop-up, the player's state and the saved files. Rebinding must change both the label
 * and the input the player reacts to. Escape, or a key that is already bound, must keep the old
 * binding, and values set before quitting must return after Game.Start.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void QualityButtonsAndSlidersShowTheirValues()
    {
        Run("click Low");
        Assert.Equal("- low -", Text("Quality"));
        Run("click Medium");
        Assert.Equal("- medium -", Text("Quality"));
        Run("click High", "slide SensitivitySlider 55", "slide VolumeSlider 70");
        Assert.Equal("- high -", Text("Quality"));
        // The slider value 55 is shown divided by 100 as 0.55, while the volume value 70 is shown
        // as a percentage.
        Assert.Equal("0.55", Text("Sensitivity"));
        Assert.Equal("70%", Text("Volume"));
    }

    [Fact]
    public void ReboundKeysShowAndDriveTheGame()
    {
        Run("click BindJump");
        Assert.True(Shown("RebindPopUp"));
        Run("press J", "release J");
        Assert.False(Shown("RebindPopUp"));
        Run("click BindLeft", "press RMB", "release RMB", "click BindForward", "press K", "release K");
        Assert.Equal(new[] { "J", "RMB", "K" }, new[] { Text("BindJump"), Text("BindLeft"), Text("BindForward") });
        EnterMap();
        Run("press RMB", "press K", "wait");
        // With left on the right mouse button and forward on K, x is -1 and y is 1.
        Assert.Equal(new Vector2(-1, 1), Player().inputs);
        Run("release RMB", "release K", "wait 40", "press J", "wait 2");
        Assert.False(Player().isGrounded);
    }

    [Fact]
    public void EscapeOrAKeyAlreadyBoundCancelsARebind()
    {
        Run("click Settings", "click BindJump", "press Escape", "release Escape");
        Assert.Equal("Space", Text("BindJump"));
        Assert.False(Shown("RebindPopUp"));
        Assert.Equal("Settings", MainMenu_Controller.singleton.currentMenu.name);
        Run("click BindRight", "press W", "release W");
        // W is treated as already bound, so pressing it leaves Right on D.
        Assert.Equal("D", Text("BindRight"));
    }

    [Fact]
    public void SettingsAreReadBackOnTheNextStart()
    {
        UserSettings.singleton.fieldOfView = 100;
        Run("slide SensitivitySlider 55", "slide VolumeSlider 70", "click Classes", "wait 5", "click Next", "click Back", "wait 5");
        Run("click BindBackward", "press MMB", "release MMB", "quit");
        Assert.True(File.Exists(Application.dataPath + "/Settings/Options.json") && File.Exists(Application.dataPath + "/Settings/Keybinds.json"));
        // The restart must read back both saved files, so the field of view returns as 100 even
        // though it was set directly rather than through the menu.
        Game.Start();
        UserSettings settings = UserSettings.singleton;
        Assert.Equal((100f, 0.55f, 70f, Classes.Pistoleer), (settings.fieldOfView, settings.sensitivity, settings.gameVolume, settings.playerClass));
        Assert.Equal(new[] { "0.55", "70%", "MMB" }, new[] { Text("Sensitivity"), Text("Volume"), Text("BindBackward") });
    }
}
