/*
 * Drives the main-menu flow from choosing single or multiplayer through to loading the game scene,
 * using Photon. QuickPlay sets the mode. TriggerGameType then sets one of three team-size flags
 * and either creates a room straight away offline or starts the ConnectToPhoton coroutine. Photon
 * callbacks carry it on: OnJoinedLobby tries a matching random room, OnPhotonRandomJoinFailed
 * creates one, and OnJoinedRoom either waits for player setup or calls GoToLevel. The allow flags
 * are the shared state that every matchmaking, room and level choice reads, and GoToLevel sends an
 * RPC that loads the scene on every client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;

public class Lobby : Photon.MonoBehaviour
{
    //PUBLIC VARIABLES
    public static Lobby instance;

    /// <summary>
    /// Level pools read by ChooseRandomLevel: VS1 for the 2v2 flag, VS2 for 3v3 and VS3 for 4v4;
    /// only each entry's name is used.
    /// </summary>
    public List<Object> levelsVS1 = new List<Object>();
    public List<Object> levelsVS2 = new List<Object>();
    public List<Object> levelsVS3 = new List<Object>();
    
    public UIImageButton singleplayer;
    public UIImageButton multiplayer;

    public UIToggle btn_2P;
    public UIToggle btn_3P;
    public UIToggle btn_4P;

    //PRIVATE VARIABLES
    private bool allow2P, allow3P, allow4P;

    /// <summary>
    /// True while ConnectToPhoton is waiting; Update only reacts to clicks while it is set.
    /// </summary>
    private bool connecting;
    private bool connectionFailed;
    private bool isMultiplayer;


    private void Awake()
    {
        instance = this;
    }


    void Start()
    {
        // Any connection or room still open when the lobby starts is dropped, so a new mode choice
        // begins from scratch.
        if (PhotonNetwork.connected || PhotonNetwork.connecting)
            PhotonNetwork.Disconnect();

        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        LoadLobbySettings();
    }

    void Update()
    {
        // A click on the Connect screen either dismisses a failure message or cancels an attempt
        // in progress.
        if (Input.GetMouseButtonDown(0) && connecting && MainMenu.instance.currentState == MainMenu.menuStates.Connect)
        {
            if (connectionFailed)
            {
                MainMenu.instance.ShowMenu(MainMenu.menuStates.MainMenu);
                connectionFailed = false;
            }
            else
                if (PhotonNetwork.connected || PhotonNetwork.connecting)
                {
                    // Stops the retry loop, otherwise it would connect again.
                    StopCoroutine("ConnectToPhoton");
                    PhotonNetwork.Disconnect();
                    MainMenu.instance.ShowMenu(MainMenu.menuStates.MainMenu);
                }
        }
    }

    public void OpenGooglePlay()
    {
        Application.ExternalEval("window.open('http://play.google.com/store/apps/details?id=YOUR_APP_ID','Clash google play')");
    }

    public void LoadLobbySettings()
    {
        SaveDataWeb.Load();

        allow2P = false;
        allow3P = false;
        allow4P = false;
    }

    //PHOTON METHODS

    void OnFailedToConnectToPhoton()
    {
        // Stopping the coroutine keeps SetupConnection from retrying every frame after the
        // failure.
        StopCoroutine("ConnectToPhoton");
        MainMenu.instance.connectInfo.text = "Failed to connect";
        connectionFailed = true;
    }

    //Used to wait for gettign connection with photon cloud
    IEnumerator ConnectToPhoton()
    {
        // Runs once per frame until connected; SetupConnection only starts a connection when the
        // peer is freshly created, so repeated calls don't open several.
        while (!PhotonNetwork.connected)
        {
            connecting = true;
            MainMenu.instance.connectInfo.text = "Connecting";
            SetupConnection();
            yield return null;
        }

        connecting = false;
        MainMenu.instance.connectInfo.text = "Connected";
    }

    void OnJoinedLobby()
    {
        MainMenu.instance.connectInfo.text = "Looking for game";
        // Matchmaking starts only once the lobby is joined; a failed random join lands in
        // OnPhotonRandomJoinFailed, which creates a room instead.
        JoinMultiplayerGame();
    }


    void SetupConnection()
    {
        if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
        {
            // The string is the game version; Photon only matches players who use the same value.
            PhotonNetwork.ConnectUsingSettings("1.0");
        }

        PhotonNetwork.playerName = GamePreferences.playerName;
    }

    //CONNECTION METHODS

    public void TriggerGameType()
    {
        // Cleared first so only the flag for the clicked button survives.
        allow2P = false;
        allow3P = false;
        allow4P = false;

        // Each button selects the next size up: a 1P button sets the 2v2 flag, 2P sets 3v3 and 3P
        // sets 4v4, the same for single- and multiplayer variants.
        if (UIEventTrigger.current.name == "btn_1P_sp" || UIEventTrigger.current.name == "btn_1P_mp")
        {
            allow2P = true;
        }
        else if (UIEventTrigger.current.name == "btn_2P_sp" || UIEventTrigger.current.name == "btn_2P_mp")
        {
            allow3P = true;
        }
        else if (UIEventTrigger.current.name == "btn_3P_sp" || UIEventTrigger.current.name == "btn_3P_mp")
        {
            allow4P = true;
        }

        // Offline play needs no server, so the room is created at once; multiplayer first waits
        // for the connection.
        if (!isMultiplayer)
        {
            CreateNewRoom();
        }
        else
        {
            MainMenu.instance.ShowMenu(MainMenu.menuStates.Connect);

            StartCoroutine("ConnectToPhoton");
        }
    }

    //Try to join a room depending on what game type is selected
    void JoinMultiplayerGame()
    {
        // Random join only matches rooms whose lobby-visible gameType equals this value and whose
        // max player count matches, mirroring CreateNewRoom; e.g. the 3v3 flag searches for
        // gameType 3v3 with 3 players.
        ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable();

        if (allow2P)
        {
            expectedCustomRoomProperties.Add("gameType", "2v2");
            PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, 2);
        }
        else if (allow3P)
        {
            expectedCustomRoomProperties.Add("gameType", "3v3");
            PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, 3);
        }
        else
        {
            expectedCustomRoomProperties.Add("gameType", "4v4");
            PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, 4);
        }

    }

    //Called when multiplayer or singleplayer is selected from main menu
    public void QuickPlay()
    {
        SaveDataWeb.Save();

        if (UIEventTrigger.current.name == "btn_multiplayer")
        {
            MainMenu.instance.ShowMPOptions();

            // Only recorded here; connecting waits until TriggerGameType picks a team size.
            isMultiplayer = true;   
        }
        else //Play offline if not multiplayer
        {
            SetOfflineMode();

            MainMenu.instance.ShowSPOptions();
        }
    }

    public void SetOfflineMode()
    {
        isMultiplayer = false;
        
        if (PhotonNetwork.connected || PhotonNetwork.connecting)
            PhotonNetwork.Disconnect();

        // With offline mode on, Photon room calls run locally, so CreateNewRoom and OnJoinedRoom
        // work without a server.
        PhotonNetwork.offlineMode = true;
    }

    public void Quit()
    {
        Application.Quit();
    }

    //NETWORKING METHODS

    //Called when joining room failed
    void OnPhotonRandomJoinFailed()
    {
        //Create a new room
        CreateNewRoom();
    }

    void CreateNewRoom()
    {
        string levelToPlay = ChooseRandomLevel();
        // The level whose file was picked becomes the current level, as LevelManager.PlayLevel does.
        LevelGenerator.instance.currentLevel = System.Array.Find(GameStats.levelsArrayTest, level => level.levelFile != null && level.levelFile.name == levelToPlay);
        CreateNewRoom(levelToPlay);
    }

    //Used to setup networking rooms for different types of game options
    public void CreateNewRoom(string levelToPlay)
    {
        // A client can be in only one room, so any current room is left first.
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        LevelGenerator.instance.SetLevel(levelToPlay);

        int amountOfPlayers = 0;
        ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable();

        if (allow2P)
        {
            //We are trying to set up a 2 player game
            amountOfPlayers = 2;
            customRoomProperties.Add("gameType", "2v2");
        }
        else if (allow3P)
        {
            //3 player game
            amountOfPlayers = 3;
            customRoomProperties.Add("gameType", "3v3");
        }
        else
        {
            amountOfPlayers = 4;
            customRoomProperties.Add("gameType", "4v4");
        }

        // The level travels with the room so that GoToLevel can read it back from the room
        // properties.
        customRoomProperties.Add("levelToPlay", levelToPlay);

        // Only keys listed here are visible in the lobby, which is what lets JoinRandomRoom filter
        // by gameType.
        string[] propertiesInLobby = { "gameType", "levelToPlay" };

        RoomOptions roomOptions = new RoomOptions
        {
            maxPlayers = amountOfPlayers,
            customRoomProperties = customRoomProperties,
            customRoomPropertiesForLobby = propertiesInLobby
        };


        // A null name lets the server assign a unique room name.
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    //Select a random level
    string ChooseRandomLevel()
    {
        // Stays empty when no flag is set.
        string levelToPlay = string.Empty;

        if (allow2P)
        {
            // Random.Range with ints excludes the upper bound; e.g. three levels give index 0, 1
            // or 2.
            var amount = Random.Range(0, levelsVS1.Count);
            levelToPlay = levelsVS1[amount].name;
        }
        else if (allow3P)
        {
            //3 player game
            var amount = Random.Range(0, levelsVS2.Count);
            levelToPlay = levelsVS2[amount].name;
        }
        else if (allow4P)
        {
            var amount = Random.Range(0, levelsVS3.Count);
            levelToPlay = levelsVS3[amount].name;
        }

        return levelToPlay;
    }
    

    void OnJoinedRoom()
    {
        // Online, players first pick slots and teams in the menu; offline there is no one to wait
        // for, so the level starts at once.
        if (!PhotonNetwork.offlineMode)
        {
            MainMenu.instance.SetAmountOfPlayers();
        }
        else
        {
            GoToLevel();
        }
    }

    //Called when everyone has agreed to the settings
    public void GoToLevel()
    {
        if (!PhotonNetwork.offlineMode)
        {
            //Set level to play based on room properties
            string levelToPlay = (string)PhotonNetwork.room.customProperties["levelToPlay"];

            //Set teams and player numbers from player selection
            LevelGenerator.instance.playersAndTeamsLinks.Clear();
            LevelGenerator.instance.playerTeamNumbers.Clear();
            foreach (PlayerInfo p in MainMenu.instance.playerSlots)
            {
                if (p.used)
                {
                    LevelGenerator.instance.playerTeamNumbers.Add((int)p.team.teamColor);
                    LevelGenerator.instance.playersAndTeamsLinks.Add(p.ownerID, (int)p.team.teamColor);
                }
            }

            LevelGenerator.instance.SetLevel(levelToPlay);
        }

        MainMenu.instance.ShowMenu(MainMenu.menuStates.Loading);
        // Sent to all clients, this one included, with the team links so each sets the same
        // mapping before loading.
        photonView.RPC("GoToLevelNetwork", PhotonTargets.All, LevelGenerator.instance.playersAndTeamsLinks);
    }

    [RPC]
    void GoToLevelNetwork(Dictionary<int,int> teamLinks)
    {
        LevelGenerator.instance.playersAndTeamsLinks = teamLinks;

        // Incoming network messages stay queued rather than handled while the scene changes, until
        // this is set back to true.
        PhotonNetwork.isMessageQueueRunning = false;
        LoadLevelAsync("default");
    }

    void LoadLevelAsync(string level)
    {
        Application.LoadLevel(level);
    }
}
