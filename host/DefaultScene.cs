// The start (does Unity's part): the "Default" scene, where a match is played, built in code with the
// objects, names, tags, layers, inspector values and references that its scripts use.
using UnityEngine;

/// <summary>
/// Builds the "Default" scene when Engine loads it; Register only records BuildScene under that
/// name. BuildScene makes the camera with the match music and RTS controls, four empty roots for
/// units and projectiles, and the audio and network managers. It then builds a UI Root tree of
/// overlays, most of which start inactive, and wires them into MenuManager, Tutorial and
/// GameManager. Last come the cursor, whose masks use the layer table Program.Setup fills, and a
/// root Pause object. The AudioManager component is added before the volume slider fetches it with
/// GetComponent.
/// </summary>
static class DefaultScene
{
    public static void Register()
    {
        Engine.AddScene("Default", BuildScene);
    }

    static void BuildScene()
    {
        // With Setup's table these four names are layers 9 to 12, so the mask is 512 + 1024 + 2048
        // + 4096 = 7680; the cursor uses it as its unit mask.
        int soldierLayers = 0;
        foreach (string layer in new[] { "Soldier/Blue", "Soldier/Yellow", "Soldier/Green", "Soldier/Red" })
        {
            soldierLayers |= 1 << LayerMask.NameToLayer(layer);
        }

        GameObject mainCamera = Build.Node("Main Camera");
        // The tag lets Camera.main find this camera, and Program's point and show commands use
        // Camera.main.
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0, 0, -10);
        Camera camera = mainCamera.AddComponent<Camera>();
        camera.orthographic = true;
        // A half-height of 12 world units on the 960x640 screen gives a half-width of 12 × 960 /
        // 640 = 18, so from (0, 0) the view spans x -18 to 18 and y -12 to 12.
        camera.orthographicSize = 12;
        // The match music plays on awake, silent until the countdown fades it in.
        AudioSource music = mainCamera.AddComponent<AudioSource>();
        music.clip = Build.Clip("music-game");
        music.loop = true;
        music.volume = 0f;
        music.Play();
        RTSCamera rtsCamera = mainCamera.AddComponent<RTSCamera>();
        // The mask value is 32, which selects only layer 5; the cursor is given the same GUIMask.
        rtsCamera.GUIMask = 1 << 5;
        mainCamera.AddComponent<PinchZoom>();

        Build.Node("ActiveUnits");
        Build.Node("InactiveUnits");
        Build.Node("ActiveProjectiles");
        Build.Node("InactiveProjectiles");

        GameObject uiRoot = Build.Node("UI Root");
        Build.Node("Camera", uiRoot).AddComponent<Camera>().orthographic = true;

        GameObject audio = Build.Node("AudioManager");
        // The manager carries its own AudioSource plus five named child sources, each on its own
        // child object.
        audio.AddComponent<AudioSource>();
        foreach (string source in new[] { "DamageSource", "HealSource", "ShootSource", "DieSource", "SelectSource" })
        {
            Build.Node(source, audio).AddComponent<AudioSource>();
        }
        audio.AddComponent<AudioManager>();

        GameObject network = Build.Node("NetworkManager");
        network.AddComponent<PhotonView>().viewID = 10;
        network.AddComponent<NetworkManager>();

        // Loading overlay with the countdown.
        GameObject loading = Build.Node("Loading", uiRoot);
        loading.AddComponent<UISprite>().spriteName = "loading-overlay";
        Build.Label("LoadingLabel", loading, "Loading");
        Build.Node("Container", loading).AddComponent<Animator>();

        // GameManager.units is given this label at the end of the method; "Units: 0/100" is only
        // its text before any update.
        UILabel units = Build.Label("Units", uiRoot, "Units: 0/100");

        // In-game options: the options button, the options panel and its volume slider.
        GameObject optionsContainer = Build.Node("OptionsContainer", uiRoot);
        // The options panel starts inactive inside an active container, so at first only
        // btn_options can be found by a click.
        GameObject options = Build.Node("Options", optionsContainer, false);
        GameObject pause = Build.Node("Pause", uiRoot, false);
        Build.Label("PausedLabel", pause, "Paused");

        // The end screen, shown when the local player wins or loses.
        GameObject endScreen = Build.Node("GameEnd", uiRoot, false);
        UILabel endMessage = Build.Label("Message", endScreen);
        // The victory and defeat sprites are hidden one by one, so showing the end screen does not
        // show both of them.
        GameObject victory = Build.Sprite("Victory", endScreen, "victory").gameObject;
        victory.SetActive(false);
        GameObject defeat = Build.Sprite("Defeat", endScreen, "defeat").gameObject;
        defeat.SetActive(false);

        UILabel playerEvent = Build.Label("PlayerEvent", uiRoot);
        playerEvent.gameObject.SetActive(false);

        GameObject menu = Build.Node("MenuManager");
        MenuManager menuManager = menu.AddComponent<MenuManager>();
        menuManager.gameEndScreen = endScreen;
        menuManager.gameEndMessage = endMessage;
        menuManager.optionsContainer = optionsContainer;
        menuManager.options = options;
        menuManager.loadContainer = loading;
        menuManager.pauseContainer = pause;
        menuManager.victorySprite = victory;
        menuManager.defeatSprite = defeat;
        menuManager.playerEventLabel = playerEvent;
        menuManager.winClip = Build.Clip("win");
        menuManager.loseClip = Build.Clip("lose");
        menuManager.playerDefeatClip = Build.Clip("player-defeated");

        Build.Button("btn_options", optionsContainer, menuManager, "ShowOptionsMenu");
        Build.Button("btn_volume", options, menuManager, "ShowVolumeBar");
        Build.Button("btn_main_menu", options, menuManager, "BackToMainMenu");
        // Two active buttons can share the name btn_main_menu; a click by bare name takes the
        // first match in depth-first order, so "Options/btn_main_menu" or "GameEnd/btn_main_menu"
        // picks one.
        Build.Button("btn_main_menu", endScreen, menuManager, "BackToMainMenu");
        // The slider starts inactive under an inactive panel; a slide command reaches it only once
        // both are active, because the search skips inactive subtrees.
        GameObject volume = Build.Node("volume_slider", options, false);
        menuManager.volumeBar = volume;
        UISlider slider = volume.AddComponent<UISlider>();
        // Slider changes go to SetVolume on the component of the "AudioManager" root, which was
        // added above.
        slider.onChange.Add(new EventDelegate(audio.GetComponent<AudioManager>(), "SetVolume"));

        // The defeat notice fades out, then the next one shows.
        TweenAlpha eventFade = playerEvent.gameObject.AddComponent<TweenAlpha>();
        eventFade.from = 1f;
        eventFade.to = 0f;
        eventFade.duration = 3f;
        // The fade is disabled until it is started, and once it finishes it calls
        // FinishedFadingPlayerEvent.
        eventFade.enabled = false;
        eventFade.onFinished.Add(new EventDelegate(menuManager, "FinishedFadingPlayerEvent"));

        GameObject tutorialObject = Build.Node("Tutorial", uiRoot);
        tutorialObject.AddComponent<Animation>();
        Tutorial tutorial = tutorialObject.AddComponent<Tutorial>();
        tutorial.tutorialEventLabel = Build.Label("TutorialLabel", tutorialObject);
        // A disabled label is left out of show's widget list even when its object is active.
        tutorial.tutorialEventLabel.enabled = false;

        GameObject game = Build.Node("GameManager");
        GameManager gameManager = game.AddComponent<GameManager>();
        gameManager.units = units;
        gameManager.countdown_getReady = Build.Clip("countdown-get-ready");
        gameManager.countdown_go = Build.Clip("countdown-go");
        gameManager.countdown_go_voice = Build.Clip("countdown-go-voice");
        gameManager.countdown_3 = Build.Clip("countdown-3");
        gameManager.countdown_2 = Build.Clip("countdown-2");
        gameManager.countdown_1 = Build.Clip("countdown-1");
        gameManager.countdown_tick = Build.Clip("countdown-tick");

        GameObject cursorObject = Build.Node("Cursor");
        cursorObject.AddComponent<SpriteRenderer>();
        Cursor cursor = cursorObject.AddComponent<Cursor>();
        // With Setup's table "Planet" is layer 8, so this mask is 256; Prefabs.BuildPlanet puts
        // every planet on that layer.
        cursor.planetMask = 1 << LayerMask.NameToLayer("Planet");
        cursor.unitMask = soldierLayers;
        cursor.GUIMask = 1 << 5;
        cursor.pointer = Build.WorldSprite("Pointer", cursorObject, "pointer").gameObject;
        // With its renderer disabled, the pointer is not counted among the world sprites until it
        // is shown.
        cursor.pointer.GetComponent<SpriteRenderer>().enabled = false;
        cursor.sendUnits = Build.Clip("send-units");
        cursor.selectUnits = Build.Clip("select-units");

        // This root's name matches the inactive "Pause" panel under UI Root; the lookup searches
        // UI Root first, so "Pause" finds this object only while that panel is inactive.
        Build.Node("Pause").AddComponent<Pause>();
    }
}
