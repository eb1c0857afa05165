/*
 * Drives one pooled unit on a networked 2D battlefield: SetActive and SetInactive switch it on and
 * off for reuse, orders set where it goes, its Rigidbody2D is steered there, and it shoots at
 * nearby units of other teams. GiveOrder only forwards a picked point to NetworkManager, while the
 * state that movement reads (destination, anchorPos, allowMove, moveToPlanet, isWandering) is set
 * in SetNewOrder. FixedUpdate moves every active unit. Target checks and firing run only for units
 * of the local team or in offline mode, and only on this unit's slot of a counter configured by
 * SetPoolSize.
 */
using UnityEngine;
using System.Collections.Generic;

[SelectionBase]
public class Soldier : Photon.MonoBehaviour {

    #region vars
    /// <summary>
    /// Order kinds; SetNewOrder receives them as ints and casts them back.
    /// </summary>
    public enum orders {
        wander,
        goToPlanet,
        goToPos
    }

    public int enterValue = 1;

    public Vector3 destination;
    public bool allowMove, moveToPlanet;

    public float movementSpeed = 0.5f;
    public float wanderSpeed = 0.1f;
    private float rotateSpeed = 200f;

    private bool isWandering;
    private bool isHovering;

    private Planet chosenPlanet;
    public Teams team;

    private Vector3 wanderPos;
    private Vector3 anchorPos;

    public SpriteRenderer gfx;

    public Vector3 SoldierPos;
    public Quaternion NewRot;

    public LayerMask blueMask, yellowMask, greenMask, redMask;
    public LayerMask unitMask;

    public int shootRange;


    /// <summary>
    /// Seconds left before another shot may be sent; counted down in FixedUpdate and reset to
    /// fireRate in SpawnProjectile.
    /// </summary>
    private float cooldown;

    public float fireRate;

    public GameObject projectile;

    public Transform gunTop, gunBot;

    /// <summary>
    /// Counter that cycles from 0 to poolSize; the unit scans for targets only when it equals
    /// poolPosition, so with poolSize 3 and poolPosition 1 the scan runs once in every four fixed
    /// steps.
    /// </summary>
    private int poolCount = 0;
    private int poolPosition;
    private int poolSize;

    public bool isActive;
    private bool isSelected;
    public AudioClip fireSound, deathSound;
    private Transform myTransform;
    private Rigidbody2D myRigidBody;
    private float angleToTarget;

    public GameObject explosionPrefab;

    public List<Sprite> soldierSprites = new List<Sprite>();

    /// <summary>
    /// Vector3.zero marks that no hover point has been picked yet; Hover picks one on its next
    /// call.
    /// </summary>
    private Vector3 hoverPos = Vector3.zero;

    public orders latestOrder;

    private Animation anim;
    public GameObject explosion;

    #endregion

    public int soldierID;

    #region main
    private void Awake() {
        myTransform = transform;
        myRigidBody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animation>();
    }

    /// <summary>
    /// Parks the unit for reuse: hidden, neutral, unselected, removed from the cursor, without
    /// orders, moved to (999, 999, 0), and with the script disabled so FixedUpdate stops.
    /// </summary>
    public void SetInactive() {
        gameObject.SetActive(false);
        team.teamColor = Teams.TeamColors.neutral;
        name = "UnusedSoldier";
        isActive = false;
        Deselected();
        allowMove = false;
        moveToPlanet = false;
        chosenPlanet = null;
        Cursor.instance.RemoveSoldier(this);
        myTransform.position = new Vector3(999, 999, 0);
        enabled = false;
    }

    public void SetActive(Vector3 position, int teamColor) {
        enabled = true;
        gameObject.SetActive(true);
        gfx.enabled = true;
        GetComponent<Collider2D>().enabled = true;
        explosion.transform.localScale = Vector3.zero;
        // The team must be set before SetLayers, which reads it to choose the unit's layer and the
        // mask of units to look for.
        team.teamColor = (Teams.TeamColors) teamColor;
        // Tints the trail with the team colour at half alpha.
        GetComponent<TrailRenderer>().material.SetColor("_TintColor", new Color(PlayerColors.GetColor(teamColor).r, PlayerColors.GetColor(teamColor).g, PlayerColors.GetColor(teamColor).b, 0.5f));
        SetLayers();
        myTransform.position = position;
        // Anchoring at the spawn point makes the first wander order pick a point within 0.5 of
        // where the unit appeared.
        anchorPos = position;
        isActive = true;
        GiveOrder(orders.wander);
    }

    private void SetLayers() {
        gameObject.layer = (int) Utilities.GetUnitMask(team.teamColor);
        unitMask = Utilities.GetUnitMask(team.teamColor, false);
    }

    /// <summary>
    /// Hides the sprite and collider at once so the unit can no longer be hit, plays the explosion,
    /// and returns the unit to the pool half a second later through DieForReal.
    /// </summary>
    public void Die() {
        GameStats.unitsDestroyed++;
        gfx.enabled = false;
        GetComponent<Collider2D>().enabled = false;
        Invoke("DieForReal", 0.5f);
        anim.Play("explosion");
    }

    void DieForReal() {
        SetInactive();
        GameManager.instance.SetSoldierInactive(this);
    }

    void FixedUpdate() {
        // Only the client that owns the unit's team, or any client in offline mode, checks for
        // targets and fires; other clients only move the unit.
        if ((team.teamColor == GameManager.instance.team.teamColor && isActive) || (PhotonNetwork.offlineMode && isActive)) {
            if (cooldown > 0) {
                cooldown -= Time.deltaTime;
            }
            if (poolCount == poolPosition) {
                CheckInFrontOfMe();
            }
            // The counter wraps only after reaching poolSize, so one cycle is poolSize + 1 steps
            // long.
            if (poolCount >= poolSize) {
                poolCount = 0;
            } else {
                poolCount++;
            }
        }
        if (isActive) {
            MoveToPos();
        }
    }
    
    /// <summary>
    /// Turns toward destination by at most rotateSpeed (200) degrees per second and always pushes
    /// along the unit's local right axis, so the unit arcs toward the target instead of sliding
    /// straight.
    /// </summary>
    void Move(float speed) {
        float angle = Utilities.GetAngleToTarget2(myTransform.position, destination);
        float newRot = Mathf.MoveTowardsAngle(myTransform.rotation.eulerAngles.z, angle, rotateSpeed * Time.deltaTime);

        myRigidBody.MoveRotation(newRot);
        myRigidBody.MovePosition(myTransform.position + myTransform.right * speed * Time.deltaTime);
    }

    /// <summary>
    /// Picks a random point within 0.5 of anchorPos and sends it with the current position through
    /// NetworkManager; only the owning team or offline mode may issue orders. The point is kept in
    /// a local variable, not in the wanderPos field.
    /// </summary>
    public void GiveOrder(orders order, Vector3 _destination = default(Vector3)) {
        Vector3 wanderPos = Vector3.zero;
        if ((team.teamColor == GameManager.instance.team.teamColor) || PhotonNetwork.offlineMode) {
            latestOrder = order;
            wanderPos = GetNewWanderPos();
            NetworkManager.instance.SoldierOrder(this, myTransform.position, wanderPos);
        }
    }

    /// <summary>
    /// Clears wandering and hovering first, then sets destination; goToPos and goToPlanet also move
    /// anchorPos there so later wandering centres on the target, while wander stops directed
    /// movement and heads for targetPos at wander speed.
    /// </summary>
    public void SetNewOrder(int order, Vector3 currentPos, Vector3 targetPos, bool wander, Planet targetPlanet) {
        latestOrder = (orders)order;
        this.isWandering = false;
        destination = targetPos;
        moveToPlanet = false;
        isHovering = false;
        hoverPos = Vector3.zero;
        switch (latestOrder) {
            case orders.goToPos:
                anchorPos = this.destination;
                this.allowMove = true;
                break;
            case orders.goToPlanet:
                this.chosenPlanet = targetPlanet;
                anchorPos = this.destination;
                this.allowMove = true;
                this.moveToPlanet = true;
                break;
            case orders.wander:
                allowMove = false;
                moveToPlanet = false;
                wanderPos = targetPos;
                isWandering = true;
                break;
            default: break;
        }
    }

    public void MoveToPos() {
        // Flattened to z = 0 so depth does not affect the 2D distance checks.
        destination.z = 0;
        // Directed movement runs at movementSpeed until the unit is within 0.3 of destination.
        // Otherwise the unit drifts at wanderSpeed to within 0.1 and then hovers. After a goToPos
        // arrival, allowMove turns false, so the last stretch from 0.3 to 0.1 is covered in the
        // wander branch.
        if (allowMove && !isWandering) {
            if (Vector3.Distance(myTransform.position, destination) > 0.3f) {
                Move(movementSpeed);
            } else {
                if (!moveToPlanet) {
                    allowMove = false;
                }

            }
            if (moveToPlanet || (moveToPlanet && PhotonNetwork.offlineMode)) {
                // Arrival is measured against the planet's own position. Only the owning client
                // reports it through AdjustStatus, but every client clears moveToPlanet so the
                // check stops for this order.
                if (Vector3.Distance(myTransform.position, chosenPlanet.transform.position) <= 0.3f) {
                        if ((team.teamColor == GameManager.instance.team.teamColor) || PhotonNetwork.offlineMode) {
                            chosenPlanet.AdjustStatus(enterValue, this);
                        }
                        moveToPlanet = false;
                }
            }
        } else {
            if(Vector3.Distance(myTransform.position, destination) > 0.1f && !isHovering) {
                Move(wanderSpeed);
            } else {
                // isHovering stays true until SetNewOrder clears it, so the unit keeps hovering
                // even if it drifts more than 0.1 away.
                isHovering = true;
                Hover();
            }
        }
    }

    /// <summary>
    /// Moves at a fifth of wanderSpeed toward a random point within 0.1 of destination and picks a
    /// new point on reaching it; with wanderSpeed 0.1 that is 0.02 units per second.
    /// </summary>
    private void Hover() {
        if(hoverPos == Vector3.zero) {
            hoverPos = GetNewHoverPos();
        }
        Vector3 travelVector = hoverPos - myTransform.position;
        myRigidBody.MovePosition(myTransform.position + (travelVector.normalized) * (wanderSpeed/5) * Time.deltaTime);
        if(Vector3.Distance(myTransform.position, hoverPos) < 0.1f) {
            hoverPos = GetNewHoverPos();
        }
    }

    private Vector3 GetNewHoverPos() {
        Vector3 newHoverPos = new Vector3(Random.Range(destination.x - 0.1f, destination.x + 0.1f),
            Random.Range(destination.y - 0.1f, destination.y + 0.1f), 0);
        return newHoverPos;
    }

    private Vector3 GetNewWanderPos() {
        Vector3 newWanderPos = new Vector3(Random.Range(anchorPos.x - 0.5f, anchorPos.x + 0.5f), Random.Range(anchorPos.y - 0.5f, anchorPos.y + 0.5f), 0);
        return newWanderPos;
    }

    void CheckInFrontOfMe() {
        // Searches a fixed radius of 1.0 on unitMask and fires only at the first hit from a
        // different team.
        Collider2D[] enemyNearby = Physics2D.OverlapCircleAll(transform.position, 1.0f, unitMask);
        foreach (Collider2D colli in enemyNearby) {
            if (team.teamColor != colli.GetComponent<Soldier>().team.teamColor) {
                SpawnProjectile(colli.transform.position);
                break;
            }
        }
    }

    /// <summary>
    /// The gun is aimed and the firing sound played on every call, but a projectile is sent through
    /// NetworkManager only once cooldown has run out, after which cooldown restarts at fireRate.
    /// </summary>
    void SpawnProjectile(Vector3 targetPos) {
        AudioManager.instance.PlayOneInstance(fireSound, 0.3f, AudioManager.audioSources["ShootSource"]);
        Transform ourGun = gunTop;
        ourGun.eulerAngles = new Vector3(0, 0, Utilities.GetAngleToTarget2(transform.position, targetPos));

        if (cooldown <= 0) {
            NetworkManager.instance.SetProjectileValuesLocal(myTransform.position, ourGun.rotation, (int)team.teamColor, unitMask.value);
            cooldown = fireRate;
        }
    }

    /// <summary>
    /// Calls SetNewOrder directly, without the network call that GiveOrder makes.
    /// </summary>
    public void EnterPlanet(Planet p) {
        SetNewOrder((int)orders.goToPlanet, Vector3.zero, p.transform.position, false, p);
    }

    public void Deselected() {
        isSelected = false;
        gfx.color = PlayerColors.DefaultColor;
    }

    public void IsSelected() {
        // The check keeps the highlight from being reapplied on every call.
        if (!isSelected) {
            isSelected = true;
            gfx.color = PlayerColors.GetColor((int)team.teamColor, true);
        }
    }

    public void SetPoolSize(int poolpos, int poolsize) {
        poolPosition = poolpos;
        poolSize = poolsize;
    }

    /// <summary>
    /// Editor lines: red to anchorPos, yellow to wanderPos, green to destination.
    /// </summary>
    void OnDrawGizmosSelected() {
        Debug.DrawLine(transform.position, anchorPos, Color.red);
        Debug.DrawLine(transform.position, wanderPos, Color.yellow);
        Debug.DrawLine(transform.position, destination, Color.green);
    }
    #endregion
}
