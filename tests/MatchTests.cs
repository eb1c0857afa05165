/*
 * Plays whole matches as a player would, through HostRun. Each test builds one command script from
 * the QuickGame or Tutorial prefix, the Drag and Watch helpers and show commands, runs it, and
 * reads the resulting screens back with HostRun.Screen by their order. Screens are numbered in the
 * order their show commands run, so adding a show shifts every later index. Saved preferences are
 * checked by reading host.PrefsPath after the run. Units and AssertCameraNear parse single numbers
 * out of a screen's text.
 */
using System.IO;
using System.Linq;
using Xunit;

// Playing a single-player match, through the host.
public class MatchTests
{
    // A quick game against one AI on Level2: the player's big planet at (-4,-1), the AI's at (4,1).
    const string QuickGame = "type name_input Ada; click btn_singleplayer; click btn_1P_sp; wait 9; ";
    /// <summary>
    /// Clicking slot 0 in the level select starts Level 1, the tutorial, instead of a quick game.
    /// </summary>
    const string Tutorial = "type name_input Ada; click btn_singleplayer; click 0; wait 9; ";

    static string Watch(int shows, float seconds)
    {
        // Repeats a wait followed by a show, so Watch(30, 1) adds thirty screens one game second
        // apart. The victory test relies on this count to find the level select at screen 31.
        return string.Concat(Enumerable.Repeat($"wait {seconds}; show; ", shows));
    }

    static string Drag(float fromX, float fromY, float toX, float toY)
    {
        // Holds the press for a second over the start point to select the soldiers there. It then
        // moves to the target and waits 0.3 seconds before releasing, so the release lands on the
        // target.
        return $"point {fromX} {fromY}; press; wait 1; point {toX} {toY}; wait 0.3; release; ";
    }

    [Fact]
    public void HoldingOverOwnSoldiersSelectsThemAndReleasingOverAPlanetCapturesIt()
    {
        using HostRun host = new HostRun();
        // Screen 1 holds over the AI's planet at (4,1), where only enemy soldiers are, so nothing
        // is tinted. Screen 2 holds over the player's own planet and tints them. After releasing
        // on the neutral planet at (0,-3) and waiting 12 seconds, screen 3 expects two blue
        // planets.
        string output = host.Run(QuickGame + "point 4 1; press; wait 0.5; show; release; "
            + "point -4 -1; press; wait 0.5; show; point 0 -3; wait 0.3; release; wait 12; show");
        string overEnemies = HostRun.Screen(output, 1);
        Assert.DoesNotContain("(tinted)", overEnemies);
        string held = HostRun.Screen(output, 2);
        Assert.Contains("soldier-blue (tinted)", held);
        Assert.Contains("pointer (tinted) 1", held);
        Assert.Contains("select-units", held);
        Assert.Contains("planet-blue 2", HostRun.Screen(output, 3));
    }

    [Fact]
    public void OwnSoldiersUpgradeTheirPlanetWhichThenSpawnsFasterUpToTheCap()
    {
        using HostRun host = new HostRun();
        // Dragging from the home planet onto itself sends its soldiers into it. It shows 2 dots
        // after 25 seconds and 3 after the drag. Over the next second exactly 3 units appear, and
        // 30 seconds later the count sits at the cap of 100.
        string output = host.Run(QuickGame + "wait 25; show; " + Drag(-4, -1, -4, -1) + "wait 3; show; wait 1; show; wait 30; show");
        Assert.Contains("dot-blue 2", HostRun.Screen(output, 1));
        string upgraded = HostRun.Screen(output, 2);
        Assert.Contains("dot-blue 3", upgraded);
        int before = Units(upgraded), after = Units(HostRun.Screen(output, 3));
        Assert.Equal(3, after - before);
        Assert.Contains("Units: 100/100", HostRun.Screen(output, 4));
    }

    [Fact]
    public void SoldiersOfDifferentTeamsShootEachOtherAndTheHitOnesExplode()
    {
        using HostRun host = new HostRun();
        // Soldiers sent at the AI's planet near (3,1) meet its defenders. The ten screens, half a
        // second apart, are searched together for projectiles of both colours and a death.
        string output = host.Run(QuickGame + "wait 20; " + Drag(-4, -1, 3, 1) + "wait 10; " + Watch(10, 0.5f));
        Assert.Contains("projectile-blue", output);
        Assert.Contains("projectile-yellow", output);
        Assert.Contains("soldier-death", output);
    }

    [Fact]
    public void DestroyedSoldiersCountOnTheMainMenuAndAfterARestart()
    {
        using HostRun host = new HostRun();
        // The menu's destroyed-units count must be a positive number. Back from the options leads
        // to the main menu screen that is checked.
        string menu = HostRun.Screen(host.Run(QuickGame + "wait 20; " + Drag(-4, -1, 3, 1) + "wait 10; "
            + "click btn_options; click btn_main_menu; click btn_back; show"), 1);
        Assert.Matches("menu/units_destroyed: label \"[1-9][0-9]*\"", menu);
        // A second Run on the same host must show the same units_destroyed line unchanged, so the
        // count outlasts the restart.
        Assert.Contains(menu.Split('\n').First(line => line.Contains("units_destroyed")), host.Run("show"));
    }

    [Fact]
    public void TheAICapturesANeutralPlanetWhenLeftAlone()
    {
        using HostRun host = new HostRun();
        // Two minutes with no input: the AI shows one planet at the start and two or three at the
        // end.
        string output = host.Run(QuickGame + "show; wait 120; show");
        Assert.Contains("planet-yellow 1", HostRun.Screen(output, 1));
        Assert.Matches("planet-yellow [23]", HostRun.Screen(output, 2));
    }

    [Fact]
    public void WinningLevelOneShowsVictoryAndMarksItCompletedInTheLevelSelect()
    {
        using HostRun host = new HostRun();
        // Thirty one-second screens after the attack leave the level select as screen 31.
        string watch = Watch(30, 1);
        // Zooms out and pans first, as the tutorial steps ask, then drags from the player's planet
        // at (-5,0) to the AI's at (5,0).
        string output = host.Run(Tutorial + "scroll -1; keys 1 0; wait 1; keys 0 0; wait 10; " + Drag(-5, 0, 5, 0)
            + watch + "click btn_main_menu; wait 0.5; show");
        Assert.Contains("PlayerEvent: label \"The yellow team has been defeated!\"", output);
        Assert.Contains("GameEnd/Victory: sprite victory", output);
        Assert.Contains("GoogleAnalytics: screen Level1", output);
        // After the win, level 0 shows complete, level 1 has no lock and the list is centred on
        // level 1.
        string levelSelect = HostRun.Screen(output, 31);
        Assert.Contains("levels/0/Complete: sprite complete", levelSelect);
        Assert.DoesNotContain("levels/1/Lock", levelSelect);
        Assert.Contains("levels: centred on 1", levelSelect);
        // Prefs are lines of name, tab, value. The win and the completion must be saved, and
        // LevelDuration0 must not be 0.
        string prefs = File.ReadAllText(host.PrefsPath);
        Assert.Contains("gamesWon\t1", prefs);
        Assert.Contains("LevelCompleted0\t1", prefs);
        Assert.DoesNotContain("LevelDuration0\t0", prefs);
    }

    [Fact]
    public void WinningAQuickGameReachesTheVictoryScreen()
    {
        using HostRun host = new HostRun();
        // Two waves from the home planet to the AI's at (4,1), twenty seconds apart, must be
        // enough to reach victory on Level2.
        string output = host.Run(QuickGame + "wait 21; " + Drag(-4, -1, 4, 1) + "wait 20; " + Drag(-4, -1, 4, 1) + "wait 20; show");
        Assert.Contains("GameEnd/Victory: sprite victory", output);
        Assert.Contains("GoogleAnalytics: screen Level2", output);
    }

    [Fact]
    public void APassivePlayerIsDefeatedByTheAI()
    {
        using HostRun host = new HostRun();
        // Five minutes without input: the AI takes the player's last planet, no units are left and
        // the loss is saved.
        string output = host.Run(QuickGame + "wait 300; show");
        Assert.Contains("GameEnd/Defeat: sprite defeat", output);
        Assert.Contains("Units: 0/100", output);
        Assert.Contains("gamesLost\t1", File.ReadAllText(host.PrefsPath));
    }

    [Fact]
    public void TheOptionsMenuPausesTheMatchAndSetsTheVolume()
    {
        using HostRun host = new HostRun();
        // Opening the options pauses, so screens 1 and 2, three seconds apart, show the same unit
        // count. The slider at 0.3 sets both the slider and the audio volume. Closing the options
        // resumes play, so screen 4 has more units. The pause command then shows the paused label
        // again, and the volume is saved as 0.3.
        string output = host.Run(QuickGame + "click btn_options; show; wait 3; show; click btn_volume; slide volume_slider 0.3; show; "
            + "click btn_options; wait 3; show; pause; show");
        string paused = HostRun.Screen(output, 1);
        Assert.Contains("Pause/PausedLabel: label \"Paused\"", paused);
        Assert.Equal(Units(paused), Units(HostRun.Screen(output, 2)));
        Assert.Contains("volume_slider: slider 0.30", HostRun.Screen(output, 3));
        Assert.Contains("audio: volume 0.30", HostRun.Screen(output, 3));
        Assert.True(Units(HostRun.Screen(output, 4)) > Units(paused));
        Assert.Contains("Pause/PausedLabel", HostRun.Screen(output, 5));
        Assert.Contains("musicVolume\t0.3", File.ReadAllText(host.PrefsPath));
    }

    [Fact]
    public void TheTutorialStepsFollowZoomPanSelectAndCapture()
    {
        using HostRun host = new HostRun();
        // Each show follows one tutorial action. Selecting at (-5,0) before zooming tints nothing
        // and the hint asks to zoom. Then come the pan, the hold and the release over (1,-3). The
        // final hint shows 15 seconds later and is gone 4 seconds after that.
        string output = host.Run(Tutorial + "point -5 0; press; wait 0.5; release; show; scroll -1; show; keys 1 0; wait 1; keys 0 0; show; "
            + "point -5 0; press; wait 0.5; show; point 1 -3; wait 0.3; release; wait 15; show; wait 4; show");
        string zoom = HostRun.Screen(output, 1);
        Assert.Contains("Zoom out", zoom);
        Assert.DoesNotContain("(tinted)", zoom);
        Assert.Contains("Move the camera", HostRun.Screen(output, 2));
        Assert.Contains("Click & hold", HostRun.Screen(output, 3));
        Assert.Contains("release it on a planet", HostRun.Screen(output, 4));
        Assert.Contains("Destroy all enemy planets to win", HostRun.Screen(output, 5));
        Assert.DoesNotContain("TutorialLabel", HostRun.Screen(output, 6));
    }

    [Fact]
    public void TheWheelZoomsWithinItsRangeAndKeysPanToTheLevelsBounds()
    {
        using HostRun host = new HostRun();
        // Scrolling out by 5 stops at size 12, and scrolling back in stops at 10. Holding the keys
        // up-right, then down-left, for three seconds each must reach the bounds near (4,3) and
        // (-4,-3).
        string output = host.Run(QuickGame + "wait 2; scroll -5; show; scroll 5; show; keys 1 1; wait 3; show; keys -1 -1; wait 3; show");
        Assert.Contains("size 12.00", HostRun.Screen(output, 1));
        Assert.Contains("size 10.00", HostRun.Screen(output, 2));
        AssertCameraNear(4, 3, HostRun.Screen(output, 3));
        AssertCameraNear(-4, -3, HostRun.Screen(output, 4));
    }

    // The camera stops at a bound, overshooting it by at most one frame's step.
    static void AssertCameraNear(float x, float y, string screen)
    {
        // The screen's second line holds the camera, as in "camera -5.00 0.00 size 10.00", so its
        // second and third words are x and y.
        string[] words = screen.Split('\n')[1].Split(' ');
        Assert.InRange(float.Parse(words[1]) - x, -0.25f, 0.25f);
        Assert.InRange(float.Parse(words[2]) - y, -0.25f, 0.25f);
    }

    static int Units(string screen)
    {
        // Skips the quote and "Units: " (8 characters) to reach the number before the slash; for
        // "Units: 23/100" it returns 23.
        int start = screen.IndexOf("\"Units: ") + 8;
        return int.Parse(screen.Substring(start, screen.IndexOf('/', start) - start));
    }
}
