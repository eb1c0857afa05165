/*
 * Checks the single-player menus and match start through HostRun. Each test sends one script,
 * reads its screens by the order of their show commands, and matches sprite and label lines under
 * sp_options/levels or the match's planet and unit lines. NewPlayer names the player and opens the
 * level select. The last test writes a prefs file before the run to start as a returning player
 * with two levels complete.
 */
using System.IO;
using Xunit;

// Single player, played through the host: level select, starting a level, quick games, leaving a match.
public class SinglePlayerTests
{
    const string NewPlayer = "type name_input Ada; click btn_singleplayer; ";

    [Fact]
    public void SingleplayerShowsLevelSelectWithPlanetPreviewsAndOnlyLevelOneUnlocked()
    {
        using HostRun host = new HostRun();
        string select = HostRun.Screen(host.Run(NewPlayer + "show"), 1);
        Assert.Contains("sp_options/levels: centred on 0", select);
        // All four slots are named Level 1 to Level 4, and only slot 0 has no lock.
        for (int slot = 0; slot < 4; slot++)
        {
            Assert.Contains("sp_options/levels/" + slot + "/Name: label \"Level " + (slot + 1) + "\"", select);
            Assert.Equal(slot > 0, select.Contains("sp_options/levels/" + slot + "/Lock: sprite lock"));
        }
        // Level 4's file: one planet per team and a neutral one.
        foreach (string colour in new[] { "blue", "yellow", "green", "red", "neutral" })
        {
            Assert.Contains("sp_options/levels/3/PlanetGUI(Clone): sprite " + colour, select);
        }
        // Splitting on the slot 0 preview prefix gives one more piece than there are matches, so
        // Level 1 must show exactly four planet previews.
        Assert.Equal(4, select.Split("sp_options/levels/0/PlanetGUI").Length - 1);
    }

    [Fact]
    public void LockedSlotDoesNothingAndLevelOneStartsAfterTheCountdown()
    {
        using HostRun host = new HostRun();
        // Clicking locked slot 1 leaves the list centred on 0. Clicking slot 0 shows loading with
        // the countdown label, then GO! after 5.5 seconds, then the match 2.5 seconds later.
        string output = host.Run(NewPlayer + "click 1; show; click 0; show; wait 5.5; show; wait 2.5; show; scroll -1; show");
        Assert.Contains("sp_options/levels: centred on 0", HostRun.Screen(output, 1));
        string loading = HostRun.Screen(output, 2);
        Assert.Contains("Loading/LoadingLabel: label \"Charging FTL\"", loading);
        Assert.Contains("planet-neutral 4", loading);
        Assert.Contains("Loading/LoadingLabel: label \"GO!\"", HostRun.Screen(output, 3));
        string match = HostRun.Screen(output, 4);
        Assert.DoesNotContain("Loading", match);
        Assert.Contains("Units: label \"Units: 2", match);
        Assert.Contains("planet-blue 1, planet-neutral 2, planet-yellow 1", match);
        Assert.Contains("soldier-yellow", match);
        Assert.Contains("audio: volume 1.00; music-game", match);
        // Zoomed in on the player's planet at (-5, 0); the wheel now zooms out.
        Assert.Contains("camera -5.00 0.00 size 10.00", match);
        Assert.Contains("camera -5.00 0.00 size 12.00", HostRun.Screen(output, 5));
    }

    [Theory]
    [InlineData("btn_1P_sp", 2)]
    [InlineData("btn_2P_sp", 3)]
    [InlineData("btn_3P_sp", 4)]
    public void QuickGameStartsALevelOfItsSizeThatIsNotTheTutorial(string button, int players)
    {
        using HostRun host = new HostRun();
        // Eight seconds covers the countdown, and the keys then pan right for three seconds.
        string match = HostRun.Screen(host.Run(NewPlayer + "click " + button + "; wait 8; keys 1 0; wait 3; show"), 1);
        string[] colours = { "blue", "yellow", "green", "red" };
        for (int team = 0; team < 4; team++)
        {
            // Only the first players colours have a planet: blue and yellow for 2 players, then
            // green, then red.
            Assert.Equal(team < players, match.Contains("planet-" + colours[team] + " 1"));
        }
        Assert.DoesNotContain("TutorialLabel", match);
        // Keys pan only outside the tutorial, as far as the right-most planet (x = 4).
        Assert.Contains("camera 4.16", match);
    }

    [Fact]
    public void LeavingAMatchReturnsToLevelSelectAndCountsTheGame()
    {
        using HostRun host = new HostRun();
        // Options during the match pauses it. Main menu from there returns to the level select
        // with menu music, and the game counts as played.
        string output = host.Run(NewPlayer + "click 0; wait 8; click btn_options; show; click btn_main_menu; show");
        Assert.Contains("Pause/PausedLabel", HostRun.Screen(output, 1));
        string menu = HostRun.Screen(output, 2);
        Assert.StartsWith("Main menu", menu);
        Assert.Contains("sp_options/levels: centred on 0", menu);
        Assert.Contains("audio: volume 1.00; music-menu", menu);
        Assert.Contains("gamesPlayed\t1", File.ReadAllText(host.PrefsPath));
    }

    [Fact]
    public void ReturningPlayerIsCentredOnTheNextUnfinishedLevelAndPlaysIt()
    {
        using HostRun host = new HostRun();
        // Prefs are lines of name, tab, value. Levels 0 and 1 are completed and level 2 is
        // unlocked, so the list centres on slot 2, and clicking it starts a level with a green
        // planet.
        File.WriteAllText(host.PrefsPath, "playerName\tAda\nmusicVolume\t1\nLevelUnlocked0\t1\nLevelCompleted0\t1\n"
            + "LevelUnlocked1\t1\nLevelCompleted1\t1\nLevelUnlocked2\t1\n");
        string output = host.Run("click btn_singleplayer; show; click 2; wait 8; show");
        string select = HostRun.Screen(output, 1);
        Assert.Contains("sp_options/levels: centred on 2", select);
        Assert.Contains("sp_options/levels/1/Complete: sprite complete", select);
        Assert.DoesNotContain("sp_options/levels/2/Lock", select);
        Assert.Contains("planet-green 1", HostRun.Screen(output, 2));
    }
}
