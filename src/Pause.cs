using UnityEngine;

public class Pause : MonoBehaviour 
{
	void Awake()
	{
		// Restores normal speed on load, since time scale persists across scenes.
		Time.timeScale = 1;
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// Only offline sessions open the menu when the app is backgrounded.
		if (!PhotonNetwork.offlineMode)
		{
			return;
		}
		
		if (pauseStatus && !NetworkManager.instance.gameIsOver 
			&& GameManager.instance.loadingDone && !MenuManager.instance.gamePaused)
		{
			MenuManager.instance.ShowOptionsMenu();
		}
	}
}
