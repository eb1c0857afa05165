/*
 * Stats for the normal planet size: 25 health, 25 upgrade, one unit per second.
 */
using UnityEngine;

public static class UpgradeStatsLevel1 
{
	public static int spawnAmount = 1;
	public static int spawnRate = 1;
	public static int startUnitAmount = 10;
	public static int maxHealth = 25;
	public static int maxUpgrade = 25;
    public	static Vector3 scale = new Vector3(0.6f, 0.6f, 0.6f);
}
