/*
 * Stats for the biggest planet size: 100 health, 100 upgrade, three units per second.
 */
using UnityEngine;

public static class UpgradeStatsLevel3 
{
	public static int spawnAmount = 3;
	public static int spawnRate = 1;
	public static int startUnitAmount = 30;
	public static int maxHealth = 100;
	public static int maxUpgrade = 100;
    public static Vector3 scale = new Vector3(1, 1, 1);
}
