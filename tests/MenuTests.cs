/*
 * Drives the menus through Play with simulated key presses, waiting 6f after each screen change
 * before reading the visible texts, the selected button and the sounds played. Before each sound
 * check the tests call Play.Sounds() and discard the result, so the assertion sees only what the
 * next key produced.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start and the menus, played with the keys.</summary>
public class MenuTests
{
    /// <summary>
    /// The main menu's button texts, in order, when sound is enabled.
    /// </summary>
    private static readonly string[] mainMenu = { "Start", "Credits", "Sound: on" };

    [Fact]
    public void StartShowsTheMainMenuAlone()
    {
        Play.Start();
        Play.Wait(6f);

        Assert.Equal(mainMenu, Play.Texts());
        Assert.Equal("Start", Play.Selected());
        // No tiles means that no level has been loaded behind the menu.
        Assert.Empty(Play.FindAll<Tile>());
        Assert.Equal(1f, Play.Find<FadeScreen>().GetComponent<Image>().color.a);
    }

    [Fact]
    public void MainMenuArrowsMoveTheSelectionAndReturnClicks()
    {
        Play.Start();
        Play.Wait(6f);
        Play.Sounds();

        Play.Press(KeyCode.DownArrow);
        Assert.Equal("Credits", Play.Selected());
        Assert.Equal(new[] { "buttonSelect" }, Play.Sounds());

        // The selection stops at the first button
        Play.Press(KeyCode.UpArrow);
        // The second press finds the selection already on the first button, so it stays on Start.
        Play.Press(KeyCode.UpArrow);
        Assert.Equal("Start", Play.Selected());

        Play.Sounds();
        Play.Press(KeyCode.Return);
        Assert.Equal(new[] { "buttonSubmit" }, Play.Sounds());
        Play.Wait(6f);
        // Confirming Start opens level selection with only Level 1 offered.
        Assert.Equal(new[] { "Select a level", "Level 1", "Back" }, Play.Texts());
        Assert.Equal("Level 1", Play.Selected());
    }

    [Fact]
    public void SoundButtonTurnsSoundOffAndOn()
    {
        Play.Start();
        Play.Wait(6f);
        Play.Press(KeyCode.DownArrow);
        // Two presses move from Start past Credits to the sound toggle.
        Play.Press(KeyCode.DownArrow);
        Play.Sounds();

        Play.Press(KeyCode.Return);
        Assert.Equal(0, PlayerPrefs.GetInt("soundEnabled"));
        Assert.Contains("Sound: off", Play.Texts());
        Play.Sounds();
        Play.Press(KeyCode.UpArrow);
        Play.Press(KeyCode.DownArrow);
        Play.Press(KeyCode.Return);
        // With sound off, neither the moves nor the press that turns sound back on record any
        // sound.
        Assert.Empty(Play.Sounds());

        Assert.Equal(1, PlayerPrefs.GetInt("soundEnabled"));
        Assert.Contains("Sound: on", Play.Texts());
        Play.Press(KeyCode.UpArrow);
        // Once sound is on again, moving the selection plays buttonSelect as before.
        Assert.Equal(new[] { "buttonSelect" }, Play.Sounds());
    }

    [Fact]
    public void CreditsShowFromTheMainMenuAndBackReturns()
    {
        Play.Start();
        Play.Wait(6f);
        Play.Press(KeyCode.DownArrow);
        Play.Press(KeyCode.Return);
        Play.Wait(6f);

        Assert.Equal(new[] { "Credits", "Back" }, Play.Texts());
        // The credits screen selects Back on arrival, so a single Return leaves it.
        Assert.Equal("Back", Play.Selected());

        Play.Press(KeyCode.Return);
        Play.Wait(6f);
        Assert.Equal(mainMenu, Play.Texts());
        Assert.Equal("Start", Play.Selected());
    }

    [Fact]
    public void LevelSelectionOffersTheUnlockedLevelsAndBack()
    {
        Play.Start(1, 2);
        Play.Wait(6f);
        Play.Press(KeyCode.Return);
        Play.Wait(6f);
        // With these start values, levels 1 to 3 are listed.
        Assert.Equal(new[] { "Select a level", "Level 1", "Level 2", "Level 3", "Back" }, Play.Texts());

        // Down to Back, past the locked levels
        for (int i = 0; i < 5; i++) {
            Play.Press(KeyCode.DownArrow);
        }
        // Five presses end on Back, the last button.
        Assert.Equal("Back", Play.Selected());
        Play.Press(KeyCode.Return);
        Play.Wait(6f);
        Assert.Equal(mainMenu, Play.Texts());
    }
}
