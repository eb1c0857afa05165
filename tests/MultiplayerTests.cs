/*
 * Plays two-player online matches across separate processes. An OnlineRun supplies a server
 * process and one host process per player, and each test drives them by sending commands and
 * reading the screens they print. Room, then Match, build the shared starting point in order:
 * server, two lobbies, Bob's switch to green, then start, loading and countdown on both hosts. The
 * server is kept in a field so a test can stop it later. Show, Step and WaitFor run frames on one
 * host only, so when both must advance, OnlineRun.Together alternates them step by step.
 */
using System.Text.RegularExpressions;
using Xunit;

// Online play: the server stand-in and one host per player (Ada, Bob, …), each its own process.
public class MultiplayerTests : System.IDisposable
{
    /// <summary>
    /// Screen lines the tests wait for. Status is only the opening of the lobby label; tests append
    /// the expected text and closing quote.
    /// </summary>
    const string Menu = "menu/btn_multiplayer: button enabled";
    const string Status = "lobby/lobby_status: label \"";
    const string Victory = "GameEnd/Victory: sprite victory";
    const string Defeat = "GameEnd/Defeat: sprite defeat";
    const string Disconnected = "disconnected/disconnect_message";

    /// <summary>
    /// xUnit creates a new instance of this class for each test and disposes it afterwards, so
    /// every test gets its own run, port and processes.
    /// </summary>
    readonly OnlineRun run = new OnlineRun();
    /// <summary>
    /// Set only by Room; tests that start the server themselves leave it null.
    /// </summary>
    OnlineProcess server;

    public void Dispose()
    {
        run.Dispose();
    }

    OnlineProcess Lobby(string name, string sizeButton = "btn_1P_mp")
    {
        // Each lobby is a new process. The size button picks the room size, and the call returns
        // once the lobby status line shows.
        OnlineProcess host = run.Host();
        host.Send("type name_input " + name + "; click btn_multiplayer; click " + sizeButton);
        host.WaitFor(Status);
        return host;
    }

    // A full 2-player room: Ada, the master, blue in slot 1; Bob green in slot 2.
    (OnlineProcess, OnlineProcess) Room()
    {
        server = run.Server();
        OnlineProcess ada = Lobby("Ada");
        OnlineProcess bob = Lobby("Bob");
        // Both hosts wait to see Bob in slot 2 before Bob picks green. Ada then waits for green so
        // every later test starts from the same colours.
        ada.WaitFor("lobby/slot2/playerName: label \"Bob\"");
        bob.WaitFor("lobby/slot2/playerName: label \"Bob\"");
        bob.Send("click slot2/colorPicker; click Green");
        ada.WaitFor("lobby/slot2/colorPicker: sprite color-green-highlight");
        return (ada, bob);
    }

    // The level loads on both and the countdown runs out on both.
    (OnlineProcess, OnlineProcess) Match()
    {
        (OnlineProcess ada, OnlineProcess bob) = Room();
        // Bob is stepped, with Ada alongside, until his countdown label shows. Seven more seconds
        // on both let the countdown finish.
        ada.Send("click btn_start_game");
        OnlineRun.Together(bob, ada, 30, 0.1f, "Charging FTL");
        OnlineRun.Together(ada, bob, 7);
        return (ada, bob);
    }

    // Holds the button over the soldiers at the one point, and lets go over the other.
    static void Drag(OnlineProcess host, float fromX, float fromY, float toX, float toY)
    {
        // The drag's waits run frames only on this host; the other host does not advance
        // meanwhile.
        host.Send($"point {fromX} {fromY}; press; wait 1; point {toX} {toY}; wait 0.3; release");
    }

    static int Count(string pattern, string screen)
    {
        // Returns the first capture group as an int, or 0 when the pattern is absent, so a missing
        // soldier or unit line counts as none.
        Match match = Regex.Match(screen, pattern);
        return match.Success ? int.Parse(match.Groups[1].Value) : 0;
    }

    [Fact]
    public void WithNoServerConnectingFailsAndAClickWhileConnectingReturnsToTheMenuForGood()
    {
        // With no server started, connecting fails, and press and release on the failure screen
        // return to the menu. Once a server runs, the same press and release during connecting
        // cancel the attempt, and two seconds later there is still no lobby.
        OnlineProcess ada = run.Host();
        ada.Send("type name_input Ada; click btn_multiplayer; click btn_1P_mp");
        Assert.Contains("connect/connect_info: label \"Connecting\"", ada.Show());
        ada.WaitFor("connect/connect_info: label \"Failed to connect\"");
        ada.Send("press; release");
        Assert.Contains(Menu, ada.Show());
        run.Server();
        ada.Send("click btn_multiplayer; click btn_1P_mp; press; release");
        string later = ada.Step(2);
        Assert.Contains(Menu, later);
        Assert.DoesNotContain("lobby/", later);
    }

    [Fact]
    public void TheFirstPlayerCreatesARoomTheNextJoinsItAndAnotherSizeGetsARoomOfItsOwn()
    {
        run.Server();
        OnlineProcess ada = run.Host();
        ada.Send("type name_input Ada; click btn_multiplayer; click btn_1P_mp");
        // Frame by frame until its room shows (answers may come a frame late): the search shows before it.
        string before = "", alone = ada.Step(0.02f);
        // Runs at most 500 frames of 0.02 seconds. Every screen before the lobby is kept so the
        // search label can be found among them.
        for (int frame = 0; frame < 500 && !alone.Contains(Status); frame++)
        {
            before += alone;
            alone = ada.Step(0.02f);
        }
        Assert.Contains("connect/connect_info: label \"Looking for game\"", before);
        // The first player alone is in slot 1, in blue, and cannot start yet.
        Assert.Contains(Status + "Waiting for 1 player\"", alone);
        Assert.Contains("lobby/slot1/playerName: label \"Ada\"", alone);
        Assert.Contains("lobby/slot1/colorPicker: sprite color-blue-highlight", alone);
        Assert.Contains("lobby/btn_start_game: button disabled", alone);

        OnlineProcess bob = Lobby("Bob");
        // Cid asks for the larger size and gets a room of its own, waiting for two more players.
        // Bob instead joins Ada's room, in yellow.
        OnlineProcess cid = Lobby("Cid", "btn_2P_mp");
        Assert.Contains(Status + "Waiting for 2 players\"", cid.Show());
        string master = ada.WaitFor("lobby/slot2/playerName: label \"Bob\"");
        Assert.Contains("lobby/slot2/colorPicker: sprite color-yellow-highlight", master);
        Assert.Contains("lobby/btn_start_game: button enabled", master);
        string joined = bob.WaitFor("lobby/slot2/playerName: label \"Bob\"");
        Assert.Contains("lobby/slot1/playerName: label \"Ada\"", joined);
        Assert.Contains("lobby/slot1/colorPicker: sprite color-blue-highlight", joined);
        Assert.Contains("lobby/slot2/colorPicker: sprite color-yellow-highlight", joined);
        Assert.Contains(Status + "Waiting for host to start\"", joined);
        Assert.Contains("lobby/btn_start_game: button disabled", joined);
    }

    [Fact]
    public void AColourPickedByTheJoinerShowsOnTheMasterAndAColourHeldThereIsRefused()
    {
        (OnlineProcess ada, OnlineProcess bob) = Room();
        // Blue is held by Ada, so Bob's pick is refused and green stays on both screens.
        bob.Send("click slot2/colorPicker; click Blue");
        Assert.Contains("lobby/slot2/colorPicker: sprite color-green-highlight", bob.Show());
        Assert.Contains("lobby/slot2/colorPicker: sprite color-green-highlight", ada.Step(0.5f));
    }

    [Fact]
    public void BackOrTheEndOfItsInputTakesAPlayerOutOfTheRoom()
    {
        (OnlineProcess ada, OnlineProcess bob) = Room();
        // Back leaves at once: Ada's slot 2 empties and start is disabled again. Cid then joins,
        // and ending Cid's input frees the slot the same way.
        bob.Send("click btn_back");
        Assert.Contains(Menu, bob.Show());
        string left = ada.WaitFor("lobby/slot2/playerName: label \"empty slot\"");
        Assert.Contains(Status + "Waiting for 1 player\"", left);
        Assert.Contains("lobby/btn_start_game: button disabled", left);

        OnlineProcess cid = Lobby("Cid");
        ada.WaitFor("lobby/slot2/playerName: label \"Cid\"");
        cid.End();
        ada.WaitFor("lobby/slot2/playerName: label \"empty slot\"");
    }

    [Fact]
    public void StartLoadsTheSameLevelOnBothAndTheCountdownWaitsForBoth()
    {
        (OnlineProcess ada, OnlineProcess bob) = Room();
        ada.Send("click btn_start_game");
        // Two seconds after start, the master is already in the Default scene with its loading
        // label.
        string waiting = ada.Step(2);
        Assert.StartsWith("scene Default", waiting);
        Assert.Contains("Loading/LoadingLabel: label \"Loading\"", waiting);
        OnlineRun.Together(bob, ada, 30, 0.1f, "Charging FTL");
        Assert.Contains("Charging FTL", ada.Step(0.1f));
        OnlineRun.Together(ada, bob, 7);
        // Both hosts show the same planets. Ada's unit label equals her blue soldier count, Bob
        // sees some blue soldiers, and Bob's own unit count is at least 10 but below Ada's.
        string planets = "planet-blue 1, planet-green 1, planet-neutral 2";
        string adaScreen = ada.Show(), bobScreen = bob.Show();
        Assert.Contains(planets, adaScreen);
        Assert.Contains(planets, bobScreen);
        int adaUnits = Count("Units: (\\d+)/100", adaScreen);
        Assert.Equal(Count("soldier-blue (\\d+)", adaScreen), adaUnits);
        Assert.True(Count("soldier-blue (\\d+)", bobScreen) > 0);
        Assert.InRange(Count("Units: (\\d+)/100", bobScreen), 10, adaUnits - 1);
    }

    [Fact]
    public void OrdersCrossBetweenHostsSoldiersCaptureOnBothAndFightOnBoth()
    {
        (OnlineProcess ada, OnlineProcess bob) = Match();
        // Ten seconds lets soldiers spawn. Ada captures the neutral planet at (0,-3), and both
        // hosts must see it before Bob attacks Ada's planet. Over the next 30 seconds each host
        // must show shots of both colours and a death.
        OnlineRun.Together(ada, bob, 10, 0.5f);
        Drag(ada, -4, -1, 0, -3);
        ada.WaitFor("planet-blue 2");
        bob.WaitFor("planet-blue 2");
        Drag(bob, 4, 1, -4, -1);
        (string a, string b) = OnlineRun.Together(ada, bob, 30);
        foreach (string screens in new[] { a, b })
        {
            Assert.Contains("projectile-blue", screens);
            Assert.Contains("projectile-green", screens);
            Assert.Contains("soldier-death", screens);
        }
    }

    [Fact]
    public void DestroyingTheOtherPlayersLastPlanetWinsAndDefeatsIt()
    {
        (OnlineProcess ada, OnlineProcess bob) = Match();
        // After 15 seconds of build-up, Ada attacks Bob's planet. The run stops when Ada shows
        // victory, and Bob must then reach defeat with the same event label.
        OnlineRun.Together(ada, bob, 15, 0.5f);
        Drag(ada, -4, -1, 4, 1);
        (string won, string _) = OnlineRun.Together(ada, bob, 60, 0.5f, Victory);
        string gone = "PlayerEvent: label \"The green team has been defeated!\"";
        Assert.Contains(gone, won);
        Assert.Contains(gone, bob.WaitFor(Defeat));
    }

    [Fact]
    public void APlayerPausedOverTenSecondsIsOutAndTheOtherWins()
    {
        (OnlineProcess ada, OnlineProcess bob) = Match();
        // Bob's pause lasts 11 seconds of his frames. He lands on the disconnect screen, and Ada
        // wins with green reported defeated.
        bob.Send("pause; wait 11; resume");
        bob.WaitFor(Disconnected);
        Assert.Contains("PlayerEvent: label \"The green team has been defeated!\"", ada.WaitFor(Victory));
    }

    [Fact]
    public void WhenTheMastersInputEndsTheOtherBecomesMasterMarksItOutAndWins()
    {
        (OnlineProcess ada, OnlineProcess bob) = Match();
        // Ending Ada's input closes her process; Bob must then win with blue reported defeated.
        ada.End();
        Assert.Contains("PlayerEvent: label \"The blue team has been defeated!\"", bob.WaitFor(Victory));
    }

    [Fact]
    public void WhenTheMasterLeavesAfterLongFightingTheOtherKeepsItsSoldiersAndSpawnsOn()
    {
        (OnlineProcess ada, OnlineProcess bob) = Match();
        // Waves meeting in the middle, until more soldiers have died and spawned than the pool of 200 holds.
        for (int wave = 0; wave < 8; wave++)
        {
            Drag(ada, -4, -1, 0, 0);
            Drag(bob, 4, 1, 0, 0);
            OnlineRun.Together(ada, bob, 12, 0.5f);
        }
        // Counted before Ada leaves. Ten seconds after her defeat, Bob's green soldiers must be at
        // least as many and at most 100.
        int before = Count("soldier-green (\\d+)", bob.Show());
        ada.End();
        bob.WaitFor("PlayerEvent: label \"The blue team has been defeated!\"");
        Assert.InRange(Count("soldier-green (\\d+)", bob.Step(10)), before, 100);
    }

    [Fact]
    public void TheServerStoppedMidMatchShowsTheDisconnectScreenOnBoth()
    {
        (OnlineProcess ada, OnlineProcess bob) = Match();
        // Stopping the server must bring each host to the main menu scene, with the disconnect
        // message on the screen that shows it.
        server.End();
        Assert.Contains(Disconnected, ada.WaitFor("scene Main menu"));
        Assert.Contains(Disconnected, bob.WaitFor("scene Main menu"));
    }
}
