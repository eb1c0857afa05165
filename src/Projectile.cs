/*
 * A pooled projectile that flies along its right axis for one second. SetActive launches it under
 * the ActiveProjectiles container and starts a probe coroutine. A hit on a soldier of another team
 * hides the projectile and asks NetworkManager to destroy both. On timeout, SetInactive parks it
 * far off-screen and returns it to its controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Projectile : Photon.MonoBehaviour {
	
	public int movementSpeed = 5;
	public Teams team;
	public LayerMask unitMask;
	public bool isToBeDestroyed = false;

	public Controller controller;
	
	public List<Sprite> projectileSprites = new List<Sprite>();
	
	public bool isActive = false;


	public int projID;

	public float aliveTimer = 1f;
	
	Transform inActiveProjectilesContainer;
	Transform activeProjectilesContainer;

	// Use this for initialization
	void Awake () {
		inActiveProjectilesContainer = GameObject.Find("InactiveProjectiles").transform;
		activeProjectilesContainer = GameObject.Find("ActiveProjectiles").transform;

		
	}

	public void SetInactive()
	{
		projID = -1;
		transform.parent = inActiveProjectilesContainer;
		transform.position = new Vector3(999f, 999f, 0f);
		isActive = false;
		enabled = false;
		controller.SetProjectileInactive(this);
		StopCoroutine("CheckInFrontOfMe"); 
	}

	public void SetActive(Vector3 position, int layer)
	{
		// The int is stored as the layer mask the probe ray uses.
		unitMask = layer;
		// The graphic is re-enabled because a hit hides it.
		transform.Find("Gfx").GetComponent<SpriteRenderer> ().enabled = true;
		transform.parent = activeProjectilesContainer;
		transform.position = position;
		isActive = true;
		enabled = true;
		aliveTimer = 1f;
		StartCoroutine ("CheckInFrontOfMe");
	}
	// Update is called once per frame
	void Update () {
		// At speed 5, the one-second lifetime gives about five units of range; Update stops once
		// SetInactive disables the component.
		if (isActive && aliveTimer > 0) {
			aliveTimer -= Time.deltaTime;
			if(aliveTimer <= 0)
			{
				SetInactive ();
			}
		}
		transform.position += transform.right * movementSpeed * Time.deltaTime;
		
	}
	
	IEnumerator CheckInFrontOfMe()
	{
		while(true)
		{
			// Every 0.1 seconds a 0.05-unit ray ahead is checked; each hit needs a Soldier
			// component, and only the first enemy is taken.
			RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, transform.right, 0.05f, unitMask);

			int i = 0;
			for(i = 0; i < hits.Length; i++)
			{
				if(hits[i].transform.GetComponent<Soldier>().team.teamColor != this.team.teamColor)
				{
						DestroySoldiers(hits[i].transform.gameObject);
						break;
				}
			}



			yield return new WaitForSeconds(0.1f);
		}
	}

	void DestroySoldiers(GameObject target)
	{
		Soldier sol = target.GetComponent<Soldier>();
		transform.Find("Gfx").GetComponent<SpriteRenderer>().enabled = false;
		StopCoroutine("CheckInFrontOfMe");
		AudioManager.instance.PlayOneInstance(target.GetComponent<Soldier>().deathSound, 0.3f, AudioManager.audioSources["DieSource"]);

		// Soldier removal is requested only by the client on the soldier's team, or always when
		// offline; projectile removal is always requested.
		if (sol.team.teamColor == GameManager.instance.team.teamColor || PhotonNetwork.offlineMode)
		{
			NetworkManager.instance.RequestDestroySoldier(sol);
		}
		NetworkManager.instance.RequestDestroyProjectile(projID);
	}


}
