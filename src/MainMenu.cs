/*
 * Runs the menu screens and the multiplayer lobby. Start loads saved preferences and stats and
 * picks the first screen. ShowMenu hides every container and then shows the one for the requested
 * state. In the lobby, the master client assigns each player a slot and a free team color and
 * sends them by RPC, so every client fills the same playerSlots list. Slots are addressed by their
 * 1-based slotNumber.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenu : Photon.MonoBehaviour
{
    public static MainMenu instance;

    /// <summary>
    /// Each state maps to one container in ShowMenu. Lobby and Loading are only reached through it.
    /// </summary>
    public enum menuStates
    {
        MainMenu,
        Options,
        Lobby,
        Loading,
        PlayerCreation,
        SPOptions,
        MPOptions,
        Connect,
        Disconnected
    };

    public UILabel gamesLost;
    public UILabel gamesWon;
    public UILabel gamesPlayed;

    public UILabel planetsCaptured;
    public UILabel planetsDestroyed;
    public UILabel planetsUpgraded;

    public UILabel unitsDestroyed;
    public UILabel unitsSpawned;

    public GameObject menuContainer;
    public GameObject statsContainer;
    public GameObject loadingContainer;
    public GameObject lobbyContainer;
    public GameObject playerCreationContainer;
    public GameObject SPOptionsContainer;
    public GameObject MPOptionsContainer;
    public GameObject disconnectContainer;

    public GameObject connectWindow;
    public UILabel connectInfo;

    public UIButton startGame;

    public GameObject optionsContainer;
    public UIInput playerName;
    public UISlider musicVolume;

    public UILabel lobbyStatus;

    public menuStates currentState = menuStates.MainMenu;

    public AudioClip joinClip;
    public AudioClip leaveClip;

    public GameObject btnNoAdds;

    /// <summary>
    /// Slots are taken as ordered by slotNumber: slotNumber n is read from index n-1.
    /// </summary>
    public List<PlayerInfo> playerSlots = new List<PlayerInfo>();
    public List<UIImageButton> buttons = new List<UIImageButton>(); 


    private void Awake()
    {
        instance = this;
        // Restores normal time, in case an earlier scene left the game paused or slowed.
        Time.timeScale = 1;
    }

	// Use this for initialization
	private void Start ()
	{
        // Sets 100 first so that, on a first launch with no saved musicVolume, the Save below
        // writes a value that Load can then read back.
        GamePreferences.musicVolume = 100;

        if(!PlayerPrefs.HasKey("musicVolume"))
        {
            SaveDataWeb.Save();
        }

        SaveDataWeb.Load();
        LoadStats();

        AudioListener.volume = GamePreferences.musicVolume;
        // The stored volume can be 100, so it is capped to 1, the top of the listener's range.
        if (AudioListener.volume > 1)
            AudioListener.volume = 1;

        GameObject.Find("_LevelGenerator").GetComponent<AudioSource>().Play();

        // Priority order: a disconnect notice first, then the level picker after returning from a
        // level, then the main menu for a named player. A player with no name gets the name
        // screen, and the level progress is reset.
        if (DisconnectChecker.instance.wasDisconnected)
        {
            ShowMenu(menuStates.Disconnected);
            DisconnectChecker.instance.wasDisconnected = false;
        }
        else if(LevelGenerator.instance.cameFromLevel)
        {
            Lobby.instance.SetOfflineMode();
            ShowMenu(menuStates.SPOptions);
        }
        else if (GamePreferences.playerName.Length > 0)
        {
            ShowMenu(menuStates.MainMenu);
        }
        else
        {
            ShowMenu(menuStates.PlayerCreation);
            LevelManager.instance.ResetLevels();
        }
         
        //if no name load name creation
        //else main menu

        UnityEngine.Cursor.visible = true;

        // Starting stays disabled until SetLobbyStatusText finds a full room on the master client.
        startGame.isEnabled = false;
        
	}

    void LoadStats()
    {
        gamesLost.text = GameStats.gamesLost.ToString();
        gamesWon.text = GameStats.gamesWon.ToString();
        gamesPlayed.text = GameStats.gamesPlayed.ToString();

        planetsCaptured.text = GameStats.planetsCaptured.ToString();
        planetsDestroyed.text = GameStats.planetsDestroyed.ToString();
        planetsUpgraded.text = GameStats.planetsUpgraded.ToString();

        unitsDestroyed.text = GameStats.unitsDestroyed.ToString();
        unitsSpawned.text = GameStats.unitsSpawned.ToString();
    }

    public void SubmitPlayerName()
    {
        string name = UIInput.current.value;
        SetPlayerName(name);
        ShowMenu(menuStates.MainMenu);
    }

    private void SetPlayerName(string name)
    {
        // An empty name gets a random fallback, from "Unknown0" to "Unknown998", because
        // Random.Range with ints excludes the upper bound.
        if (name.Length == 0)
        {
            name = "Unknown" + UnityEngine.Random.Range(0,999);
        }
        GamePreferences.playerName = name;
        SaveDataWeb.Save();
    }

    public void SaveOptions()
    {
        GamePreferences.musicVolume = musicVolume.value;
        SetPlayerName(playerName.value);

        // SetPlayerName already saved once; this save runs again after both values are set.
        SaveDataWeb.Save();

        ShowMenu(menuStates.MainMenu);
    }



    public void ShowMenu(menuStates state)
    {
        currentState = state;
        // Every container is hidden first, so exactly one is visible after the switch, whatever
        // the previous state was.
        menuContainer.SetActive(false);
        optionsContainer.SetActive(false);
        loadingContainer.SetActive(false);
        lobbyContainer.SetActive(false);
        playerCreationContainer.SetActive(false);
        SPOptionsContainer.SetActive(false);
        MPOptionsContainer.SetActive(false);
        connectWindow.SetActive(false);
        disconnectContainer.SetActive(false);

        // The background is fully opaque on the main menu and the level picker, and fades to half
        // alpha on every other screen.
        if(state == menuStates.MainMenu || state == menuStates.SPOptions)
            TweenAlpha.Begin(GameObject.Find("Background"),1f,1f);
        else
            TweenAlpha.Begin(GameObject.Find("Background"), 1f, 0.5f);


        switch (state)
        {
            case menuStates.MainMenu:
                menuContainer.SetActive(true);
                UITweener[] tweensContainerMainMenu = menuContainer.transform.GetComponentsInChildren<UITweener>();
                ResetAnims(tweensContainerMainMenu);
                break;
            case menuStates.Options:
                optionsContainer.SetActive(true);
                UITweener[] tweensContainerOptions = optionsContainer.transform.GetComponentsInChildren<UITweener>();
                ResetAnims(tweensContainerOptions);
                break;
            case menuStates.Loading:
                loadingContainer.SetActive(true);
                break;
            case menuStates.Lobby:
                lobbyContainer.SetActive(true);
                UITweener[] tweensContainerLobby = lobbyContainer.transform.GetComponentsInChildren<UITweener>();
                ResetAnims(tweensContainerLobby);
                break;
            case menuStates.PlayerCreation:
                playerCreationContainer.SetActive(true);
                break;
            case menuStates.SPOptions:
                SPOptionsContainer.SetActive(true);
                LevelManager.instance.Reset();
                // The grid is laid out and the scroll reset before centering, so CenterOnLevel
                // works from the final slot positions. CheckButtonData then refreshes the lock and
                // completed sprites.
                LevelManager.instance.draggablePanel.GetComponent<UIGrid>().Reposition();
                LevelManager.instance.CenterOnLevel();
                LevelManager.instance.CheckButtonData();
                UITweener[] tweensContainerSPOptions = SPOptionsContainer.transform.GetComponentsInChildren<UITweener>();
                ResetAnims(tweensContainerSPOptions);
                break;
            case menuStates.MPOptions:
                MPOptionsContainer.SetActive(true);
                UITweener[] tweensContainerMPOptions = MPOptionsContainer.transform.GetComponentsInChildren<UITweener>();
                ResetAnims(tweensContainerMPOptions);
                break;
            case menuStates.Connect:
                connectWindow.SetActive(true);
                break;
            case menuStates.Disconnected:
                disconnectContainer.SetActive(true);
                break;
        }
    }

    void ResetAnims(UITweener[] tweensToReset)
    {
        foreach (UITweener tween in tweensToReset)
        {
            // Rewinding before Play makes the intro tweens replay each time a screen is opened,
            // not only the first time.
            tween.ResetToBeginning();
            tween.Play();
        }
    }

    public void LoadOptions()
    {
        ShowMenu(menuStates.Options);
        // The name is set as both placeholder and value, so the field shows the current name ready
        // to edit.
        playerName.defaultText = GamePreferences.playerName;
        playerName.value = GamePreferences.playerName;

        // The slider gets the raw stored value, which can be 100 right after a first launch.
        musicVolume.value = GamePreferences.musicVolume;
    }

    public void DeleteStats()
    {
        GameStats.gamesLost = 0;
        GameStats.gamesWon = 0;
        GameStats.gamesPlayed = 0;

        GameStats.planetsCaptured = 0;
        GameStats.planetsDestroyed = 0;
        GameStats.planetsUpgraded = 0;
        // planetsDowngraded is reset too, although LoadStats has no label for it.
        GameStats.planetsDowngraded = 0;

        GameStats.unitsDestroyed = 0;
        GameStats.unitsSpawned = 0;

        SaveDataWeb.Save();
        LoadStats();
    }

    public void LeaveLobby()
    {
        LevelGenerator.instance.cameFromLevel = false;
        // The client disconnects when it is connected or still connecting, and leaves any room it
        // is in. Then the lobby settings are reloaded for the next session.
        if (PhotonNetwork.connected || PhotonNetwork.connecting)
        {
            PhotonNetwork.Disconnect();
        }
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        ShowMenu(menuStates.MainMenu);
        Lobby.instance.LoadLobbySettings();
    }

    public void SetAmountOfPlayers()
    {
        startGame.isEnabled = false;
        ResetPlayerList();
        ShowMenu(menuStates.Lobby);


        // Only the first maxPlayers slots are shown and cleared. For example, with maxPlayers 3,
        // indices 0 to 2 become visible empty slots.
        for (int i = 0; i < PhotonNetwork.room.maxPlayers; i++)
        {
            playerSlots[i].gameObject.SetActive(true);
            playerSlots[i].SetEmpty();
        }
        SetLobbyStatusText();

        StartEmptySlotAnim();

        if (PhotonNetwork.isMasterClient)
        {
            string name = GamePreferences.playerName;
            Teams newT = new Teams();
            newT.teamColor = (Teams.TeamColors)GetNewTeamColor();
            // On the master client the index is playerCount-1. For a host alone in a new room that
            // is 0, the first slot.
            PlayerInfo checkSlot = playerSlots[PhotonNetwork.room.playerCount-1];
            // AllBuffered keeps the call on the server, so players who join later also receive the
            // host's slot.
            photonView.RPC("SetPlayerSlotInfo", PhotonTargets.AllBuffered, name, (int)newT.teamColor, checkSlot.slotNumber, PhotonNetwork.player.ID);
        }
    }

    void ResetPlayerList()
    {
        foreach (PlayerInfo slot in playerSlots)
        {
            slot.gameObject.SetActive(false);
        }
    }

    [RPC]
    void SetPlayerSlotInfo(string playerName, int teamColor, int slotNumber, int owner)
    {
        // slotNumber is 1-based, so 1 to playerSlots.Count is accepted. Any other value is
        // ignored, since it would index outside the list.
        if (slotNumber < 1 || slotNumber > playerSlots.Count)
            return;

        // Stops the empty-slot text animation first, so it doesn't overwrite the player name set
        // next.
        playerSlots[slotNumber-1].StopCoroutine("AnimateText");
        playerSlots[slotNumber-1].SetActive(playerName, owner);
        playerSlots[slotNumber - 1].colorOptions.SetActive(false);
        playerSlots[slotNumber - 1].team.teamColor = (Teams.TeamColors)teamColor;
        playerSlots[slotNumber - 1].SetColor();
    }

    private void StartEmptySlotAnim()
    {
        foreach (PlayerInfo slot in playerSlots)
        {
            // Only visible slots that are still free animate. Hidden slots beyond maxPlayers are
            // skipped.
            if (slot.gameObject.activeSelf && !slot.used)
            {
                slot.playerName.text = "empty slot";
                slot.StopCoroutine("AnimateText");
                slot.StartCoroutine("AnimateText");
            }
        }
    }

    private void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        AudioManager.instance.PlaySound(joinClip, true, false, 1);
        SetLobbyStatusText();



        if (PhotonNetwork.isMasterClient)
        {
            string name = player.name;
            Teams newT = new Teams();
            newT.teamColor = (Teams.TeamColors)GetNewTeamColor();
            PlayerInfo checkSlot = null;
            for (int i = 0; i < playerSlots.Count; i++)
            {
                // Takes the first free, visible slot whose slotNumber matches its position, i.e.
                // the lowest open seat.
                if (playerSlots[i].slotNumber == i + 1 && !playerSlots[i].used && playerSlots[i].gameObject.activeSelf)
                {
                    checkSlot = playerSlots[i];
                    break;
                }
            }

            // The master fills the slot locally, then sends every used slot, including this one,
            // to all clients so the new player sees the whole lobby. These calls are not buffered,
            // unlike the host's own slot.
            SetPlayerSlotInfo(name, (int)newT.teamColor, checkSlot.slotNumber, player.ID);
            foreach (PlayerInfo slot in playerSlots)
            {
                if (slot.used)
                {
                    photonView.RPC("SetPlayerSlotInfo", PhotonTargets.All, slot.playerName.text, (int)slot.team.teamColor, slot.slotNumber, slot.ownerID);
                }
            }
        }
    }

    private void SetLobbyStatusText()
    {
        // Only the master client gets an enabled start button. Others just see the waiting text.
        if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
        {
            lobbyStatus.text = "Waiting for host to start";
            if (PhotonNetwork.isMasterClient)
                startGame.isEnabled = true;
        }
        else
        {
            // Plural wording follows how many players are still missing.
            if(PhotonNetwork.room.maxPlayers - PhotonNetwork.room.playerCount > 1)
                lobbyStatus.text = "Waiting for " + (PhotonNetwork.room.maxPlayers - PhotonNetwork.room.playerCount) + " players";
            else
                lobbyStatus.text = "Waiting for " + (PhotonNetwork.room.maxPlayers - PhotonNetwork.room.playerCount) + " player";
        }
    }

    public void ShowSPOptions()
    {
        ShowMenu(menuStates.SPOptions);
    }

    public void ShowMPOptions()
    {
        ShowMenu(menuStates.MPOptions);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        AudioManager.instance.PlaySound(leaveClip, true, false, 1);
        SetLobbyStatusText();

        // Any departure leaves the room short, so starting is blocked again until it fills.
        if (PhotonNetwork.isMasterClient)
            startGame.isEnabled = false;

        foreach (PlayerInfo slot in playerSlots)
        {
            // Every slot owned by the leaving player's ID is emptied and its placeholder animation
            // restarted.
            if (slot.ownerID == player.ID)
            {
                slot.SetEmpty();
                StartEmptySlotAnim();
            }
        }

        //remove the player slot of disconnected player
    }

    /// <summary>
    /// Returns the smallest color number not used by any slot, hidden ones included. With used
    /// colors 0, 1 and 3 it returns 2. The loop tests Count+1 candidates against at most Count used
    /// values, so one is always free.
    /// </summary>
    private int GetNewTeamColor()
    {
        List<int> usedColors = new List<int>();
        foreach(PlayerInfo slot in playerSlots)
        {
            usedColors.Add((int)slot.team.teamColor);
        }

        for (int i = 0; i < usedColors.Count+1; i++)
        {
            if (!usedColors.Contains(i))
                return i;            
        }

        return 0;
    }

    public void SetColorOtherClients(PhotonPlayer player, int teamColor)
    {
        // OthersBuffered skips the caller, who has already applied the color, and keeps the call
        // for players who join later.
        photonView.RPC("SetColorNetwork", PhotonTargets.OthersBuffered, player, teamColor);
    }

    [RPC]
    void SetColorNetwork(PhotonPlayer player, int teamColor)
    {
        for (int i = 0; i < playerSlots.Count; i++)
        {
            // Every slot owned by that player ID is recolored, matched by ID, not by slot number.
            if(player.ID==playerSlots[i].ownerID)
            {
                playerSlots[i].team.teamColor = (Teams.TeamColors)teamColor;
                playerSlots[i].SetColor();
            }
        }
    }
}
