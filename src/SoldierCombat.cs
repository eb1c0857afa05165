/*
 * Finds a unit of another team near this one by querying colliders on unitMask within
 * detectionRange and returning the first one whose Soldier team differs from its own, or null when
 * none does.
 */
using UnityEngine;

public class SoldierCombat : MonoBehaviour {

    public LayerMask unitMask;

    public float detectionRange = 0.5f;

    public Transform GetEnemyInRange() {
        Collider2D[] enemyNearby = Physics2D.OverlapCircleAll(transform.position, detectionRange, unitMask);
        foreach (Collider2D colli in enemyNearby) {
            if (colli.GetComponent<Soldier>().team.teamColor != GetComponent<Soldier>().team.teamColor) {
                return colli.transform;
            }
        }
        return null;

    }
}
