/*
 * Runs one match from scene start to result for the local player, and doubles as that player's
 * Controller. Start either asks the network for a player number or, offline, adds AI opponents and
 * starts the network game itself. The countdown ends in StartGame, which prepares the menu, pools,
 * cursor, planets and camera. A win or loss reported before loading finishes is held in a flag and
 * shown once the countdown ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GameManager : Controller {
    public static GameManager instance;
    private int occupiedPlanets;
    public bool gameStarted;
    public UILabel units;
    public int requiredPlayers = 2;
    /// <summary>
    /// Kept in step with AIListTeamNumber: the AI at each index plays the team number at the same
    /// index.
    /// </summary>
    public List<AI> AIList = new List<AI>();
    public List<int> AIListTeamNumber = new List<int>();
    public bool AIOnly;
    public bool loadingDone = false;
    public Controller[] controllerList;
    public AI[] aiList;
    private bool gameOver = false;
    private bool gameWon = false;

    //Sounds
    public AudioClip countdown_getReady, countdown_go, countdown_go_voice, countdown_3, countdown_2, countdown_1, countdown_tick;

    void Awake() {
        instance = this;
        units.gameObject.SetActive(false);
    }

    void Start() {
        AudioManager.instance.FadeOutSource(LevelGenerator.instance.GetComponent<AudioSource>(), 0.0f, 1f);
		GameStats.gamesPlayed ++;
        if(!PhotonNetwork.offlineMode) {
            // Resumes dispatch of queued network messages before asking for a player number.
            PhotonNetwork.isMessageQueueRunning = true;
            NetworkManager.instance.RequestPlayerNumber();
        } else {
            if(!AIOnly) {
                SetTeam(1);
            }


            //add requred AI's
            while((int)team.teamColor + AIListTeamNumber.Count < requiredPlayers) {
                // AIs take the team numbers right after the player's until player plus AIs reach
                // requiredPlayers: player 1 with requiredPlayers 3 gets AIs on teams 2 and 3, then
                // 1 + 2 = 3 ends the loop.
                AI ai = (AI)gameObject.AddComponent(typeof(AI));
                int aiTeam = AIListTeamNumber.Count + (int)this.team.teamColor + 1;
                AIListTeamNumber.Add(aiTeam);
                AIList.Add(ai);
                ai.SetTeam(aiTeam);
            }
            // Collected after the AIs are added, so both arrays include them.
            controllerList = (Controller[])FindObjectsOfType(typeof(Controller));
            aiList = (AI[])FindObjectsOfType(typeof(AI));
            NetworkManager.instance.StartGameNetwork();
        }
    }



    IEnumerator Countdown() {
        loadingDone = false;
        UILabel label = GameObject.Find("LoadingLabel").GetComponent<UILabel>();
        Animator loadingAnim = GameObject.Find("Container").GetComponent<Animator>();

        AudioManager.instance.FadeOutSource(Camera.main.GetComponent<AudioSource>(), 1.0f, 1f);

        // Six one-second steps, 5 down to 0, so the game starts about six seconds after the
        // countdown begins; the loading animation speeds up by one each step.
        for(int i = 5; i > -1; i--) {
            loadingAnim.speed++;
            if(i == 5) {
                label.text = "Charging FTL";
            } else if(i == 4) {
                label.text = "Get ready!";
                AudioManager.instance.PlaySound(countdown_getReady, true, false, 0.4f);
            } else if(i == 3) {
                label.text = "3..";
                AudioManager.instance.PlaySound(countdown_3, true, false, 0.4f);
                AudioManager.instance.PlaySound(countdown_tick, true, false, 1.0f);
            } else if(i == 2) {
                label.text = "2..";
                AudioManager.instance.PlaySound(countdown_2, true, false, 0.4f);
                AudioManager.instance.PlaySound(countdown_tick, true, false, 1.0f);
            } else if(i == 1) {
                label.text = "1..";
                AudioManager.instance.PlaySound(countdown_1, true, false, 0.4f);
                AudioManager.instance.PlaySound(countdown_tick, true, false, 1.0f);
            } else if(i == 0) {
                label.text = "GO!";
                AudioManager.instance.PlaySound(countdown_go, true, false, 1.0f);
                AudioManager.instance.PlaySound(countdown_go_voice, true, false, 1.0f);
            }
            yield return new WaitForSeconds(1f);
        }

        // loadingDone is set only after StartGame, so results that arrive during the countdown are
        // shown here instead of by SetGameOver or SetGameWon.
        StartGame();
        loadingDone = true;
        MenuManager.instance.PlayPlayerEvent();
        if(gameOver)
            MenuManager.instance.ShowGameOver();
        else if(gameWon)
            MenuManager.instance.ShowGameWon();
    }

    public void StartCountdown() {
        StartCoroutine(Countdown());
    }

    void StartGame() {
        MenuManager.instance.Initialize();
        SpawnPools();
        units.gameObject.SetActive(true);
        Cursor.instance.InitializeCursor();
        Planet[] PlanetList;
        PlanetList = (Planet[])FindObjectsOfType(typeof(Planet));
        foreach(Planet p in PlanetList) {
            // Each planet is initialized once for the player's team and once for each AI team, and
            // each call gets the full planet list.
            p.InitializePlanet((int)this.team.teamColor, PlanetList);
            foreach(int AITeam in AIListTeamNumber) {
                p.InitializePlanet(AITeam, PlanetList);
            }
        }
        Cursor.instance.SetColor();
        gameStarted = true;
        RTSCamera.instance.InitializeCamera();
    }

    /// <summary>
    /// Counts the win and saves stats at once; the win screen waits for the countdown if loading is
    /// not done.
    /// </summary>
    public void SetGameWon() {
        gameWon = true;
        if(loadingDone)
            MenuManager.instance.ShowGameWon();
		GameStats.gamesWon++;
        SaveDataWeb.Save();
    }

    public void SetGameOver() {
        gameOver = true;
        if(loadingDone)
            MenuManager.instance.ShowGameOver();
        GameStats.gamesLost++;
        SaveDataWeb.Save();
    }

    /// <summary>
    /// The number is cast straight to TeamColors, so 1 is blue and 4 is red.
    /// </summary>
    public void SetPlayerNumber(int number) {
        team.teamColor = (Teams.TeamColors)number;
    }

    public override void AdjustSoldiers(int amount) {
        base.AdjustSoldiers(amount);
        // The count is clamped at zero before the label shows it as current/max units.
        if(soldierAmount < 0)
            soldierAmount = 0;
        units.text = "Units: " + soldierAmount + "/" + maxSoldierAmount;
    }
}
