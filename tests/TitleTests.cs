/*
 * Follows the program from launch to the title menu. It checks the splash screen, the save written
 * on first launch, menu highlight movement, Options, Quit and the credits links. Each test starts
 * a fresh Session, sends keys through Do, and reads scene names, the screen dump and Engine flags.
 * The credits test redirects Console output to capture the links the program opens.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void SplashLeadsToTitleAndTheSaveIsCreatedOnce()
    {
        var game = new Session();
        Assert.Contains("scene SplashScreen", game.Do());
        // Any key, here Z, leaves the splash screen.
        Assert.Contains("scene TitleScreen", game.Do("Z"));

        Assert.True(File.Exists(game.SavePath));
        var worlds = ApplicationManager.data.worldsSaves;
        // The first save holds one entry per world asset, with only the first world unlocked.
        Assert.Equal(ApplicationManager.assets.worldList.Length, worlds.Count);
        Assert.True(worlds[0].unlocked);
        Assert.False(worlds[1].unlocked);

        byte[] saved = File.ReadAllBytes(game.SavePath);
        game.Restart();
        Assert.False(ApplicationManager.data.firstLaunch);
        Assert.Equal(2, ApplicationManager.data.worldsSaves.Count);
        // The restart reads the save without changing a byte of it.
        Assert.Equal(saved, File.ReadAllBytes(game.SavePath));
    }

    [Fact]
    public void TitleMenuMovesTheHighlightAndPlayLoadsTheWorldMap()
    {
        var game = new Session();
        game.Do("Space");
        string screen = game.Do("DownArrow");
        Assert.Contains("Buttons/Options/Highlight", screen);
        Assert.DoesNotContain("Buttons/Play/Highlight", screen);
        // From Options, two UpArrow presses pass Play and reach Quit.
        Assert.Contains("Buttons/Quit/Highlight", game.Do("UpArrow", "UpArrow"));
        Assert.Contains("Buttons/Play/Highlight", game.Do("DownArrow"));

        game.Do("Space");
        // Play first starts the transition animation; the map loads only after the one-second
        // wait.
        Assert.Equal("TitleScreen", game.Scene);
        Assert.Contains("Transition: animator trigger Show", game.Do());
        game.Do("wait 1");
        Assert.Equal("WorldMap", game.Scene);
    }

    [Fact]
    public void OptionsOpenAndCancelComesBack()
    {
        var game = new Session();
        string screen = game.Do("Space", "DownArrow", "Space", "wait 0.1");
        Assert.Contains("Options/Root/Buttons/Inputs/Label", screen);
        Assert.DoesNotContain("MainPanel", screen);

        screen = game.Do("X");
        Assert.DoesNotContain("Options/Root", screen);
        Assert.Contains("MainPanel/Buttons/Play/Highlight", screen);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        var game = new Session();
        game.Do("Space", "UpArrow", "Space");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void CreditsButtonsOpenTheirAddressesAndCancelReturns()
    {
        var game = new Session();
        var output = new StringWriter();
        var console = Console.Out;
        // Redirects Console so the OpenURL lines can be compared; finally restores the original
        // writer even if a step throws.
        Console.SetOut(output);
        try
        {
            string screen = game.Do("Space", "DownArrow", "DownArrow", "Space", "wait 0.1");
            Assert.Contains("Credits/Buttons/Studio/Highlight", screen);
            game.Do("Space", "DownArrow", "Space", "DownArrow", "Space");
        }
        finally { Console.SetOut(console); }
        // Three buttons pressed in order give exactly three lines in that order. Empty entries
        // from the trailing newline are dropped.
        Assert.Equal(new[] { "OpenURL https://social.example/studio", "OpenURL https://music.example/composer/", "OpenURL https://support.example/studio" },
            output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));

        Assert.Contains("MainPanel/Buttons/Play/Highlight", game.Do("X"));
    }
}
