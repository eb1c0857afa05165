/*
 * Models a capturable planet whose health, upgrade progress, size and owner change as soldiers
 * reach it. AdjustStatus screens each arriving soldier, and DoStatusCalculation decides whether
 * the soldier heals, upgrades or damages the planet. It then broadcasts the new value through the
 * SetHealth and SetUpgrade RPCs, or asks NetworkManager to occupy, upgrade, downgrade or kill the
 * planet. UpgradePlanet, DowngradePlanet, SetOccupied and Die apply those outcomes locally, taking
 * per-size stats from the UpgradeStatsLevel classes through SetPlanetValues and redrawing through
 * PlanetGraphics. While the local controller's team holds the planet, a coroutine spawns soldiers
 * through a wrapping pool index.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[SelectionBase]
public class Planet : Photon.MonoBehaviour
{
    /// <summary>
    /// Health and upgrade are floats compared against integer maximums; PlanetGraphics draws each
    /// as current divided by maximum.
    /// </summary>
    public float curUpgrade;
    public float curHealth;
    public int maxHealth = 1;
    public int maxUpgrade = 1;

    /// <summary>
    /// Copied from the UpgradeStatsLevel class for the current size; spawnRate is the wait in
    /// seconds between spawn rounds.
    /// </summary>
    int spawnRate;
    int spawnAmount;
    int startUnitAmount;

    public Teams team;
    public planetSize startSize;
    public planetSize maxSize;
    public bool occupied;

    public GameObject soldier;

    /// <summary>
    /// Pool slots passed to NetworkManager cycle through 0..poolSize-1 in SpawnSoldiers.
    /// </summary>
    private int poolSize = 100;
    private int poolPos;

    public planetSize currentSize;
    public bool isDoneUpgrading;

    public PlanetGraphics planetGraphics;

    public AudioClip deathSound;
    public AudioClip upgradeSound;
    public AudioClip downgradeSound;
    public AudioClip occupySound;
    public AudioClip damageSound;
    public AudioClip healSound;

    AI myAI;
    public Controller controller;
    /// <summary>
    /// Set when the planet starts with a team, so that its first SetOccupied skips the occupy
    /// sound.
    /// </summary>
    bool startedOccupied;
    /// <summary>
    /// Order matters: sizes are compared with &lt; and &gt; and cast to ring and dot indices 0 to
    /// 2.
    /// </summary>
    public enum planetSize
    {
        normal, big, biggest
    };
    void Start()
    {
    }
    public void InitializePlanet(int ID, Planet[] planets)
    {
        GetComponent<PlanetCapturePriority>().SetPlanets(planets);
        GetComponent<PlanetRisk>().SetPlanets(planets);
        // Stats go first because SetPlanetRings reads currentSize.
        SetPlanetValues(startSize);
        SetPlanetRings();
        if ((int)team.teamColor > 0)
            startedOccupied = true;

        // Team number 0 means neutral. Only the client whose ID equals the planet's team takes
        // control of a starting planet, requests occupation and spawns its starting units.
        // SetController runs first because SpawnSoldiers uses controller.
        if ((int)team.teamColor == ID && (int)team.teamColor > 0)
        {
            SetController();
            Occupy();
            SpawnSoldiers(startUnitAmount);
        }
    }
    public void FlashPlanetWhite()
    {
        // Stopping first restarts the flash from full white if one is already running.
        StopCoroutine("FlashWhite");
        StartCoroutine("FlashWhite");
    }
    IEnumerator FlashWhite()
    {
        planetGraphics.planet.GetComponent<Renderer>().material.SetFloat("_FlashAmount", 1f);
        float i = 1;
        while (i > 0f)
        {
            // The value drops by twice the frame time per step, so the flash fades in about half a
            // second; the final set pins it at 0.
            i -= Time.deltaTime * 2;
            planetGraphics.planet.GetComponent<Renderer>().material.SetFloat("_FlashAmount", i);
            yield return new WaitForSeconds(Time.deltaTime);
        }

        planetGraphics.planet.GetComponent<Renderer>().material.SetFloat("_FlashAmount", 0f);
    }

    void SetController()
    {
        // When several controllers share the team, the last one in the list wins.
        foreach (Controller c in GameManager.instance.controllerList)
        {
            if (c.team.teamColor == team.teamColor)
            {
                controller = c;
            }
        }
        // If the field is still null, GameManager.instance is used. Its team may differ from the
        // planet's, and in that case SetOccupied starts no spawning.
        if (controller == null)
            controller = GameManager.instance;
    }
    public void SetPlanetValues(planetSize pz)
    {
        // Only size-derived stats change here; health and upgrade are left for the caller. Each
        // case also animates the scale toward that size, e.g. 0.6 for normal and 1 for biggest.
        switch (pz)
        {
            case planetSize.normal:
                StartCoroutine(ScaleAnim(UpgradeStatsLevel1.scale.x));
                spawnAmount = UpgradeStatsLevel1.spawnAmount;
                spawnRate = UpgradeStatsLevel1.spawnRate;
                startUnitAmount = UpgradeStatsLevel1.startUnitAmount;

                maxHealth = UpgradeStatsLevel1.maxHealth;
                maxUpgrade = UpgradeStatsLevel1.maxUpgrade;
                currentSize = Planet.planetSize.normal;
                break;
            case planetSize.big:
                StartCoroutine(ScaleAnim(UpgradeStatsLevel2.scale.x));
                spawnAmount = UpgradeStatsLevel2.spawnAmount;
                spawnRate = UpgradeStatsLevel2.spawnRate;
                startUnitAmount = UpgradeStatsLevel2.startUnitAmount;
                maxHealth = UpgradeStatsLevel2.maxHealth;
                maxUpgrade = UpgradeStatsLevel2.maxUpgrade;
                currentSize = Planet.planetSize.big;
                break;
            case planetSize.biggest:
                StartCoroutine(ScaleAnim(UpgradeStatsLevel3.scale.x));
                spawnAmount = UpgradeStatsLevel3.spawnAmount;
                spawnRate = UpgradeStatsLevel3.spawnRate;
                startUnitAmount = UpgradeStatsLevel3.startUnitAmount;
                maxHealth = UpgradeStatsLevel3.maxHealth;
                maxUpgrade = UpgradeStatsLevel3.maxUpgrade;
                currentSize = Planet.planetSize.biggest;
                break;
        }
    }

    void SetPlanetRings()
    {
        planetGraphics.SetPlanetRings((int)currentSize, (int)maxSize, (int)team.teamColor);
    }

    [RPC]
    void SetHealth(float health)
    {
        // An equal value counts as healing.
        if (health < curHealth)
        {
            AudioManager.instance.PlayOneInstance(damageSound, 0.3f, AudioManager.audioSources["DamageSource"]);
        }
        else
        {
            AudioManager.instance.PlayOneInstance(healSound, 0.3f, AudioManager.audioSources["HealSource"]);
        }
        curHealth = health;
        planetGraphics.SetBars((int)team.teamColor);
    }

    [RPC]
    void SetUpgrade(float upgrade)
    {
        if (upgrade < curUpgrade)
        {
            AudioManager.instance.PlayOneInstance(damageSound, 0.3f, AudioManager.audioSources["DamageSource"]);
        }
        else
        {
            AudioManager.instance.PlayOneInstance(healSound, 0.3f, AudioManager.audioSources["HealSource"]);
        }
        curUpgrade = upgrade;

        planetGraphics.SetBars((int)team.teamColor);
    }

    void DoStatusCalculation(float amount, int soldierID)
    {
        Soldier s = NetworkManager.instance.FindSoldierWithID(soldierID);
        // Works on copies; the fields themselves change through the SetHealth and SetUpgrade RPCs
        // or the NetworkManager requests.
        float curStoredUpgrade = curUpgrade;
        float curStoredHealth = curHealth;
        int localTeamNumber = (int)team.teamColor;
        // A soldier ID that no longer resolves leaves the planet unchanged.
        if (s != null)
        {
            //if the planet is neutral - turn it to the attackers team color.
            if (occupied == false && localTeamNumber == 0)
            {
                // The attacker's color is adopted, so the soldier counts as friendly below and
                // builds health toward capture.
                localTeamNumber = (int)s.team.teamColor;
                NetworkManager.instance.SetTeamNumberPlanet(this, (int)s.team.teamColor);
            }


            if ((int)s.team.teamColor == localTeamNumber)
            {
                // A friendly soldier below max health is spent to heal. With maxHealth 25, health
                // 24 and amount 1, health reaches 25, and an unoccupied planet then requests
                // occupation instead of broadcasting health.
                if (curStoredHealth < maxHealth)
                {
                    NetworkManager.instance.RequestDestroySoldier(s);
                    curStoredHealth += amount;
                    if (curStoredHealth >= maxHealth && occupied == false)
                    {
                        NetworkManager.instance.RequestOccupy(this, localTeamNumber);
                    }

                    else
                    {
                        photonView.RPC("SetHealth", PhotonTargets.All, curStoredHealth);
                    }
                }
                else
                {
                    // At full health a friendly soldier feeds upgrade progress only on an occupied
                    // planet that can still grow; otherwise it is not spent.
                    if (occupied)
                    {
                        if (isDoneUpgrading == false)
                        {
                            if (maxSize > planetSize.normal)
                            {
                                    NetworkManager.instance.RequestDestroySoldier(s);
                                    curStoredUpgrade += amount;
                                    if (curStoredUpgrade >= maxUpgrade)
                                    {
                                        SendUpgradePlanetMessage();
                                    }
                                    else
                                    {
                                        photonView.RPC("SetUpgrade", PhotonTargets.All, curStoredUpgrade);
                                    }
                                
                            }
                        }
                    }
                }
            }
            else
            {

                // An enemy soldier is always spent, and any positive upgrade progress absorbs the
                // hit before health does.
                NetworkManager.instance.RequestDestroySoldier(s);
                if (curStoredUpgrade > 0)
                {
                    curStoredUpgrade -= amount;
                    photonView.RPC("SetUpgrade", PhotonTargets.All, curStoredUpgrade);
                }
                else
                {
                    curStoredHealth -= amount;

                    // At zero health, a planet grown past its start size shrinks one step; at its
                    // start size it dies instead.
                    if (curStoredHealth <= 0)
                    {
                        if (currentSize > startSize)
                        {
                            
                                SendDowngradePlanetMessage();
                            
                        }
                        else
                        {
                                SendDeathMessage();
                            
                        }
                    } 
                    else
                    {
                        photonView.RPC("SetHealth", PhotonTargets.All, curStoredHealth);
                    }
                }
            }
        }

    }

    public void AdjustStatus(int amount, Soldier soldier)
    {
        if (soldier.team.teamColor == this.team.teamColor)
        {
            // A friendly soldier at a fully healed planet that is fully upgraded or done upgrading
            // is sent to wander instead of being spent.
            if ((curHealth >= maxHealth && curUpgrade >= maxUpgrade) || (curHealth >= maxHealth && isDoneUpgrading))
            {
                soldier.GiveOrder(Soldier.orders.wander, Vector3.zero);
                return;
            }
        }
        DoStatusCalculation(amount, soldier.soldierID);
    }

    void SendDowngradePlanetMessage()
    {
        // The stat is counted on the deciding client; NetworkManager receives the planet's Photon
        // view ID.
        GameStats.planetsDowngraded++;
        NetworkManager.instance.DowngradePlanet(this.gameObject.GetPhotonView().viewID);
    }

    void SendUpgradePlanetMessage()
    {
        GameStats.planetsUpgraded++;
        NetworkManager.instance.UpgradePlanet(this.gameObject.GetPhotonView().viewID);
    }

    public void UpgradePlanet()
    {
        // Normal grows to big and is done if big is its limit; big grows to biggest only if
        // maxSize allows. With maxSize biggest, the first upgrade goes from normal to big and the
        // second from big to biggest.
        if (currentSize == planetSize.normal)
        {

            curUpgrade = 0; 
                SetPlanetValues(planetSize.big); 
            if (maxSize == planetSize.big)
            {
                 isDoneUpgrading = true; 
            }

        }
        else if (currentSize == planetSize.big && maxSize > planetSize.big)
        {

            isDoneUpgrading = true; 
            curUpgrade = 0; 
            SetPlanetValues(planetSize.biggest);
        }
        // These steps run even when no branch applies; health refills to the possibly new maximum,
        // e.g. 50 after growing to big.
        SetPlanetRings();
        curHealth = maxHealth;
        planetGraphics.SetBars((int)team.teamColor);
        AudioManager.instance.PlaySound(upgradeSound, true, false, 1f, false);
    }

    public void DowngradePlanet()
    {
        // A planet never shrinks below startSize, and shrinking clears isDoneUpgrading so it can
        // grow again.
        if (currentSize == planetSize.big && startSize < planetSize.big)
        {
            isDoneUpgrading = false; 
            curUpgrade = 0;
            SetPlanetValues(planetSize.normal);
        }
        else if (currentSize == planetSize.biggest && startSize < planetSize.biggest)
        {
            isDoneUpgrading = false; 
            curUpgrade = 0;
            SetPlanetValues(planetSize.big);
        }
        SetPlanetRings();
        curHealth = maxHealth;
        planetGraphics.SetBars((int)team.teamColor);
        AudioManager.instance.PlaySound(downgradeSound, true, false, 1f, false);

    }

    /// <summary>
    /// Only color and bars change; occupation, controller and rings stay as they are.
    /// </summary>
    public void SetTeamNumber(int teamN)
    {
        team.teamColor = (Teams.TeamColors)teamN;
        planetGraphics.SetBars((int)team.teamColor);
    }

    public void Occupy()
    {
        if (occupied == false)
        {
            NetworkManager.instance.RequestOccupy(this, (int)team.teamColor);
        }
    }

    public void SetOccupied(int playerNum)
    {
        // Level ID 0 is the tutorial, which is told of every capture.
        if (LevelGenerator.instance.currentLevel.levelID == 0)
        {
            Tutorial.instance.SetOccupied(playerNum);
        }
        // Reapplying the size's stats refreshes spawn values and maxHealth before health is
        // refilled.
        SetPlanetValues(currentSize);
        // Stopping any running spawn loop before it may restart keeps one loop per planet.
        StopCoroutine("SpawnSoldierTimer");
        team.teamColor = (Teams.TeamColors)playerNum;
        SetController();
        occupied = true;
        curHealth = maxHealth;
        curUpgrade = 0;
        // The flag is cleared after the first capture, so only that one is silent.
        if (!startedOccupied)
        {
            AudioManager.instance.PlaySound(occupySound, true, false, 1f, false);
        }
        else
        {
            startedOccupied = false;
        }
        if (currentSize == maxSize)
        {
            isDoneUpgrading = true;
        }
        planetGraphics.SetTeamColor((int)team.teamColor, false);
        planetGraphics.SetBars((int)team.teamColor);

        // Spawning, AI registration and the capture count happen only when the new team matches
        // the controller's team.
        if (controller != null && this.team.teamColor == controller.team.teamColor)
        {
            StartCoroutine("SpawnSoldierTimer");


            //Check for AI on target
            if (controller.isAI == true)
            {
                foreach (AI ai in GameManager.instance.aiList)
                {
                    if (ai.team.teamColor == this.team.teamColor)
                    {
                        ai.SetPlanet(this);
                        // The last matching AI is kept for removal in Die.
                        myAI = ai;
                    }
                }
            }

            GameStats.planetsCaptured++;

        }



    }

    void SendDeathMessage()
    {
        GameStats.planetsDestroyed++;
        NetworkManager.instance.SendDeathMessage(this);
    }

    public void Die()
    {

        AudioManager.instance.PlaySound(deathSound, true, false, 1f, false);


        // Only the controlling client reports the loss, stops spawning and detaches the planet
        // from its AI.
        if (controller != null && this.team.teamColor == controller.team.teamColor)
        {
            NetworkManager.instance.CheckOccupiedPlanets((int)team.teamColor, this.gameObject.GetPhotonView().viewID);
            StopCoroutine("SpawnSoldierTimer");

            //Remove it from Ai list of planets
            if (myAI != null)
            {
                GetComponent<PlanetRisk>().RecapturePlanet();
                myAI.RemoveMyPlanets(this);
                myAI = null;
            }
        }
        curUpgrade = 0;
        curHealth = 0;
        // occupied is read before it is cleared, so only a held planet plays the die animation.
        // Health stays 0 afterwards because SetPlanetValues sets only maximums.
        planetGraphics.SetTeamColor(0, occupied);
        occupied = false;
        team.teamColor = Teams.TeamColors.neutral;
        controller = null;
        currentSize = startSize;
        SetPlanetValues(currentSize);
        SetPlanetRings();
        isDoneUpgrading = false;
    }


    IEnumerator SpawnSoldierTimer()
    {
        while (occupied)
        {
            // Each round waits first, so the first spawn comes spawnRate seconds after capture.
            yield return new WaitForSeconds(spawnRate);
            if (LevelGenerator.instance.currentLevel.levelID == 0)
            {
                // In the tutorial an AI-owned planet stops spawning after its first wait.
                if (myAI != null)
                {
                    break;
                }
                else
                {
                    SpawnSoldiers(spawnAmount);
                }
            }
            else
            {
                SpawnSoldiers(spawnAmount);
            }
        }
    }
    void SpawnSoldiers(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // The wrap runs before use, so slots stay in 0..99; poolPos 99 with amount 3 fills
            // slots 99, 0 and 1.
            if (poolPos == poolSize)
            {
                poolPos = 0;
            }
            // At maxSoldierAmount the remaining iterations do nothing and poolPos does not
            // advance.
            if (controller.soldierAmount < controller.maxSoldierAmount)
            {
                // Offline, the planet's controller counts the soldier; online,
                // GameManager.instance does.
                if (PhotonNetwork.offlineMode)
                {
                    controller.AdjustSoldiers(1);
                }
                else
                {
                    GameManager.instance.AdjustSoldiers(1);
                }
                GameStats.unitsSpawned++;
                NetworkManager.instance.SetSoldierValuesLocal((int)team.teamColor, transform.position, poolPos, poolSize);
                poolPos++;
            }
        }
    }

    IEnumerator ScaleAnim(float scaleTarget)
    {
        float scale = transform.localScale.x;
        float timer = 0;
        while (transform.localScale.x != scaleTarget)
        {
            timer += Time.deltaTime;
            // The lerp factor grows with elapsed time and Mathf.Lerp clamps it at 1, so the target
            // is reached within about a second; the last line snaps to it exactly.
            scale = Mathf.Lerp(scale, scaleTarget, timer);
            transform.localScale = new Vector3(scale, scale, scale);
            yield return new WaitForEndOfFrame();
        }
        transform.localScale = new Vector3(scaleTarget, scaleTarget, scaleTarget);
    }
}
