/*
 * Builds the test scene at start: instantiates spawnAmount soldiers in a grid under ActiveUnits
 * and gives each a slot in a three-slot rotation. It then hands the list to UnitMover and asks
 * UnitManager to collect the units.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour {

    public GameObject soldierPrefab;
    private int poolCount = 0;
    private int unitCount = 0;
    private int unitX = 0;
    private int unitY = 50;
    public int spawnAmount = 1000;

    private int poolSize = 3;

    public List<PerformanceTest> soldiers = new List<PerformanceTest>();
    private Vector3 lastSpawnPos;

    void Start() {
        spawnSoldiers(spawnAmount);
        GetComponent<UnitMover>().SetSoldiers(soldiers, poolSize);
        UnitManager.instance.SetUnitList();
    }

    void Update() {

    }

    /// <summary>
    /// Each row holds 51 units, with x from 0 to 50, before the next row starts one unit higher in
    /// y; for example, the 52nd unit is placed at (0, 1, 0). Slots go 0, 1, 2 and repeat.
    /// </summary>
    void spawnSoldiers(int amount) {
        int unitZ = 0;
        while (unitCount < amount) {
            if (poolCount == poolSize) {
                poolCount = 0;
            }
            if (unitX > unitY) {
                unitZ++;
                unitY = 50;
                unitX = 0;
            }
            Vector3 spawnPos = new Vector3(unitX, unitZ, 0);
            unitX++;
            unitCount++;
            GameObject newSoldier = (GameObject)Instantiate(soldierPrefab, spawnPos, Quaternion.identity);
            newSoldier.transform.parent = GameObject.Find("ActiveUnits").transform;
            newSoldier.GetComponent<PerformanceTest>().SetPoolSize(poolCount, poolSize);
            soldiers.Add(newSoldier.GetComponent<PerformanceTest>());
            poolCount++;
        }
    }
    void OnGUI() {
        GUILayout.Label("Units: " + unitCount);
    }
}
