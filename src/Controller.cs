/*
 * Holds one team's soldier count and its pools of soldiers and projectiles. SpawnPools has to run
 * first: it finds the InactiveUnits, ActiveUnits and InactiveProjectiles scene objects and
 * pre-creates 50 projectiles and 100 soldiers per required player. Soldiers move between the pool
 * list and the inactive or active container through SetSoldierInactive and SetSoldierActive.
 * Projectiles leave the pool through SetProjectileActive and return through SetProjectileInactive.
 * The Get methods hand out the first pooled item without removing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Controller : MonoBehaviour 
{
	public int soldierAmount;
	public int maxSoldierAmount							= 100;
	private int soldierPoolChunk						= 100;

	public bool isAI									= false;
	
	public Teams team									= new Teams();
	
	public List<Soldier> soldierPool					= new List<Soldier>();
	public List<Projectile> projectilePool				= new List<Projectile>();
	public List<Projectile> activeProjectiles			= new List<Projectile>();
	private int projectileChunkAmount					= 50;
	
	private int latestSoldierID							= -1;
	
	private Transform inactiveUnitsContainer;
	private Transform activeUnitsContainer;
	
	private Transform inActiveProjectilesContainer;

	public void SpawnPools()
	{
		inactiveUnitsContainer							= GameObject.Find("InactiveUnits").transform;
		activeUnitsContainer							= GameObject.Find("ActiveUnits").transform;
		
		inActiveProjectilesContainer					= GameObject.Find("InactiveProjectiles").transform;
		
		SpawnPoolOfProjectiles(projectileChunkAmount);
		// GameManager.instance.requiredPlayers is read at this point, so with 2 required players
		// this creates 200 soldiers.
		SpawnPoolOfUnits(soldierPoolChunk * GameManager.instance.requiredPlayers);
	}
	
	#region UNIT SPAWNING
	
	private void SpawnPoolOfUnits(int amount)
	{
		GameObject soldierPrefab			= (GameObject)Resources.Load("Soldier", typeof(GameObject));

		for(int i=0; i<amount; i++)
		{
			// IDs keep counting across refills, so each soldier this controller spawns gets a
			// distinct number starting at 0.
			latestSoldierID++;
			
			GameObject soldier				= Instantiate(soldierPrefab, new Vector3(999.0f, 999.0f, 0.0f), Quaternion.identity) as GameObject;
			
			Soldier tempSoldier				= soldier.GetComponent<Soldier>();
			
			tempSoldier.soldierID			= latestSoldierID;
			
			tempSoldier.transform.parent	= inactiveUnitsContainer;
			tempSoldier.SetInactive();
			
			
			// New soldiers sit far off at (999, 999) and join the pool at once, so a refill makes
			// them available straight away.
			SetSoldierInactive(tempSoldier);
		}
	}
	
	public Soldier GetInactiveSoldier()
	{
		//	if no units in the pool, spawn some
		if(soldierPool.Count <= 0)
		{
			// A refill adds only 10 soldiers, unlike the initial 100 per player.
			SpawnPoolOfUnits(10);
		}
		
		if(soldierPool.Count > 0)
		{
			// The soldier stays in the pool until SetSoldierActive removes it, so two calls with
			// no activation between them return the same soldier.
			return soldierPool[0];
		}
		
		return null;
	}
	
	public void SetSoldierInactive(Soldier soldier)
	{
		soldierPool.Add(soldier);
		soldier.transform.parent			= inactiveUnitsContainer;
	}
	
	public void SetSoldierActive(Soldier soldier)
	{
		soldierPool.Remove(soldier);
		soldier.transform.parent			= activeUnitsContainer;
	}
		
	#endregion
	
	#region PROJECTILE SPAWNING
	
	private void SpawnPoolOfProjectiles(int amount)
	{
		GameObject projectilePrefab			= (GameObject)Resources.Load("projectile", typeof(GameObject));
		
		for(int i=0; i<amount; i++)
		{
			GameObject projectile				= Instantiate(projectilePrefab, new Vector3(999.0f, 999.0f, 0.0f), Quaternion.identity) as GameObject;
			
			projectile.transform.parent			= inActiveProjectilesContainer;
			
			Projectile tempProjectile			= projectile.GetComponent<Projectile>();
			tempProjectile.controller			= this;
			tempProjectile.SetInactive();
			
		}
	}
	
	public void SetProjectileInactive(Projectile projectile)
	{
		projectilePool.Add(projectile);
	}
	
	public Projectile GetInactiveProjectile()
	{
		//	if no projectiles in the pool, spawn some
		if(projectilePool.Count == 0)
		{
			SpawnPoolOfProjectiles(projectileChunkAmount);
		}
		
		// Returns the first pooled projectile without removing it. SetProjectileActive does the
		// removal.
		return projectilePool[0];
	}
	
	public void SetProjectileActive(Projectile proj)
	{
		// Before leaving the pool, the projectile takes on this controller's team colour.
		proj.team.teamColor					= this.team.teamColor;
		projectilePool.Remove(proj);
	}
	
	#endregion

	
	public virtual void SetTeam(int teamNumber)
	{
		// The integer is cast straight to Teams.TeamColors, so teamNumber has to match that enum's
		// values.
		team.teamColor						= (Teams.TeamColors)teamNumber;
	}

	public virtual void AdjustSoldiers(int amount)
	{
		soldierAmount				+= amount;
	}
}
