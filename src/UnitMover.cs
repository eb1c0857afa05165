/*
 * Steers the units that Spawner hands over in time slices: on each fixed step a counter selects
 * the units whose poolPosition matches it, turns them toward their destination and sets their
 * velocity to 0.1 along their right axis.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitMover : MonoBehaviour {

    public PerformanceTest[] soldiers;
    private int poolCount = 0;
    private int poolPosition;
    private int poolSize;
    private float moveSpeed = 45.0f;

    public void SetSoldiers(List<PerformanceTest> _soldiers, int _poolSize) {
        poolSize = _poolSize;
        soldiers = _soldiers.ToArray();
    }

    void FixedUpdate() {
        for (int i = 0; i < soldiers.Length; i++) {
            if (poolCount == soldiers[i].poolPosition) {
                float angle = Utilities.GetAngleToTarget2(soldiers[i].transform.position, soldiers[i].destination);
                soldiers[i].GetComponent<Rigidbody2D>().MoveRotation(angle);
                soldiers[i].GetComponent<Rigidbody2D>().velocity = soldiers[i].transform.right * 0.1f;
            }
        }
        // The counter runs from 0 to poolSize, so with poolSize 3 a unit with poolPosition 2 is
        // updated once in every four fixed steps.
        if (poolCount >= poolSize) {
            poolCount = 0;
        } else {
            poolCount++;
        }
    }
}
