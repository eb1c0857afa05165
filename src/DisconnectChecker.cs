using UnityEngine;

public class DisconnectChecker : MonoBehaviour {
	float timeSinceLeft = 0;
	public static DisconnectChecker instance;
	private static bool disconnectCheckerCreated;
	public bool wasDisconnected = false;
	/// <summary>
	/// Only the first instance survives scene loads; later copies destroy themselves.
	/// </summary>
	void Awake () {
		if (!disconnectCheckerCreated) {
			instance = this;
			DontDestroyOnLoad (this.gameObject);
			disconnectCheckerCreated = true;
		} else {
			Destroy (this.gameObject);
		}
	}
	
	/// <summary>
	/// A disconnect counts only during a running match in the "Default" scene.
	/// </summary>
	void OnDisconnectedFromPhoton () {
		if(Application.loadedLevelName == "Default" && !NetworkManager.instance.gameIsOver) {
			wasDisconnected = true;
		}
	}
	
	/// <summary>
	/// A pause stores its time; a resume leaves the room when more than 10 s have passed in an
	/// online match without AI.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(GameManager.instance == null || NetworkManager.instance == null)
			return;

		if(!pauseStatus && GameManager.instance.AIList.Count == 0  && Application.loadedLevelName == "Default" && !NetworkManager.instance.gameIsOver && Time.realtimeSinceStartup - timeSinceLeft > 10f) {
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.Disconnect();
		}

		if(pauseStatus) {
			timeSinceLeft = Time.realtimeSinceStartup;
		}
	}
}
