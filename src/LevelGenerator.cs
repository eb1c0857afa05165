/*
 * Persistent singleton that builds a level's planets over Photon and sets the camera's scroll
 * limits from them. The first instance survives scene loads, and later copies destroy themselves.
 * SetLevel stores a level name. When a scene loads with a name set on the master client,
 * GenerateLevel reads Resources/Levels/<name> and spawns one networked planet per entry. Online,
 * it maps the file's team numbers to player teams and records the outermost planet positions for
 * RTSCamera. Loading the main menu clears the name and restarts the music.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LevelGenerator : Photon.MonoBehaviour
{
	public static LevelGenerator instance;

	private static bool created;

	public bool isDone											= false;

	//	CAMERA CLAMP	
	private float clampLeft										= 0;
	private float clampRight									= 0;
	private float clampTop										= 0;
	private float clampBot										= 0;

	public Level currentLevel;

    public bool cameFromLevel									= false;

	//	NETWORK
	public string lvlToLoad										= String.Empty;
	public Dictionary<int, int> playersAndTeamsLinks			= new Dictionary<int, int>();
	public List<int> playerTeamNumbers							= new List<int>();

    void Awake()
    {
        // created is static, so a generator from a reloaded scene is destroyed and instance keeps
        // pointing at the first one.
        if(!created)
        {
			instance											= this;
            DontDestroyOnLoad(gameObject);
            created												= true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

	void OnLevelWasLoaded()
	{
		if(Application.loadedLevelName == "Main menu")
		{
			lvlToLoad											= String.Empty;
			// Stop followed by Play restarts the track from the beginning at full volume.
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().volume					= 1.0f;
			GetComponent<AudioSource>().Play();
		}

		// Only the master client builds the level; the scene objects it instantiates through
		// Photon are shared with the other clients.
		if(lvlToLoad != String.Empty && PhotonNetwork.isMasterClient)
		{
            cameFromLevel										= false;
			GenerateLevel(lvlToLoad);
		}
	}

	public void SetLevel(string lvlName)
	{
		lvlToLoad = lvlName;
	}

	public void GenerateLevel()
	{
		GenerateLevel(lvlToLoad);
	}

	public void GenerateLevel(string lvlName)
	{
		GameObject planetPrefab												= (GameObject)Resources.Load("Planet", typeof(GameObject));
		
		TextAsset planetData 												= (TextAsset)Resources.Load("Levels/" + lvlName, typeof(TextAsset));
		
		PlanetContainer planetContainer										= PlanetContainer.Load(planetData);
		
		// Controller.SpawnPools reads this value to size its soldier pools.
		GameManager.instance.requiredPlayers								= planetContainer.requiredPlayers;
		
		// This generator is kept across scenes, so the bounds start again at 0 for each level.
		clampLeft = clampRight = clampTop = clampBot						= 0;
		
		foreach(PlanetData p in planetContainer.Planets)
		{
			GameObject newPlanet											= PhotonNetwork.InstantiateSceneObject(planetPrefab.name, new Vector3(p.posX,p.posY,0), Quaternion.identity, 0, null);

			int teamNumberToRemember										= p.teamColor;

			// Offline, the file's team number is used as it is. Online it is remapped, and if the
			// lookup throws, the message is logged and the file's number is kept.
			if(!PhotonNetwork.offlineMode)
			{
				try
				{
					teamNumberToRemember										= GetTeamNumber(p.teamColor);
				}
				catch(Exception e)
				{
					Debug.Log(e.Message);
				}
			}

			// The planet's start size, maximum size and team are sent keyed by its Photon view ID.
			NetworkManager.instance.SetPlanetValues(newPlanet.GetPhotonView().viewID, p.startSize, p.maxSize, teamNumberToRemember);

			GetFurthestPlanets(p.posX, p.posY);
		}

		SetCameraClamp();
		isDone															= true;
	}

	/// <summary>
	/// Team 0 stays 0, and team n is read from playerTeamNumbers[n-1], so team 2 takes the second
	/// entry. A number past the end of the list throws, which the caller catches.
	/// </summary>
	private int GetTeamNumber(int teamNumber)
	{
		if(teamNumber > 0)
		{
			return playerTeamNumbers[teamNumber-1];
		}
		else
		{
			return 0;
		}
	}


    #region CAMERA CLAMP

	/// <summary>
	/// The bounds start at 0, so the clamp always includes the origin; e.g. planets at x = 3 and 5
	/// give left 0 and right 5.
	/// </summary>
	private void GetFurthestPlanets(float x, float y)
	{
		if(clampRight < x)
			clampRight							= x;
		
		if(clampLeft > x)
			clampLeft						= x;
		
		if(clampTop < y)
			clampTop						= y;
		
		if(clampBot > y)
			clampBot						= y;
	}
	
	private void SetCameraClamp()
	{
		RTSCamera.instance.cameraClampLeft				= clampLeft;
		RTSCamera.instance.cameraClampRight				= clampRight;
		RTSCamera.instance.cameraClampTop				= clampTop;
		RTSCamera.instance.cameraClampBot				= clampBot;
	}
	#endregion
}
