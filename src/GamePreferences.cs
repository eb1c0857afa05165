/*
 * Static settings shared across scenes: the level list, save version, player name, music volume
 * and which player counts may be chosen.
 */
using UnityEngine;
using System.Collections.Generic;


public static class GamePreferences
{
	public static List<Level> levels;

	public static float saveVersionNumber						= 2.0f;
	public static string playerName								= string.Empty;
	public static float musicVolume								= 100;
	public static bool allow2P									= true;
	public static bool allow3P									= true;
	public static bool allow4P									= true;
}
