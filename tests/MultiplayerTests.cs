using System.Linq;
using UnityEngine;
using Xunit;

// Multiplayer through the host; `join`, `leave` and `server` play the other players and the network.
public class MultiplayerTests
{
    const string Lobby2 = "type name_input Ada; click btn_multiplayer; click btn_1P_mp; wait 0.5; ";
    const string Menu = "menu/btn_multiplayer: button enabled";
    const string Status = "lobby/lobby_status: label \"";

    [Fact]
    public void ConnectingThenLookingForGameThenATwoPlayerLobbyWithThePlayerInSlotOne()
    {
        using HostRun host = new HostRun();
        string output = host.Run("type name_input Ada; click btn_multiplayer; show; click btn_1P_mp; show; wait 0.07; show; wait 0.4; show");
        Assert.Contains("mp_options/btn_3P_mp: button enabled", HostRun.Screen(output, 1));
        Assert.Contains("connect/connect_info: label \"Connecting\"", HostRun.Screen(output, 2));
        Assert.Contains("connect/connect_info: label \"Looking for game\"", HostRun.Screen(output, 3));
        string lobby = HostRun.Screen(output, 4);
        Assert.Contains(Status + "Waiting for 1 player\"", lobby);
        Assert.Contains("lobby/slot1/playerName: label \"Ada\"", lobby);
        Assert.Contains("lobby/slot1/colorPicker: sprite color-blue-highlight", lobby);
        Assert.Contains("lobby/slot2/playerName: label \"empty slot\"", lobby);
        Assert.Contains("lobby/btn_start_game: button disabled", lobby);
    }

    [Fact]
    public void RoomSizeFollowsTheButtonAndTheStatusCountsTheMissingPlayersInTheRightNumber()
    {
        using HostRun host = new HostRun();
        string output = host.Run("type name_input Ada; click btn_multiplayer; click btn_2P_mp; wait 0.5; show; join Bob; show; "
            + "click btn_back; click btn_multiplayer; click btn_3P_mp; wait 0.5; show");
        string three = HostRun.Screen(output, 1);
        Assert.Contains(Status + "Waiting for 2 players\"", three);
        Assert.Contains("lobby/slot3/playerName: label \"empty slot\"", three);
        Assert.Contains(Status + "Waiting for 1 player\"", HostRun.Screen(output, 2));
        string four = HostRun.Screen(output, 3);
        Assert.Contains(Status + "Waiting for 3 players\"", four);
        Assert.Contains("lobby/slot4/playerName: label \"empty slot\"", four);
    }

    [Fact]
    public void NoServerFailsToConnectAndAClickWhileFailedOrConnectingReturnsToTheMenuForGood()
    {
        using HostRun host = new HostRun();
        string output = host.Run("type name_input Ada; server off; click btn_multiplayer; click btn_1P_mp; wait 0.5; show; press; release; show; "
            + "server on; click btn_multiplayer; click btn_1P_mp; press; release; wait 2; show");
        Assert.Contains("connect/connect_info: label \"Failed to connect\"", HostRun.Screen(output, 1));
        Assert.Contains(Menu, HostRun.Screen(output, 2));
        // The retry loop stopped: no connection, no lobby afterwards.
        string cancelled = HostRun.Screen(output, 3);
        Assert.Contains(Menu, cancelled);
        Assert.DoesNotContain("lobby", cancelled);
    }

    [Fact]
    public void JoinFillsSlotTwoAndEnablesStartLeaveEmptiesItAndThePlayerPicksAColour()
    {
        using HostRun host = new HostRun();
        string output = host.Run(Lobby2 + "join Bob; show; leave Bob; show; click colorPicker; click Green; show");
        string full = HostRun.Screen(output, 1);
        Assert.Contains("lobby/slot2/playerName: label \"Bob\"", full);
        Assert.Contains(Status + "Waiting for host to start\"", full);
        Assert.Contains("lobby/btn_start_game: button enabled", full);
        string left = HostRun.Screen(output, 2);
        Assert.Contains("lobby/slot2/playerName: label \"empty slot\"", left);
        Assert.Contains("lobby/btn_start_game: button disabled", left);
        Assert.Contains("lobby/slot1/colorPicker: sprite color-green-highlight", HostRun.Screen(output, 3));
    }

    [Fact]
    public void AColourHeldByAnotherPlayerIsRefusedAndTheJoinerGetsAFreeOne()
    {
        using HostRun host = new HostRun();
        string output = host.Run(Lobby2 + "click slot1/colorPicker; click Yellow; join Bob; click slot1/colorPicker; click Blue; show");
        string lobby = HostRun.Screen(output, 1);
        Assert.Contains("lobby/slot1/colorPicker: sprite color-yellow-highlight", lobby);
        Assert.Contains("lobby/slot2/colorPicker: sprite color-blue-highlight", lobby);
    }

    [Fact]
    public void StartLoadsTheLevelAndWaitsForTheOtherClients()
    {
        using HostRun host = new HostRun();
        string level = HostRun.Screen(host.Run(Lobby2 + "join Bob; click btn_start_game; wait 3; show"), 1);
        Assert.StartsWith("Default", level);
        Assert.Contains("Loading/LoadingLabel: label \"Loading\"", level);
        Assert.Contains("planet-neutral 4", level);
    }

    [Fact]
    public void BackInTheLobbyDisconnectsAndShowsTheMenu()
    {
        using HostRun host = new HostRun();
        string output = host.Run(Lobby2 + "join Bob; click btn_back; show; click btn_multiplayer; click btn_1P_mp; wait 0.5; show");
        Assert.Contains(Menu, HostRun.Screen(output, 1));
        // Bob's room went with the connection: a new one is made.
        Assert.Contains(Status + "Waiting for 1 player\"", HostRun.Screen(output, 2));
    }

    [Fact]
    public void PausedOverTenSecondsOrServerLostInAnOnlineLevelShowsTheDisconnectScreen()
    {
        using HostRun host = new HostRun();
        string start = "join Bob; click btn_start_game; wait 1; ";
        string output = host.Run(Lobby2 + start + "pause; wait 5; resume; show; pause; wait 11; resume; show; "
            + "click btn_back; click btn_multiplayer; click btn_1P_mp; wait 0.5; " + start + "server off; show");
        Assert.StartsWith("Default", HostRun.Screen(output, 1));
        Assert.Contains("disconnected/disconnect_message", HostRun.Screen(output, 2));
        Assert.Contains("disconnected/disconnect_message", HostRun.Screen(output, 3));
    }

    // In this process: the master builds the level with the slots' teams and takes its own colour.
    public class Rules : InProcess
    {
        [Fact]
        public void TheMasterBuildsTheLevelWithTheSlotTeamsAndGetsItsOwnColour()
        {
            PhotonServer.Online = true;
            PhotonNetwork.Disconnect();
            Engine.LoadScene("Main menu");
            Engine.RunFrame();
            try
            {
                foreach (string line in (Lobby2 + "click colorPicker; click Green; join Bob; click btn_start_game; wait 1").Split("; "))
                {
                    Program.Execute(line);
                }
                Assert.Equal("Default", Application.loadedLevelName);
                // Level2: file team 1 is slot 1 (Ada, green), file team 2 is slot 2 (Bob, blue), two neutral.
                Assert.Equal("blue green neutral neutral", string.Join(" ", ((Planet[])Object.FindObjectsOfType(typeof(Planet))).Select(p => p.team.teamColor.ToString()).OrderBy(t => t)));
                Assert.Equal(Teams.TeamColors.green, GameManager.instance.team.teamColor);
            }
            finally
            {
                PhotonNetwork.Disconnect();
            }
        }
    }
}
