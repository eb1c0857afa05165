/*
 * Runs the in-game tutorial on the first level in offline mode, and otherwise disables itself. It
 * steps through zoom, pan, swipe, occupy and win messages. RTSCamera calls SetZoomDone and
 * SetPanDone, Update notices the first unit selection, and SetOccupied shows the win message.
 * After the win message the tutorial animation stops and the label is hidden after 4 seconds.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour 
{

    public static Tutorial instance;

    /// <summary>
    /// While true, only zooming is taught: RTSCamera blocks panning until SetZoomDone clears it.
    /// </summary>
    public bool zoomControlOnly;
    public bool panControlOnly;

    public enum messages
    {
        swipe, 
        occupyPlanet, 
        zoom, 
        pan, 
        win
    };
    
    public UILabel tutorialEventLabel;

    /// <summary>
    /// Set when units are first selected, so an occupation counts only after that step.
    /// </summary>
    private bool wasLocked = false;
    
    public messages currentMessage;



	private void Awake () 
	{
        instance = this;	
	}
	


    private void Start()
    {
        // The tutorial runs only for levelID 0 in offline play. Otherwise the component is
        // disabled, so Update never runs.
        if (LevelGenerator.instance.currentLevel.levelID == 0 && PhotonNetwork.offlineMode)
        {
            zoomControlOnly = true;
            GameObject.Find("Tutorial").GetComponent<Animation>().Play();
            tutorialEventLabel.enabled = true;
            tutorialEventLabel.color = PlayerColors.GetColor(1);

            currentMessage = messages.zoom;
            ShowTutorialMessage(currentMessage);
        }
        else
            this.enabled = false;
    }




    private void Update()
    {
        // The first selection after the swipe message moves on to the occupy message. The check on
        // the current message makes this happen only once.
        if (currentMessage==messages.swipe && Cursor.instance.selectedObjects.Count > 0)
        {
            currentMessage = messages.occupyPlanet;
            ShowTutorialMessage(currentMessage);
            wasLocked = true;
        }
    }

    public void SetOccupied(int team)
    {
        // Only an occupation by team 1 after the selection step advances to the win message.
        if(wasLocked && team == 1)
        {
            currentMessage = messages.win;
            ShowTutorialMessage(currentMessage);
        }
    }

    public void SetZoomDone()
    {
        zoomControlOnly = false;
        // Finishing the zoom starts the pan step, which RTSCamera checks through panControlOnly.
        panControlOnly = true;
        currentMessage = messages.pan;
        ShowTutorialMessage(currentMessage);
    }

    public void SetPanDone()
    {
        panControlOnly = false;
        currentMessage = messages.swipe;
        ShowTutorialMessage(currentMessage);
    }

    private void ShowTutorialMessage(messages _tutorialMessage)
    {
        switch (_tutorialMessage)
        {
            case messages.zoom:
                tutorialEventLabel.text = "Zoom out untill you have " +
                                "a good overview by scrolling";
                break;
            case messages.pan:
                tutorialEventLabel.text = "Move the camera " +
                                "by moving your mouse";
                break;
            case messages.swipe:
                tutorialEventLabel.text = "Click & hold left mouse while hovering " +
                                "over units, they will go to your mouse";
                break;
            case messages.occupyPlanet:
                tutorialEventLabel.text = "Move your mouse over units and release " +
                                "it on a planet to occupy it";
                break;
            case messages.win:
                tutorialEventLabel.text = "Destroy all enemy planets to win";
                // The win message stays up for 4 seconds before StopTutorial hides it.
                Invoke("StopTutorial", 4f);
                break;
        }
    }

    private void StopTutorial()
    {
        GameObject.Find("Tutorial").GetComponent<Animation>().Stop();
        tutorialEventLabel.enabled = false;
    }
}
