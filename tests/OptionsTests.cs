/*
 * Exercises the options screens: rebinding menu and game keys, a key taken from another action,
 * joystick icons, the sound switches, and recovery from a save that cannot be read. AtInputs walks
 * from the splash screen into the inputs grid. Each test then selects a cell, presses the new key,
 * and saves with UpArrow then Space. Restart checks that bindings and sound flags come back from
 * the save file rather than from memory.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class OptionsTests
{
    /// <summary>
    /// Prefix of the inputs grid. MenuKeyCell rows hold menu actions and GameKeyCell rows hold
    /// in-level actions, indexed in screen order.
    /// </summary>
    const string Cells = "Canvas/Options/Inputs/Cells/";

    /// <summary>From the splash screen to the inputs menu of the options.</summary>
    static Session AtInputs() 
    {
        var game = new Session();
        // Space leaves the splash, DownArrow and Space open Options, and a further Space opens the
        // inputs grid.
        game.Do("Space", "DownArrow", "Space", "wait 0.1", "Space", "wait 0.1");
        return game;
    }

    [Fact]
    public void ARebindingIsShownSavedAndInForceAfterARestart()
    {
        var game = AtInputs();
        // Space selects the first menu cell, and the next key pressed, K, becomes its binding.
        string screen = game.Do("Space", "wait 0.1", "K");
        Assert.Contains(Cells + "MenuKeyCell(Clone)[0]/Key: \"K\"", screen);

        screen = game.Do("UpArrow", "Space");
        Assert.Contains("Canvas/Options/Root/Buttons/Inputs/Label", screen);
        // Saving writes the new key into the live select binding at once.
        Assert.Equal(KeyCode.K, ApplicationManager.data.select.Value);

        // After the restart, Space no longer confirms, so the main panel stays open while K now
        // opens Options.
        game.Restart().Do("Space", "DownArrow");
        Assert.Equal(KeyCode.K, ApplicationManager.data.inputListMenu["select"].Value);
        Assert.Contains("Canvas/MainPanel", game.Do("Space"));
        Assert.Contains("Canvas/Options/Root", game.Do("K", "wait 0.1"));
    }

    [Fact]
    public void AKeyTakenFromAnotherActionUnbindsItAndBlocksTheSaveUntilReset()
    {
        var game = AtInputs();
        // Giving select the R key strips R from game cell 7, which then reads None.
        string screen = game.Do("Space", "wait 0.1", "R");
        Assert.Contains(Cells + "MenuKeyCell(Clone)[0]/Key: \"R\"", screen);
        Assert.Contains(Cells + "GameKeyCell(Clone)[7]/Key: \"None\"", screen);

        screen = game.Do("UpArrow", "Space");
        // With an action left unbound, saving only shows the warning and keeps the grid open, and
        // select stays Space.
        Assert.Contains("Canvas/Options/InputsWarning: animator trigger Show", screen);
        Assert.Contains(Cells + "SaveButton(Clone)", screen);
        Assert.Equal(KeyCode.Space, ApplicationManager.data.select.Value);

        // Pressing R again puts both cells back to their earlier bindings, and Space once more
        // confirms and leaves the grid.
        screen = game.Do("R");
        Assert.Contains(Cells + "MenuKeyCell(Clone)[0]/Key: \"Space\"", screen);
        Assert.Contains(Cells + "GameKeyCell(Clone)[7]/Key: \"R\"", screen);
        Assert.Contains("Canvas/Options/Root", game.Do("Space"));
    }

    [Fact]
    public void AJoystickKeyShowsItsIcon()
    {
        var game = AtInputs();
        string screen = game.Do("DownArrow", "Space", "wait 0.1", "JoystickButton1");
        // A joystick button is drawn as its pad icon, and no text Key label is shown for that
        // cell.
        Assert.Contains(Cells + "MenuKeyCell(Clone)[1]/PadIcon: image pad1", screen);
        Assert.DoesNotContain(Cells + "MenuKeyCell(Clone)[1]/Key", screen);
    }

    [Fact]
    public void TheLevelsKeyDisplaysShowReboundJoystickKeysAsIcons()
    {
        var game = AtInputs();
        game.Do("DownArrow", "DownArrow", "Space", "wait 0.1", "JoystickButton3");
        // Binds a game cell to JoystickButton2, which becomes trigger1, then moves down to save.
        game.Do("DownArrow", "DownArrow", "DownArrow", "Space", "wait 0.1", "JoystickButton2", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Space");
        Assert.Equal(KeyCode.JoystickButton2, ApplicationManager.data.trigger1.Value);

        game.Do("X", "Space", "wait 1");
        string screen = Levels.FromWorldMap(game).Do("Space", "wait 0.1");
        // The level's construction HUD reads the rebound keys: pad icons for interact and
        // trigger1, text for the untouched trigger2.
        Assert.Contains("Canvas/Construction/Help/interact/Icon: image pad3", screen);
        Assert.Contains("Canvas/Construction/Triggers/Trigger1/Icon: image pad2", screen);
        Assert.Contains("Canvas/Construction/Triggers/Trigger2/Key: \"E\"", screen);
    }

    [Fact]
    public void SoundSwitchesFlipTheirSettingAndSaveAtOnce()
    {
        var game = new Session();
        // Opens Options and moves down to the sound switches. The next Space turns music off.
        game.Do("Space", "DownArrow", "Space", "wait 0.1", "DownArrow", "Space");
        string screen = game.Do("Space");
        Assert.Contains("SoundButtons/Music/State: image soundOff", screen);
        // The newline makes the zero volume an exact match, and the second check rules out the
        // normal 0.1.
        Assert.Contains("Sounds: sound menuMusic volume 0\n", screen);
        Assert.DoesNotContain("menuMusic volume 0.1", screen);

        // Flips effects and UI effects off too. Reading them after Restart shows that each switch
        // saved at once.
        game.Do("DownArrow", "Space", "DownArrow", "Space");
        game.Restart();
        Assert.False(ApplicationManager.data.musicOn);
        Assert.False(ApplicationManager.data.effectsOn);
        Assert.False(ApplicationManager.data.UiEffectsOn);

        screen = game.Do("Space", "DownArrow", "Space", "wait 0.1", "DownArrow", "Space", "Space", "wait 0.5");
        Assert.Contains("SoundButtons/Music/State: image soundOn", screen);
        Assert.Contains("Sounds: sound menuMusic volume 0.1", screen);
        Assert.Contains("SoundButtons/Effects/State: image soundOff", screen);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ASaveWithAForeignTypeOrNoSaveAtAllIsReplacedByDefaults(bool foreignType)
    {
        var game = new Session();
        using (var file = File.Create(game.SavePath))
        {
            // One case writes a well-formed serialized object of the wrong type; the other writes
            // four bytes that are no serialized stream at all.
            if (foreignType) new BinaryFormatter().Serialize(file, new System.Collections.ArrayList { "x" });
            else file.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
        }
        game.Restart();
        Assert.True(ApplicationManager.data.worldsSaves[0].unlocked);
        // Both cases fall back to defaults: world 0 is unlocked and the first-launch path leads to
        // the title screen.
        Assert.Contains("scene TitleScreen", game.Do("Space"));

        game.Restart();
        // The second restart reads firstLaunch as false, so the defaults were written back to
        // disk.
        Assert.False(ApplicationManager.data.firstLaunch);
    }
}
