/*
 * Main-menu behaviour is tested mostly through the built host. Each HostRun keeps one PlayerPrefs
 * file for all of its Run calls, so a second Run on the same host acts as a restart that reads
 * what the first Run saved. Scripts are commands separated by "; ", and HostRun.Screen(output, n)
 * returns what the n-th show printed. The nested Paid class instead runs in-process, where owning
 * the no-ads item can be set directly.
 */
using System.IO;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The main menu's jobs, played through the host; the paid no-ads case in-process.
public class MainMenuTests
{
    // Plays level 1 briefly and comes back to the main menu, so that the stats are not all 0.
    const string PlayBriefly = "click btn_singleplayer; click 0; wait 9; click btn_options; click btn_main_menu; click btn_back";

    [Fact]
    public void FirstStartShowsPlayerCreationWithZeroStatsMusicAndLevelOneUnlocked()
    {
        using HostRun host = new HostRun();
        // The first screen is player creation, with an empty name, volume 1.00 and menu music.
        // Typing a name leads to the main menu with zero stats. The prefs file, read as key, tab,
        // value, must already hold LevelUnlocked0 set to 1.
        string output = host.Run("show; type name_input Ada; show");
        string creation = HostRun.Screen(output, 1);
        Assert.Contains("player_creation/name_input: input \"\"", creation);
        Assert.Contains("audio: volume 1.00; music-menu", creation);
        string menu = HostRun.Screen(output, 2);
        Assert.Contains("menu/games_played: label \"0\"", menu);
        Assert.Contains("menu/units_spawned: label \"0\"", menu);
        Assert.Contains("LevelUnlocked0\t1", File.ReadAllText(host.PrefsPath));
    }

    [Fact]
    public void NamedPlayerRestartsAtTheMainMenuWithTheSavedStats()
    {
        using HostRun host = new HostRun();
        host.Run("type name_input Ada; " + PlayBriefly);
        // A second Run on the same host starts with the saved name, so player creation is skipped
        // and the game played earlier is counted.
        string menu = HostRun.Screen(host.Run("show"), 1);
        Assert.DoesNotContain("player_creation", menu);
        Assert.Contains("menu/games_played: label \"1\"", menu);
        Assert.DoesNotContain("menu/units_spawned: label \"0\"", menu);
    }

    [Fact]
    public void EmptyNameBecomesUnknownWithANumber()
    {
        using HostRun host = new HostRun();
        // Once "; " becomes a newline, the first command is "type name_input " with nothing typed,
        // and the options screen must then show Unknown followed by digits.
        string options = HostRun.Screen(host.Run("type name_input ; click btn_options; show"), 1);
        Assert.Matches("options/options_name: input \"Unknown[0-9]+\"", options);
    }

    [Fact]
    public void SavedOptionsReturnToTheMainMenuAndShowAfterARestart()
    {
        using HostRun host = new HostRun();
        string output = host.Run("type name_input Ada; click btn_options; show; type options_name Bob; "
            + "slide options_volume 0.4; click btn_save_options; show");
        // The first options screen still shows the name typed at creation and volume 1.00. After
        // saving, the main menu is back, and a restart shows Bob at 0.40 with the audio at that
        // volume.
        Assert.Contains("options/options_name: input \"Ada\"", HostRun.Screen(output, 1));
        Assert.Contains("options/options_volume: slider 1.00", HostRun.Screen(output, 1));
        Assert.Contains("menu/btn_options", HostRun.Screen(output, 2));
        string options = HostRun.Screen(host.Run("click btn_options; show"), 1);
        Assert.Contains("options/options_name: input \"Bob\"", options);
        Assert.Contains("options/options_volume: slider 0.40", options);
        Assert.Contains("audio: volume 0.40; music-menu", options);
    }

    [Fact]
    public void TheOptionsVolumeSetsTheVolumeAtOnceSoALevelStartedAfterSavingPlaysAtIt()
    {
        using HostRun host = new HostRun();
        // The saved slider volume must already apply in a level started right after saving,
        // without a restart.
        string level = HostRun.Screen(host.Run("type name_input Ada; click btn_options; slide options_volume 0.3; "
            + "click btn_save_options; click btn_singleplayer; click 0; show"), 1);
        Assert.Contains("audio: volume 0.30", level);
    }

    [Fact]
    public void OptionsLeftByBackKeepTheSavedName()
    {
        using HostRun host = new HostRun();
        // Back leaves the options without saving, so after a restart the name is still Ada.
        host.Run("type name_input Ada; click btn_options; type options_name Bob; click btn_back");
        string options = HostRun.Screen(host.Run("click btn_options; show"), 1);
        Assert.Contains("options/options_name: input \"Ada\"", options);
    }

    [Fact]
    public void DeletedStatsShowZeroAndStayZeroAfterARestart()
    {
        using HostRun host = new HostRun();
        // Screen 1 shows one game played and screen 2 shows zeros after deleting. The restart run
        // must still show zeros, which proves the deletion was saved.
        string output = host.Run("type name_input Ada; " + PlayBriefly + "; show; click btn_delete_stats; show");
        Assert.Contains("menu/games_played: label \"1\"", HostRun.Screen(output, 1));
        Assert.Contains("menu/games_played: label \"0\"", HostRun.Screen(output, 2));
        Assert.Contains("menu/planets_captured: label \"0\"", HostRun.Screen(output, 2));
        string menu = HostRun.Screen(host.Run("show"), 1);
        Assert.Contains("menu/games_played: label \"0\"", menu);
        Assert.Contains("menu/units_spawned: label \"0\"", menu);
    }

    [Fact]
    public void UnpaidNoAdsButtonShowsAndStaysAfterTheFailedPurchase()
    {
        using HostRun host = new HostRun();
        // The host has no billing, so the purchase fails with the SOOMLA message and the button
        // stays enabled.
        string output = host.Run("type name_input Ada; show; click btn_no_ads; show");
        Assert.Contains("menu/btn_no_ads: button enabled", HostRun.Screen(output, 1));
        Assert.Contains("SOOMLA/UNITYbilling unavailable", output);
        Assert.Contains("menu/btn_no_ads: button enabled", HostRun.Screen(output, 2));
    }

    [Fact]
    public void MainMenuStartsTheAnalyticsSession()
    {
        using HostRun host = new HostRun();
        Assert.Contains("GoogleAnalytics: start session", host.Run("show"));
    }

    [Fact]
    public void GooglePlayPrintsThePageScriptAndQuitEndsTheProgram()
    {
        using HostRun host = new HostRun();
        string output = host.Run("type name_input Ada; click btn_google_play; click btn_quit; show");
        Assert.Contains("ExternalEval: window.open('http://play.google.com/store/apps/details?id=", output);
        // Quit ends the host before the last show can print, so the output holds no "scene " at
        // all, which is the marker HostRun.Screen splits on.
        Assert.DoesNotContain("scene ", output);
    }

    public class Paid : InProcess
    {
        [Fact]
        public void PaidNoAdsHidesTheButtonWhenTheMainMenuLoads()
        {
            StoreInventory.GiveItem(ClashStoreAssets.NO_ADS_LIFETIME_PRODUCT_ID, 1);
            try
            {
                // Two frames run after loading; then the store's first good must be the no-ads
                // item and the button must be hidden.
                Engine.LoadScene("Main menu");
                Engine.RunFrame();
                Engine.RunFrame();
                Assert.Same(ClashStoreAssets.NO_ADS_LTVG, StoreInfo.Goods[0]);
                Assert.False(MainMenu.instance.btnNoAdds.activeSelf);
            }
            finally
            {
                // The item is taken back and the static hasBoughtNoAds is reset even if an
                // assertion fails, so later tests in this process start unpaid.
                StoreInventory.GiveItem(ClashStoreAssets.NO_ADS_LIFETIME_PRODUCT_ID, -1);
                StoreMenu.hasBoughtNoAds = 0;
            }
        }
    }
}
