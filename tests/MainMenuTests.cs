using System.IO;
using Xunit;

// The main menu's jobs, played through the host.
public class MainMenuTests
{
    [Fact]
    public void FirstStartShowsPlayerCreationWithZeroStatsMusicAndLevelOneUnlocked()
    {
        using HostRun host = new HostRun();
        string output = host.Run("show; type name_input Ada; show");
        string creation = HostRun.Screen(output, 1);
        Assert.Contains("player_creation/name_input: input \"\"", creation);
        Assert.Contains("audio: volume 1.00; music-menu", creation);
        string menu = HostRun.Screen(output, 2);
        Assert.Contains("menu/games_played: label \"0\"", menu);
        Assert.Contains("menu/units_spawned: label \"0\"", menu);
        Assert.Contains("LevelUnlocked0\t1", File.ReadAllText(host.PrefsPath));
    }
}
