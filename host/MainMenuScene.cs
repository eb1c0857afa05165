// The start (does Unity's part): the "Main menu" scene, built in code with the objects, names, tags,
// inspector values and references that its scripts (MainMenu, Lobby, LevelManager, LevelButton,
// PlayerInfo, StoreMenu, DisconnectChecker, AudioManager, LevelGenerator) find or were wired with.
using UnityEngine;

/// <summary>
/// Builds the "Main menu" scene when Engine loads it. Create makes the camera, the objects marked
/// to be kept across scenes, the AudioManager, then Lobby before MainMenu and a LevelManager with
/// its level list. It then builds a UI Root holding one container per menu; only "menu" starts
/// active. Each container's labels, inputs and buttons are stored on MainMenu, and its buttons call
/// methods on Lobby, MainMenu, StoreMenu or a slot's PlayerInfo. The store and AudioManager exist
/// before the buttons and the slider that point at them are wired.
/// </summary>
static class MainMenuScene
{
    public static void Register()
    {
        Engine.AddScene("Main menu", Create);
    }

    static void Create()
    {
        GameObject mainCamera = Build.Node("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        mainCamera.AddComponent<Camera>().orthographic = true;

        // Kept across scenes: the music, the disconnect notice and the store.
        GameObject levelGeneratorObject = Build.Node("_LevelGenerator");
        // The menu music loops on the level generator's object, and no volume is set here.
        AudioSource music = levelGeneratorObject.AddComponent<AudioSource>();
        music.clip = Build.Clip("music-menu");
        music.loop = true;
        // The networked objects get fixed, distinct view IDs: 1 for Lobby, 2 for MainMenu, 3 here,
        // and 10 on the Default scene's NetworkManager.
        levelGeneratorObject.AddComponent<PhotonView>().viewID = 3;
        levelGeneratorObject.AddComponent<LevelGenerator>();

        Build.Node("DisconnectChecker").AddComponent<DisconnectChecker>();
        StoreMenu store = Build.Node("StoreMenu").AddComponent<StoreMenu>();

        GameObject audioManagerObject = Build.Node("AudioManager");
        audioManagerObject.AddComponent<AudioSource>();
        audioManagerObject.AddComponent<AudioManager>();

        // Lobby before MainMenu: its Start runs first.
        GameObject lobbyObject = Build.Node("Lobby");
        lobbyObject.AddComponent<PhotonView>().viewID = 1;
        Lobby lobby = lobbyObject.AddComponent<Lobby>();
        // Each game-size list gets one level resource: levelsVS1 gets Level2, levelsVS2 Level3 and
        // levelsVS3 Level4.
        lobby.levelsVS1.Add(Resources.Load("Levels/Level2"));
        lobby.levelsVS2.Add(Resources.Load("Levels/Level3"));
        lobby.levelsVS3.Add(Resources.Load("Levels/Level4"));

        GameObject mainMenuObject = Build.Node("MainMenu");
        mainMenuObject.AddComponent<PhotonView>().viewID = 2;
        MainMenu menu = mainMenuObject.AddComponent<MainMenu>();
        menu.joinClip = Build.Clip("player-join");
        menu.leaveClip = Build.Clip("player-leave");

        GameObject levelManagerObject = Build.Node("LevelManager");
        LevelManager levelManager = levelManagerObject.AddComponent<LevelManager>();
        levelManager.silverSlot = Prefabs.LevelSlot;
        // The list gets 27 entries, and only the first four get a level file; for example i = 0
        // loads "Levels/Level1" and i = 3 loads "Levels/Level4", while entries 4 to 26 keep a null
        // levelFile.
        for (int i = 0; i < 27; i++)
        {
            Level level = new Level();
            if (i < 4)
            {
                level.levelFile = (TextAsset)Resources.Load("Levels/Level" + (i + 1));
            }
            levelManager.levels.Add(level);
        }
        // The analytics component sits on its own root named GAv3 and is handed to the level
        // manager.
        levelManager.analytics = Build.Node("GAv3").AddComponent<GoogleAnalyticsV3>();

        // The menus.
        GameObject uiRoot = Build.Node("UI Root");
        Build.Node("Camera", uiRoot).AddComponent<Camera>().orthographic = true;
        Build.Sprite("Background", uiRoot, "background-space");

        // Main menu: stats and buttons.
        GameObject mainContainer = Build.Node("menu", uiRoot);
        menu.menuContainer = mainContainer;
        menu.gamesPlayed = Build.Label("games_played", mainContainer);
        menu.gamesWon = Build.Label("games_won", mainContainer);
        menu.gamesLost = Build.Label("games_lost", mainContainer);
        menu.planetsCaptured = Build.Label("planets_captured", mainContainer);
        menu.planetsDestroyed = Build.Label("planets_destroyed", mainContainer);
        menu.planetsUpgraded = Build.Label("planets_upgraded", mainContainer);
        menu.unitsSpawned = Build.Label("units_spawned", mainContainer);
        menu.unitsDestroyed = Build.Label("units_destroyed", mainContainer);
        Build.Button("btn_singleplayer", mainContainer, lobby, "QuickPlay");
        Build.Button("btn_multiplayer", mainContainer, lobby, "QuickPlay");
        Build.Button("btn_options", mainContainer, menu, "LoadOptions");
        Build.Button("btn_delete_stats", mainContainer, menu, "DeleteStats");
        // The no-ads button is kept on MainMenu as a GameObject so the menu can reach it after the
        // scene is built.
        menu.btnNoAdds = Build.Button("btn_no_ads", mainContainer, store, "BuyNoAdds").gameObject;
        Build.Button("btn_quit", mainContainer, lobby, "Quit");
        Build.Button("btn_google_play", mainContainer, lobby, "OpenGooglePlay");

        // Options: name and music volume.
        GameObject optionsContainer = Build.Node("options", uiRoot, false);
        menu.optionsContainer = optionsContainer;
        // The name input and volume slider are stored on MainMenu so its options methods can read
        // and fill them.
        menu.playerName = Build.Node("options_name", optionsContainer).AddComponent<UIInput>();
        menu.musicVolume = Build.Node("options_volume", optionsContainer).AddComponent<UISlider>();
        // Volume slider changes go to SetVolume on the AudioManager created above.
        menu.musicVolume.onChange.Add(new EventDelegate(audioManagerObject.GetComponent<AudioManager>(), "SetVolume"));
        Build.Button("btn_save_options", optionsContainer, menu, "SaveOptions");
        // Several containers each hold a btn_back; a path such as "options/btn_back" picks one
        // when more than one is active.
        Build.Button("btn_back", optionsContainer, menu, "LeaveLobby");

        // Player creation: a new player types a name.
        GameObject creationContainer = Build.Node("player_creation", uiRoot, false);
        menu.playerCreationContainer = creationContainer;
        Build.Label("name_prompt", creationContainer, "Enter your name");
        UIInput nameInput = Build.Node("name_input", creationContainer).AddComponent<UIInput>();
        // Submitting the field calls SubmitPlayerName; Program's type command fills value first
        // and then calls Submit.
        nameInput.onSubmit.Add(new EventDelegate(menu, "SubmitPlayerName"));

        // Single player: the level-select grid and the quick games.
        GameObject spContainer = Build.Node("sp_options", uiRoot, false);
        menu.SPOptionsContainer = spContainer;
        // The grid, scroll view and centring all sit on one object, and its transform becomes the
        // level manager's draggablePanel; show reports which child it is centred on.
        GameObject grid = Build.Node("levels", spContainer);
        grid.AddComponent<UIGrid>();
        grid.AddComponent<UIScrollView>();
        grid.AddComponent<UICenterOnChild>();
        levelManager.draggablePanel = grid.transform;
        // The three buttons share one handler; during a click UIEventTrigger.current points at the
        // trigger on the pressed button, which Build.Button added, so the handler can tell them
        // apart.
        Build.Button("btn_1P_sp", spContainer, lobby, "TriggerGameType");
        Build.Button("btn_2P_sp", spContainer, lobby, "TriggerGameType");
        Build.Button("btn_3P_sp", spContainer, lobby, "TriggerGameType");
        Build.Button("btn_back", spContainer, menu, "LeaveLobby");

        // Multiplayer: the game sizes.
        GameObject mpContainer = Build.Node("mp_options", uiRoot, false);
        menu.MPOptionsContainer = mpContainer;
        Build.Button("btn_1P_mp", mpContainer, lobby, "TriggerGameType");
        Build.Button("btn_2P_mp", mpContainer, lobby, "TriggerGameType");
        Build.Button("btn_3P_mp", mpContainer, lobby, "TriggerGameType");
        Build.Button("btn_back", mpContainer, menu, "LeaveLobby");

        // Lobby: status, four player slots, start.
        GameObject lobbyContainer = Build.Node("lobby", uiRoot, false);
        menu.lobbyContainer = lobbyContainer;
        menu.lobbyStatus = Build.Label("lobby_status", lobbyContainer);
        // The slots are numbered from 1 and named slot1 to slot4, and they are added to
        // playerSlots in that order.
        for (int i = 1; i <= 4; i++)
        {
            menu.playerSlots.Add(PlayerSlot(lobbyContainer, i));
        }
        // The start button is kept on MainMenu as a UIButton, whose isEnabled state show prints.
        menu.startGame = Build.Button("btn_start_game", lobbyContainer, lobby, "GoToLevel");
        Build.Button("btn_back", lobbyContainer, menu, "LeaveLobby");

        GameObject loadingContainer = Build.Node("loading", uiRoot, false);
        menu.loadingContainer = loadingContainer;
        Build.Label("loading_label", loadingContainer, "Loading");

        GameObject connectWindow = Build.Node("connect", uiRoot, false);
        menu.connectWindow = connectWindow;
        menu.connectInfo = Build.Label("connect_info", connectWindow, "Connecting");

        GameObject disconnectContainer = Build.Node("disconnected", uiRoot, false);
        menu.disconnectContainer = disconnectContainer;
        Build.Label("disconnect_message", disconnectContainer, "Disconnected from the game");
        Build.Button("btn_back", disconnectContainer, menu, "LeaveLobby");
    }

    // A lobby slot: its sprite, the player's name, the colour picker and the four colour options.
    static PlayerInfo PlayerSlot(GameObject parent, int number)
    {
        // Each slot's PlayerInfo knows its number and owns its name label, its picker button and
        // the hidden row of colour buttons.
        GameObject slot = Build.Node("slot" + number, parent);
        slot.AddComponent<UISprite>().spriteName = "emptySlot";
        PlayerInfo info = slot.AddComponent<PlayerInfo>();
        info.slotNumber = number;
        info.playerName = Build.Label("playerName", slot);
        info.colorPicker = Build.Button("colorPicker", slot, info, "EnableColorPicker");
        // The colour row starts inactive, so its buttons can be clicked only after the picker
        // shows it.
        GameObject colorOptions = Build.Node("colorOptions", slot, false);
        info.colorOptions = colorOptions;
        foreach (string color in new[] { "Blue", "Yellow", "Green", "Red" })
        {
            // All four colour buttons call ChooseColor, and their names, Blue to Red, tell them
            // apart, so a path such as "slot2/Green" picks one.
            UIButton option = Build.Button(color, colorOptions, info, "ChooseColor");
            // Build.Button set the sprite name to the button's name; this replaces it, so "Green"
            // shows "color-green".
            option.GetComponent<UISprite>().spriteName = "color-" + color.ToLowerInvariant();
        }
        return info;
    }
}
