using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes game state between clients over one PhotonView; the master client assigns IDs, collects
/// removals and decides who is out.
/// </summary>
public class NetworkManager : Photon.MonoBehaviour 
{
	public static NetworkManager instance;
	public bool gameIsOver;
	
	/// <summary>
	/// Holds player IDs in multiplayer and team numbers offline, matching what SetPlayerGameOver is
	/// called with.
	/// </summary>
	private List<int> playersGameOver = new List<int>();
	private Planet[] planetsInLevel;
	public List<int> players = new List<int>();
	private List<int> projIDList = new List<int>();
	
	public float bulkTimer;
	public float soldierDestroyTimer;
	public float projDestroyTimer;
	public List<Soldier> soldierWander = new List<Soldier>();
	/// <summary>
	/// Kept index-aligned with soldierWander, so every add or remove must touch both lists at the
	/// same position.
	/// </summary>
	public List<object> soldierWanderDests = new List<object>();
	public List<int> soldierDestroyIDs = new List<int>();
	public List<int> projectileDestroyIDs = new List<int>();
	private Dictionary<int, Soldier> activeSoldiers = new Dictionary<int, Soldier>();
	private Dictionary<int, Projectile> activeProjectiles = new Dictionary<int, Projectile>();
	
	//sets the instance and checks if the player is connected to a server
	private void Awake()
	{
		instance = this;
		
		// Without a connection no RPC here can be sent, so the scene is left straight away.
		if(PhotonNetwork.connected == false)
			Application.LoadLevel("Main menu");
	}
	
	//requests a new unique playernumber from the master client
	public void RequestPlayerNumber()
	{
		photonView.RPC("GeneratePlayerNumber", PhotonTargets.MasterClient);
	}
	
	//generates a new unique playernumber and sends it to the player
	[RPC]
	private void GeneratePlayerNumber(PhotonMessageInfo info)
	{
		// Runs only on the master client; its list is re-broadcast below so every client holds the
		// same players.
		players.Add(info.sender.ID);
		
		foreach(int playerID in LevelGenerator.instance.playersAndTeamsLinks.Keys)
		{
			if(info.sender.ID == playerID)
				photonView.RPC("SetPlayerNumberClient", info.sender, LevelGenerator.instance.playersAndTeamsLinks[playerID]);
		}
		
		// Each ID is sent again for each joiner; SetPlayerList ignores IDs it already holds.
		foreach(int playerID in players)
		{
			photonView.RPC("SetPlayerList", PhotonTargets.All, playerID, GameManager.instance.requiredPlayers);
		}
		
		//all players are ready to start any rpc's can now be send
		if(players.Count >= GameManager.instance.requiredPlayers)
			StartGameNetwork();
	}
	
	//sends the instruction to all clients to start the game
	public void StartGameNetwork()
	{
		if(PhotonNetwork.offlineMode)
			photonView.RPC("StartGame", PhotonTargets.All);
		else
		{
			// Buffered via the server so a client whose view loads late still receives StartGame;
			// the room is closed so no one joins mid-match.
			photonView.RPC("StartGame", PhotonTargets.AllBufferedViaServer);
			PhotonNetwork.room.open = false;
		}
	}

	//starts the game	
	[RPC]
	private void StartGame()
	{
		// Planets are cached here, so CheckOccupiedPlanetsNetwork and SetPlayerGameOver need
		// StartGame to have run before they use the array.
		planetsInLevel = FindObjectsOfType(typeof(Planet)) as Planet[];
		GameManager.instance.StartCountdown();
	}
	
	//sets the playerlist in case a new player entered the game
	[RPC]
	private void SetPlayerList(int playerID, int requiredPlayers)
	{
		GameManager.instance.requiredPlayers = requiredPlayers;
		
		if(players.Contains(playerID) == false)
			players.Add(playerID);
	}
	
	//sets the playernumber
	[RPC]
	private void SetPlayerNumberClient(int playerNum)
	{
		GameManager.instance.SetPlayerNumber(playerNum);
	}
	
	//sets the startsize and teamcolor for the planets
	public void SetPlanetValues(int planetID, int startSize, int maxSize, int teamColor)
	{
		// Buffered so clients that arrive later still apply the initial planet layout.
		photonView.RPC("SetPlanetValuesNetwork", PhotonTargets.AllBuffered, planetID, startSize, maxSize, teamColor);
	}
	
	//sets the startsize and teamcolor for the planets
	[RPC]
	private void SetPlanetValuesNetwork(int planetID, int startSize, int maxSize, int teamColor)
	{
		Planet p = FindPlanet(planetID);
		if(p == null)
			return;
		p.startSize = (Planet.planetSize)startSize;
		p.maxSize = (Planet.planetSize)maxSize;
		p.team.teamColor = (Teams.TeamColors)teamColor;
	}
	
	//requests to set the occupied status of a planet
	public void SetTeamNumberPlanet(Planet p, int teamNumber)
	{
		photonView.RPC("SetTeamNumberPlanetNetwork", PhotonTargets.All, p.gameObject.GetPhotonView().viewID, teamNumber);
	}
	
	//sets the occupied status of a planet
	[RPC]
	private void SetTeamNumberPlanetNetwork(int planetID, int teamNumber)
	{
		Planet p = FindPlanet(planetID);
		if(p != null)
			p.SetTeamNumber(teamNumber);
	}
	
	//requests to set the occupied status of a planet
	public void RequestOccupy(Planet p, int teamNumber)
	{
		// Buffered, unlike the team number change, so a late client replays every occupation in
		// order.
		photonView.RPC("SendOccupyMessage", PhotonTargets.AllBuffered, p.gameObject.GetPhotonView().viewID, teamNumber);
	}
	
	//sets the occupied status of a planet
	[RPC]
	private void SendOccupyMessage(int planetID, int teamNumber)
	{
		Planet p = FindPlanet(planetID);
		if(p != null)
			p.SetOccupied(teamNumber);
	}
	
	//sends the message that the planet needs to be set to inactive
	public void SendDeathMessage(Planet p)
	{
		photonView.RPC("DieNetwork", PhotonTargets.All, p.gameObject.GetPhotonView().viewID);
	}
	
	//sets the planet to being inactive
	[RPC]
	private void DieNetwork(int planetID)
	{
		Planet p = FindPlanet(planetID);
		if(p != null)
			p.Die();
	}
	
	//checks if the player still has colonised planets
	public void CheckOccupiedPlanets(int team, int planetID)
	{
		photonView.RPC("CheckOccupiedPlanetsNetwork", PhotonTargets.MasterClient, team, planetID);
	}
	
	//checks if the player still has colonised planets
	[RPC]
	private void CheckOccupiedPlanetsNetwork(int team, int planetID, PhotonMessageInfo info)
	{
		Planet p = FindPlanet(planetID);
		if(p == null)
			return;
		int planetCount = 0;
		
		foreach(Planet planet in planetsInLevel)
		{
			// The planet being lost is excluded, so a team whose last planet is this one counts
			// zero.
			if(planet.occupied && (int)planet.team.teamColor == team && planet != p)
				planetCount ++;
		}
		
		if(planetCount == 0)
		{
			//if the game is singleplayer the playerteam can be obtained from the controller
			if(PhotonNetwork.offlineMode)
			{
				// Offline, the team number is reported directly because every opponent is a local
				// controller.
				Controller c = FindController(team);
				SetPlayerGameOver((int)c.team.teamColor);
			}
			//if its multiplayer the player is identified by the sender
			else
				SetPlayerGameOver(info.sender.ID);
		}
		
	}
	
	#region soldier orders
	
	private void FixedUpdate()
	{
		if(PhotonNetwork.isMasterClient)
		{
			//collects required soldiers to be destroyed
			if(soldierDestroyIDs.Count > 0 && soldierDestroyTimer < 0.1f)
			{
				soldierDestroyTimer += Time.deltaTime;
			
				if(soldierDestroyTimer > 0.1f)
					SendDestroyBulk();
			}
			
			if(projectileDestroyIDs.Count > 0 && projDestroyTimer < 0.1f)
			{
				projDestroyTimer += Time.deltaTime;
			
				if(projDestroyTimer > 0.1f)
					SendProjDestroyBulk();
			}
		}
		
		// Runs on every client, so each one sends its own wander orders in batches every 0.3
		// seconds.
		if(soldierWander.Count > 0 && bulkTimer < .3f)
		{
			bulkTimer += Time.deltaTime;
			
			if(bulkTimer > .3f)
				SendWanderBulk();
		}
	}
	
	private void SendWanderBulk()
	{
		//filter to make sure only soldiers are in it that can be controlled
		for(int i = 0; i < soldierWander.Count; i ++)
		{
			// Soldiers that received another order after being queued are dropped; i is stepped
			// back because RemoveAt shifts the later items down.
			if(soldierWander[i].latestOrder != Soldier.orders.wander)
			{
				soldierWander.RemoveAt(i);
				soldierWanderDests.RemoveAt(i);
				i --;
			}
		}
		
		int[] soldierIDs = new int[soldierWander.Count];
		for(int i = 0; i < soldierWander.Count; i ++)
		{
			soldierIDs[i] = soldierWander[i].soldierID;
		}
		
		// Boxed as objects because the RPC carries Vector3 values inside an object array.
		object[] destinations = soldierWanderDests.ToArray();
		
		photonView.RPC("SendWanderBulkNetwork", PhotonTargets.All, soldierIDs, destinations);
		
		soldierWander.Clear();
		soldierWanderDests.Clear();
		bulkTimer = 0;
	}
	
	//sends required move orders for the soldier selected via boxselect
	[RPC]
	private void SendWanderBulkNetwork(int[] soldierIDs, object[] destinations)
	{
		for(int i = 0; i < soldierIDs.Length; i ++)
		{
			Soldier soldr = FindSoldierWithID(soldierIDs[i]);
		
			// Only soldiers that are not set to move on their own take the wander destination;
			// mismatched or non-Vector3 entries are skipped.
			if(soldr != null && !soldr.allowMove && i < destinations.Length && destinations[i] is Vector3)
				soldr.SetNewOrder(0, Vector3.zero, (Vector3)destinations[i], true, null);
		}
	}

	//sends required move orders for the soldier selected via boxselect
	public void SoldierOrder(Soldier soldr, Vector3 currentPos, Vector3 targetPos)
	{
		// Only queued here; FixedUpdate sends the batch, and the two positions are not used.
		soldierWander.Add(soldr);
		soldierWanderDests.Add(targetPos);
	}

	//sends required move orders for the soldier selected via boxselect
	[RPC]
	public void SoldierOrderNetwork(int order, int soldrID, Vector3 currentPos, Vector3 targetPos, bool wander, int targetPlanet)
	{
		Soldier soldr = FindSoldierWithID(soldrID);
		Planet p = null;
		
		if(targetPlanet > -1)
			p = FindPlanet(targetPlanet);

		if(soldr != null)
			soldr.SetNewOrder(order, currentPos, targetPos, wander, p);
	}
	
	//sends everything together in a batch
	public void SendSoldierInBulk(int order, int[] soldierIDs, Vector3 soldierDestination, Planet planet = null)
	{
		object[] destinations = new object[soldierIDs.Length];
		
		for(int i = 0; i < soldierIDs.Length; i ++)
		{
			if(planet != null)
			{
				destinations[i] = soldierDestination;
			}			
			else
				destinations[i] = soldierDestination + new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.3f, 0.3f), 0f);
		}
		
		// -1 means no target planet, and receivers check for it before looking the planet up.
		int planetID = -1;
		
		if(planet != null)
			planetID = planet.gameObject.GetPhotonView().viewID;
		
		
		photonView.RPC("SoldierBulkToPos", PhotonTargets.All, order, soldierIDs, destinations, planetID);
	}
	
	//sends instructions to a client to set all soldiers to be transfered to a position in batch
	[RPC]
	private void SoldierBulkToPos(int order, int[] soldierIDs, object[] soldierDestinations, int planetID)
	{
		Planet p = null;
		if(planetID > -1)
			p = FindPlanet(planetID);
		
		for(int i = 0; i < soldierIDs.Length; i ++)
		{
			Soldier soldr = FindSoldierWithID(soldierIDs[i]);
			
			if(soldr != null && i < soldierDestinations.Length && soldierDestinations[i] is Vector3)
				soldr.SetNewOrder(order, Vector3.zero, (Vector3)soldierDestinations[i], false, p);
		}
	}
	
	#endregion
	
	#region Soldier and Projectiles

	//sends instructions to the masterclient to spawn a new soldier
	public void SetSoldierValuesLocal(int teamNumber, Vector3 pos, int poolPos, int poolSize)
	{
		photonView.RPC("SpawnNewSoldierOnMaster", PhotonTargets.MasterClient, teamNumber, pos, poolPos, poolSize);
	}
	
	//gets an inactive soldier with a unique id and delegates the instantiation and activation
	[RPC]
	private void SpawnNewSoldierOnMaster(int teamNumber, Vector3 pos, int poolPos, int poolSize)
	{
		// The master only picks the ID here; each client, the master included, activates its own
		// pooled soldier in SetSoldierValues.
		Soldier soldr = GameManager.instance.GetInactiveSoldier();
		int ID = soldr.soldierID;
		// A client that became master pools soldiers whose IDs the old master gave out, and such an
		// ID may be live again, so the next unused ID is taken.
		while(activeSoldiers.ContainsKey(ID))
			ID ++;
		photonView.RPC("SetSoldierValues", PhotonTargets.All, ID, teamNumber, pos, poolPos, poolSize);
	}
	
	//sends new soldierinstructions to all clients
	[RPC]
	private void SetSoldierValues(int soldrID, int teamNumber, Vector3 pos, int poolPos, int poolSize)
	{
		Soldier soldr = GameManager.instance.GetInactiveSoldier();
		// Dictionary.Add throws on a duplicate key, so the ID chosen by the master must not
		// already be active on this client.
		activeSoldiers.Add(soldrID, soldr);
	
		GameManager.instance.SetSoldierActive(soldr);
		
		soldr.soldierID = soldrID;
		soldr.SetActive(pos, teamNumber);
		soldr.SetPoolSize(poolPos, poolSize);
		soldr.name = "Soldier" + teamNumber;
		
		// Teams 1 to 3 use sprites 0 to 2; any other team falls through to sprite 3.
		if(teamNumber == 1)
			soldr.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = soldr.soldierSprites[0];
		else if(teamNumber == 2)
			soldr.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = soldr.soldierSprites[1];
		else if(teamNumber == 3)
			soldr.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = soldr.soldierSprites[2];
		else
			soldr.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = soldr.soldierSprites[3];
	}
	
	#region projectiles

	//sends instructions to a client to set a new projectile
	public void SetProjectileValuesLocal(Vector3 pos, Quaternion rotation, int teamNumber, int layer)
	{
		photonView.RPC("GetIDFromMaster", PhotonTargets.MasterClient, pos, rotation, teamNumber, layer);
	}
	
	//gets a unique id for the new projectile from the master client
	[RPC]
	private void GetIDFromMaster(Vector3 pos, Quaternion rotation, int teamNumber, int layer, PhotonMessageInfo info)
	{
		// IDs range from 0 to 9998 and are retried until unused, so this loop does not end if all
		// of them are taken.
		int projID = UnityEngine.Random.Range(0, 9999);
		while(projIDList.Contains(projID))
		{
			projID = UnityEngine.Random.Range(0, 9999);
		}
		
		projIDList.Add(projID);
		
		photonView.RPC("SetProjectileValues", PhotonTargets.All, pos, rotation, teamNumber, projID, layer);
	}
	
	//sets the projectile values on all clients
	[RPC]
	private void SetProjectileValues(Vector3 pos, Quaternion rot, int teamNumber, int projID, int layer)
	{
		// Other clients record the ID too, so a client that later becomes master avoids handing
		// out live IDs.
		if(projIDList.Contains(projID) == false)
			projIDList.Add(projID);
	
		Projectile newProj = GameManager.instance.GetInactiveProjectile();
		activeProjectiles.Add(projID, newProj);

		GameManager.instance.SetProjectileActive(newProj);
		
		newProj.team.teamColor = (Teams.TeamColors)teamNumber;
		newProj.projID = projID;
		
		newProj.SetActive(pos, layer);
		newProj.transform.rotation = rot;
		
		if(teamNumber == 1)
			newProj.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = newProj.GetComponent<Projectile>().projectileSprites[0];
		else if(teamNumber == 2)
			newProj.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = newProj.GetComponent<Projectile>().projectileSprites[1];
		else if(teamNumber == 3)
			newProj.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = newProj.GetComponent<Projectile>().projectileSprites[2];
		else
			newProj.transform.Find("Gfx").GetComponent<SpriteRenderer>().sprite = newProj.GetComponent<Projectile>().projectileSprites[3];
	}
	
	//sends the message to permanently apply projectile destruction to all clients
	public void RequestDestroyProjectile(int projID)
	{
		// Offline every projectile is removed here; online only the owning team's client asks.
		Projectile proj = GetProjectileWithID(projID);
		
		//if the projectile color is the same as the players color the projectile can be destroyed else it has to be handled by the right client.
		if(proj.team.teamColor == GameManager.instance.team.teamColor || PhotonNetwork.offlineMode)
		{
			photonView.RPC("RequestDestroyProjectileMaster", PhotonTargets.MasterClient, projID);
		}
	}
	
	//delegates the projectile destruction to the masterclient to collect the deletion requests
	[RPC]
	private void RequestDestroyProjectileMaster(int projID, PhotonMessageInfo info)
	{
		Projectile proj = GetProjectileWithID(projID);
		
		if(proj == null) //inactive
		{
			// The projectile is already gone here, so the master re-sends the delete to the sender
			// alone in case that client still shows it.
			if(PhotonNetwork.isMasterClient)
			{
				photonView.RPC("DeleteProjectile", info.sender, new int[]{projID});
			}
		}
		else
			if(projectileDestroyIDs.Contains(projID) == false)
			{
				projectileDestroyIDs.Add(projID);
			}
	}
	
	//sends the projectiles to be destroyed to all clients
	private void SendProjDestroyBulk()
	{
		// The list is copied before Clear, so requests added later go in the next batch.
		int[] idList = projectileDestroyIDs.ToArray();
		
		photonView.RPC("DeleteProjectile", PhotonTargets.All, idList);	
		
		projectileDestroyIDs.Clear();
		projDestroyTimer = 0f;
	}
	
	//destroys the projectile on all clients
	[RPC]
	private void DeleteProjectile(int[] _projIDList)
	{
		foreach(int projID in _projIDList)
		{
			Projectile proj = GetProjectileWithID(projID);
			
			if(proj != null)
			{
				activeProjectiles.Remove(projID);
				projIDList.Remove(projID);
				proj.SetInactive();
			}
		}	
	}
	
	//returns a projectile with the given id
	private Projectile GetProjectileWithID(int projID)
	{
		Projectile proj = null;
		
		// TryGetValue already gives the value; a missing ID returns null and is not an error.
		if(activeProjectiles.TryGetValue(projID, out proj))
			return activeProjectiles[projID];
		
		return null;
	}
	
	#endregion
	

	//requests to destroy an active soldier permanently
	public void RequestDestroySoldier(Soldier soldierToRemove)
	{
		photonView.RPC("RequestDestroySoldierMaster", PhotonTargets.MasterClient, soldierToRemove.soldierID);
	}
	
	//gets all required delete requests from other clients
	[RPC]
	private void RequestDestroySoldierMaster(int soldierID, PhotonMessageInfo info)
	{
		Soldier soldr = FindSoldierWithID(soldierID);
		
		// Unknown IDs are ignored, so duplicate or late requests do nothing.
		if(soldr == null)
		{
		}
		else
			if(soldierDestroyIDs.Contains(soldierID) == false)
				soldierDestroyIDs.Add(soldierID);
	}
	
	//sends the message to destroy all soldiers permanently
	private void SendDestroyBulk()
	{
		int[] idList = soldierDestroyIDs.ToArray();
		
		photonView.RPC("DeleteSoldier", PhotonTargets.All, idList);	
		
		soldierDestroyIDs.Clear();
		soldierDestroyTimer = 0f;
	}

	//destroys the soldier on all clients
	[RPC]
	private void DeleteSoldier(int[] soldierIDs)
	{
		foreach(int ID in soldierIDs)
		{
			Soldier soldr = FindSoldierWithID(ID);
			
			if(soldr != null)
			{
				if(PhotonNetwork.offlineMode) //adjust the singleplayer soldiercount
				{
					Controller c = FindController((int)soldr.team.teamColor);
					
					// Offline, only AI controllers keep their own count; the player's count is
					// adjusted below.
					if(c.isAI == true)
						c.AdjustSoldiers(-1);
				}
				
				if(soldr.team.teamColor == GameManager.instance.team.teamColor)
					GameManager.instance.AdjustSoldiers(-1); //adjust the multi or singleplayer soldiercount
				
				activeSoldiers.Remove(ID);
				
				soldr.Die();
			}
		}	
	}
	
	private Controller FindController(int team)
	{
		for(int i = 0; i < GameManager.instance.AIList.Count; i ++)
		{
			if((int)GameManager.instance.AIList[i].team.teamColor == team)
				return GameManager.instance.AIList[i];
		}
		
		// Falls back to the local player's GameManager when no AI has that team.
		return GameManager.instance;
	}
	
	//returns a soldier with the given id
	public Soldier FindSoldierWithID(int ID)
	{
		Soldier soldr = null;
		
		if(activeSoldiers.TryGetValue(ID, out soldr))
			return activeSoldiers[ID];
		
		return null;
	}
	
	#endregion
	
	//sends the message to all clients to upgrade the planet
	public void UpgradePlanet(int planetID)
	{
		photonView.RPC("UpgradePlanetNetwork", PhotonTargets.All, planetID);
	}
	
	//upgrades the planet
	[RPC]
	private void UpgradePlanetNetwork(int planetID)
	{
		Planet p = FindPlanet(planetID);
		if(p != null)
			p.UpgradePlanet();
	}

	//sends the message to all clients to downgrade the planet
	public void DowngradePlanet(int planetID)
	{
		photonView.RPC("DowngradePlanetNetwork", PhotonTargets.All, planetID);
	}
	
	//downgrades the planet
	[RPC]
	private void DowngradePlanetNetwork(int planetID)
	{
		Planet p = FindPlanet(planetID);
		if(p != null)
			p.DowngradePlanet();
	}
	
	//returns the planet with the given view id
	private Planet FindPlanet(int viewID)
	{
		PhotonView view = PhotonView.Find(viewID);
		
		if(view == null)
			return null;
		
		return view.GetComponent<Planet>();
	}
	
	//requests to set a player to being out of the game
	public void SetPlayerGameOver(int playerNumber)
	{
		if(playersGameOver.Contains(playerNumber) == false)
		{
			photonView.RPC("SetPlayerGameOverNetwork", PhotonTargets.All, playerNumber);
			
			int team;
			// Online numbers above zero are Photon player IDs and are mapped to a team; offline
			// the number already is the team.
			if(!PhotonNetwork.offlineMode && playerNumber > 0)
				team = LevelGenerator.instance.playersAndTeamsLinks[playerNumber];
			else
				team = playerNumber;
			
			// Needs a GameObject named "ActiveUnits" in the scene; its children's soldiers are
			// queued into the normal bulk removal.
			Soldier[] units = GameObject.Find("ActiveUnits").transform.GetComponentsInChildren<Soldier>();
			
			foreach(Soldier soldr in units)
			{
				if((int)soldr.team.teamColor == team && !soldierDestroyIDs.Contains(soldr.soldierID))
					soldierDestroyIDs.Add(soldr.soldierID);
			}	
			
			foreach(Planet p in planetsInLevel)
			{
				if((int)p.team.teamColor == team)
					SendDeathMessage(p);
			}
		}
	}
	
	//sets the player to being out of the game
	[RPC]
	private void SetPlayerGameOverNetwork(int playerNumber)
	{
		// Added without a duplicate check; SetPlayerGameOver's Contains test is the only guard,
		// and it runs on the sender alone.
		playersGameOver.Add(playerNumber);
		
		if(PhotonNetwork.offlineMode)
		{
			//triggers the victory/defeat event
			MenuManager.instance.AddPlayerEvent(playerNumber);
			
			//checks if the player itself is out of the game and turn off all controls
			if((int)GameManager.instance.team.teamColor == playerNumber)
			{
				gameIsOver = true;
				GameManager.instance.SetGameOver();
				Cursor.instance.allowControls = false;
			}

			//checks if only one player is left alive, if so this player has won the game
			if(playersGameOver.Count == GameManager.instance.requiredPlayers - 1 && playersGameOver.Contains((int)GameManager.instance.team.teamColor) == false)
			{
				LevelManager.instance.SetLevelCompleted(LevelGenerator.instance.currentLevel);
				gameIsOver = true;
				GameManager.instance.SetGameWon();
				Cursor.instance.allowControls = false;
			}
		}
		//Multiplayer
		else
		{
			//triggers the victory/defeat event
			MenuManager.instance.AddPlayerEvent(LevelGenerator.instance.playersAndTeamsLinks[playerNumber]);
			
			//checks if the player itself is out of the game and turn off all controls
			if(PhotonNetwork.player.ID == playerNumber)
			{
				gameIsOver = true;
				GameManager.instance.SetGameOver();
				Cursor.instance.allowControls = false;
			}

			//checks if only one player is left alive, if so this player has won the game
			if(playersGameOver.Count == GameManager.instance.requiredPlayers - 1 && playersGameOver.Contains(PhotonNetwork.player.ID) == false)
			{
				gameIsOver = true;
				GameManager.instance.SetGameWon();
				Cursor.instance.allowControls = false;
			}
		}
	}
	
	private void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		// Only the master decides, so the game-over is broadcast once.
		if(PhotonNetwork.isMasterClient)
			SetPlayerGameOver(player.ID);
	}
	
	private void OnMasterClientSwitched(PhotonPlayer player)
	{
		// A new master checks whether the old master left and marks every assigned player no
		// longer in the room as out.
		if(PhotonNetwork.isMasterClient)
		{
			List<int> activeIDs = new List<int>();
			foreach(PhotonPlayer roomPlayer in PhotonNetwork.playerList)
			{
				activeIDs.Add(roomPlayer.ID);
			}
			
			foreach(int playerID in LevelGenerator.instance.playersAndTeamsLinks.Keys)
			{
				if(!activeIDs.Contains(playerID))
					SetPlayerGameOver(playerID);
			}			
		}
	}
}
