/*
 * Stats for the big planet size: 50 health, 50 upgrade, two units per second.
 */
using UnityEngine;

public static class UpgradeStatsLevel2 
{
	public static int spawnAmount = 2;
	public static int spawnRate = 1;
	public static int startUnitAmount = 20;
	public static int maxHealth = 50;
	public static int maxUpgrade = 50;
    public static Vector3 scale = new Vector3(0.85f, 0.85f, 0.85f);
}
