/*
 * Static counters for units, games and planet changes, plus level arrays. levelsArrayTest starts
 * with 27 slots, each null until assigned.
 */
using UnityEngine;

public static class GameStats 
{
	#region STATS
	public static int unitsDestroyed;
	public static int unitsSpawned;

	public static int gamesWon;
	public static int gamesLost;
	public static int gamesPlayed;

	public static int planetsCaptured;
	public static int planetsDestroyed;

	public static int planetsUpgraded;
	public static int planetsDowngraded;
	#endregion

	public static Level[] levelsArray;

	public static Level[] levelsArrayTest		= new Level[27];
}
