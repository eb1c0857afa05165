/*
 * Keeps a singleton list of the units under ActiveUnits, plus helpers that compute per-unit
 * rotations and hand them out. Awake registers the instance and raises the target frame rate to
 * 1000. Start finds the controllers and the ActiveUnits transform, which SetUnitList needs before
 * it is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitManager : MonoBehaviour {

    public static UnitManager instance;

    private Controller[] controllers = new Controller[4];
    public Transform activeUnits;

    public List<PerformanceTest> soldiers = new List<PerformanceTest>();

    public List<PerformanceTest> soldiersList = new List<PerformanceTest>();
    public List<Quaternion> rots = new List<Quaternion>();


    void Awake() {
        instance = this;
        Application.targetFrameRate = 1000;
    }

    void Start() {
        controllers = (Controller[])GameObject.FindObjectsOfType(typeof(Controller));
        activeUnits = GameObject.Find("ActiveUnits").transform;
    }

    public void SetUnitList() {
        soldiers = GetSoldierList();
    }

    void Update() {

    }

    /// <summary>
    /// Adds one entry per direct child, in child order; a child without PerformanceTest adds null.
    /// </summary>
    List<PerformanceTest> GetSoldierList() {
        List<PerformanceTest> unitList = new List<PerformanceTest>();
        for (int i = 0; i < activeUnits.childCount; i++) {
            unitList.Add(activeUnits.GetChild(i).GetComponent<PerformanceTest>());
        }
        return unitList;
    }

    /// <summary>
    /// soldiersList refers to the same list as soldiers. rots is filled in the same order, with one
    /// rotation from each unit's soldierPos toward its wanderPos.
    /// </summary>
    void UpdateSoldiers() {
        while (true) {
            rots.Clear();
            soldiersList = soldiers;
            foreach (PerformanceTest soldier in soldiersList) {
                Quaternion rot = Utilities.GetAngleToTarget(soldier.soldierPos, soldier.wanderPos);
                rots.Add(rot);
            }
        }
    }

    /// <summary>
    /// Pairs rotations and units by index and skips null units; newRots needs at least as many
    /// entries as _soldiers.
    /// </summary>
    void RotationUpdate(List<Quaternion> newRots, List<PerformanceTest> _soldiers) {
        for (int i = 0; i < _soldiers.Count; i++) {
            if (_soldiers[i] != null) {
                _soldiers[i].newRot = newRots[i];
            }
        }
    }
}
