/*
 * Checks the menus from start-up onward: sign-in and the first scene, and moving between menus by
 * button, Escape, index and name. It also covers the camera and colour settling on the Play view,
 * the portrait parallax, class selection in its own scene, game mode choice, load progress and
 * menu sorting.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Services.Authentication;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartUpSignsInAndLoadsMainMenu()
    {
        Assert.Equal("MainMenu", Engine.sceneName);
        Assert.True(AuthenticationService.Instance.IsSignedIn);
        Assert.Equal("Main", MainMenu_Controller.singleton.currentMenu.name);
    }

    [Fact]
    public void MenusChangeByIndexAndNameAndBackFollowsPrevious()
    {
        MainMenu_Controller menus = MainMenu_Controller.singleton;
        Run("click Keybinds");
        Assert.Equal("Keybinds", menus.currentMenu.name);
        // One Escape from Keybinds gives Settings, and the next two presses must end at Main.
        Run("press Escape", "release Escape");
        Assert.Equal("Settings", menus.currentMenu.name);
        Run("press Escape", "release Escape", "press Escape", "release Escape");
        Assert.Equal("Main", menus.currentMenu.name);
        menus.ChangeMenu(4);
        // An index of -1 must lead back to the menu shown before, which here is Main.
        menus.ChangeMenu(-1);
        Assert.Equal("Main", menus.currentMenu.name);
        menus.ChangeMenu("Play");
        // Two hundred frames of 0.02 seconds make four seconds, enough for the camera and
        // background colour to settle on the Play view.
        Run("wait 200");
        Transform camera = Find<MainMenu_Camera>().transform;
        Assert.True(Vector3.Distance(camera.position, new Vector3(10, 1, -10)) < 0.01f);
        Assert.Equal(0.259f, camera.localRotation.y, 2);
        Assert.Equal(0.4f, ((Vector4)Find<MainMenu_ColorController>().Get<Material>("backgroundMat").color).y, 2);
    }

    [Fact]
    public void PortraitShiftsAgainstTheMouseAndSettles()
    {
        Transform portrait = Find<PortraitParallax>().transform;
        Run("wait 300");
        Vector3 rest = portrait.localPosition;
        Run("mouse 200 100", "wait 300");
        Vector3 moved = portrait.localPosition;
        Assert.True(moved.x < rest.x && moved.y < rest.y);
        Run("wait");
        Assert.Equal(moved, portrait.localPosition);
    }

    [Fact]
    public void ClassSelectionWrapsBothWaysAndReturns()
    {
        Run("click Classes", "wait 5");
        Assert.Equal("ClassSelection", Engine.sceneName);
        Assert.Equal("Sniper", Text("ClassName"));
        Run("click Previous");
        Assert.Equal("Weabo", Text("ClassName"));
        Run("click Next", "click Next");
        Assert.Equal("Pistoleer", Text("ClassName"));
        // The label from the first visit is kept. After the reload, the new label shows the next
        // class while the old one still reads Pistoleer, so the choice lives on in UserSettings.
        TMPro.TMP_Text left = Find<TMPro.TMP_Text>("ClassName");
        Run("click Back", "wait");
        Assert.Equal("MainMenu", Engine.sceneName);
        Assert.Equal(Classes.Pistoleer, UserSettings.singleton.playerClass);
        Run("click Classes", "wait 5", "click Next");
        Assert.Equal("Weabo", Text("ClassName"));
        Assert.Equal("Pistoleer", left.text);
    }

    [Fact]
    public void GameModeIsSetAndLogged()
    {
        Run("click Control_Points");
        Assert.Equal(GameModes.Control_Points, Level_Controller.singleton.gameMode);
        Assert.Contains("Control_Points", log.ToString());
    }

    [Fact]
    public void SceneChangeReportsRisingProgress()
    {
        MainMenu_Controller.singleton.SimpleChangeScene("ClassSelection");
        var progress = new List<float> { Level_Controller.singleton.progressValue };
        while (Engine.sceneName != "ClassSelection")
        {
            Run("wait");
            progress.Add(Level_Controller.singleton.progressValue);
        }
        // Zeros are dropped and a single 0 is put back, so the start may stay at 0 for any number
        // of frames, but after that each loading frame's 0.3 step must show.
        Assert.Equal(new[] { 0, 0.3f, 0.6f, 0.9f }, progress.Where(p => p > 0).Select(p => System.MathF.Round(p, 2)).Prepend(0));
    }

    [Fact]
    public void MenusOrderByNameIgnoringCase()
    {
        var menus = new List<Menu> { new Menu { name = "settings" }, new Menu { name = "Main" }, new Menu { name = "keybinds" } };
        menus.Sort(new MenuNameIComparer());
        // Ignoring case puts keybinds before Main, whereas an ordinal comparison would put Main
        // first, since capitals sort before lowercase letters.
        Assert.Equal(new[] { "keybinds", "Main", "settings" }, menus.Select(m => m.name));
    }
}
