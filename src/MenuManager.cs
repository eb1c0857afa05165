/*
 * Runs the in-game menu layer: the loading fade, offline pausing, the win or loss screen and a
 * queue of team-defeated messages. Initialize reveals the options button and removes the loading
 * cover. Defeat messages wait in gameOverEvents and appear one at a time, each removed when its
 * tween calls FinishedFadingPlayerEvent, which starts the next. BackToMainMenu leaves the room,
 * and OnLeftRoom then saves and loads the menu scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;

public class MenuManager : Photon.MonoBehaviour
{
    //PUBLIC VARIABLES
    public static MenuManager instance;

    public GameObject gameEndScreen;
    public UILabel gameEndMessage;

    public GameObject optionsContainer;
    public GameObject options;

    public GameObject volumeBar;


    public GameObject loadContainer;

    public GameObject pauseContainer;

    public GameObject victorySprite;
    public GameObject defeatSprite;

    public UILabel playerEventLabel;

    public AudioClip winClip;
    public AudioClip loseClip;
    public AudioClip playerDefeatClip;

    //PRIVATE VARIABLES
    private List<int> gameOverEvents = new List<int>();

    public bool gamePaused = false;

    private void Awake()
    {
        instance = this;

        // Hidden until Initialize, so options can't be opened while loading.
        optionsContainer.SetActive(false);
    }

    public void Initialize()
    {
        // Fades the loading cover to alpha 0 over 0.4 s, then FinishLoadingFade deactivates it.
        TweenAlpha tweenA = TweenAlpha.Begin(loadContainer, 0.4f, 0f);
        EventDelegate.Add(tweenA.onFinished, FinishLoadingFade);

        optionsContainer.SetActive(true);

        volumeBar.GetComponent<UISlider>().value = GamePreferences.musicVolume;
    }

    private void FinishLoadingFade()
    {
        loadContainer.SetActive(false);
    }

    public void ShowOptionsMenu()
    {
        if (options.activeSelf == false)
        {
            options.SetActive(true);
            volumeBar.SetActive(false);

            ShowPause();
        }
        else
        {
            options.SetActive(false);
            volumeBar.SetActive(false);

            HidePause();
        }
    }

    public void ShowVolumeBar()
    {
        if (!volumeBar.activeSelf)
        {
            volumeBar.SetActive(true);
        }
        else
        {
            volumeBar.SetActive(false);
        }
    }

    public void ShowPause()
    {
        if (NetworkManager.instance.gameIsOver) return;

        if (!GameManager.instance.loadingDone) return;

        // Time is only stopped offline; online games keep running, so no pause is shown.
        if (PhotonNetwork.offlineMode)
        {
            Time.timeScale = 0;

            pauseContainer.SetActive(true);
            gamePaused = true;
        }
    }

    public void HidePause()
    {
        // Always restores normal time, even if ShowPause didn't stop it.
        Time.timeScale = 1;

        pauseContainer.SetActive(false);
        options.SetActive(false);
        volumeBar.SetActive(false);
        gamePaused = false;
    }

    //called when local player has been defeated
    public void ShowGameOver()
    {
        ShowScreen();

        defeatSprite.SetActive(true);

        AudioManager.instance.PlaySound(loseClip, true, false, 1f, true);
    }

    //called when local player wins
    public void ShowGameWon()
    {
        ShowScreen();

        victorySprite.SetActive(true);

        AudioManager.instance.PlaySound(winClip, true, false, 1f, true);
    }


    private void ShowScreen()
    {
        AudioManager.instance.FadeOutSource(Camera.main.GetComponent<AudioSource>(), 0, 1);

        UnityEngine.Cursor.visible = true;
        optionsContainer.SetActive(false);

        gameEndScreen.SetActive(true);
        // Starts at zero scale and grows to full size in 0.1 s.
        gameEndScreen.transform.localScale = Vector3.zero;
        TweenScale.Begin(gameEndScreen, 0.1f, Vector3.one);

        if (GameManager.instance.AIList.Count != 0)
        {
            LevelGenerator.instance.cameFromLevel = true;
        }
    }

    public void BackToMainMenu()
    {
        if (GameManager.instance.AIList.Count != 0)
        {
            LevelGenerator.instance.cameFromLevel = true;
        }

        // Set first so pause and defeat messages are blocked during the exit.
        NetworkManager.instance.gameIsOver = true;
        PhotonNetwork.LeaveRoom();      
    }

    //PLAYER DEFEATED EVENT MESSAGES

    public void AddPlayerEvent(int playerNumber)
    {
        gameOverEvents.Add(playerNumber);

        // Shown at once only when nothing else is queued; otherwise FinishedFadingPlayerEvent
        // reaches it in turn, and before loading is done it waits for PlayPlayerEvent.
        if (GameManager.instance.loadingDone && gameOverEvents.Count == 1)
        {
            PlayPlayerEvent();
        }
    }


    //Play the player event message
    public void PlayPlayerEvent()
    {
        if (gameOverEvents.Count > 0)
        {
            ShowPlayerEvent();
        }
    }

    public void ShowPlayerEvent()
    {
        if (NetworkManager.instance.gameIsOver) return;

        int teamNumber = gameOverEvents[0];

        Color teamColor = PlayerColors.GetColor(teamNumber, false);

        AudioManager.instance.PlaySound(playerDefeatClip, true, false, 1f, false);

        // Takes the team colour but keeps the label's current alpha, so the fade is not
        // overridden.
        playerEventLabel.color = new Color(teamColor.r, teamColor.g, teamColor.b, playerEventLabel.alpha);
        // The number is cast to the team colour enum, so the colour's name appears in the text.
        playerEventLabel.text = "The " + (Teams.TeamColors)teamNumber + " team has been defeated!";

        playerEventLabel.gameObject.SetActive(true);

        playerEventLabel.GetComponent<UITweener>().ResetToBeginning();
        playerEventLabel.GetComponent<UITweener>().Play();
    }

    //Called by PlayerEventTween component. Remove the event that is first in the list.
    public void FinishedFadingPlayerEvent()
    {
        // Removing the head before showing the next keeps index 0 as the current message.
        gameOverEvents.RemoveAt(0);
        playerEventLabel.gameObject.SetActive(false);

        if (gameOverEvents.Count > 0)
        {
            ShowPlayerEvent();
        }
    }

    private void OnLeftRoom()
    {
        SaveDataWeb.Save();

        Utilities.TidyUpBeforeExit();

        Application.LoadLevel("Main menu");
    }
}
