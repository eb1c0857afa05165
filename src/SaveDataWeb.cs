/*
 * Copies game stats and preferences to PlayerPrefs and back, with one key per value plus three
 * keys per level index.
 */
using UnityEngine;
using System;

public class SaveDataWeb{
	public static void Save () {
		PlayerPrefs.SetInt("unitsDestroyed", GameStats.unitsDestroyed);
		PlayerPrefs.SetInt("unitsSpawned", GameStats.unitsSpawned);
		PlayerPrefs.SetInt("gamesWon",GameStats.gamesWon);
		PlayerPrefs.SetInt("gamesLost",GameStats.gamesLost);
		PlayerPrefs.SetInt("gamesPlayed",GameStats.gamesPlayed);
		PlayerPrefs.SetInt("planetsCaptured",GameStats.planetsCaptured);
		PlayerPrefs.SetInt("planetsDestroyed",GameStats.planetsDestroyed);
		PlayerPrefs.SetInt("planetsUpgraded",GameStats.planetsUpgraded);
		// planetsDowngraded is stored under the key planetsDegraded, and Load reads the same key.
		PlayerPrefs.SetInt("planetsDegraded",GameStats.planetsDowngraded);
		// Booleans are stored as 1 or 0 through Convert.ToInt32.
		PlayerPrefs.SetInt("allow2P",Convert.ToInt32(GamePreferences.allow2P));
		PlayerPrefs.SetInt("allow3P",Convert.ToInt32(GamePreferences.allow3P));
		PlayerPrefs.SetInt("allow4P",Convert.ToInt32(GamePreferences.allow4P));
		PlayerPrefs.SetFloat("musicVolume",GamePreferences.musicVolume);
		PlayerPrefs.SetString("playerName", GamePreferences.playerName);
		PlayerPrefs.SetFloat("saveVersionNumber",GamePreferences.saveVersionNumber);
		
		for(int i = 0; i < GameStats.levelsArrayTest.Length; i++){
			// Keys carry the level index, such as LevelCompleted0, LevelUnlocked0 and
			// LevelDuration0 for the first level, so the order of the level array must stay the
			// same between Save and Load.
			PlayerPrefs.SetInt("LevelCompleted" + i,Convert.ToInt32(GameStats.levelsArrayTest[i].saveData.isCompleted));
			PlayerPrefs.SetInt("LevelUnlocked" + i,Convert.ToInt32(GameStats.levelsArrayTest[i].saveData.isUnlocked));
			PlayerPrefs.SetFloat("LevelDuration" + i,GameStats.levelsArrayTest[i].saveData.levelDuration);
		}
	}

	public static void Load () {

		// A missing key reads as 0, 0.0 or an empty string, so a first run loads zeroed stats and
		// false flags.
		GameStats.unitsDestroyed = PlayerPrefs.GetInt("unitsDestroyed");
		GameStats.unitsSpawned = PlayerPrefs.GetInt("unitsSpawned");
		GameStats.gamesWon = PlayerPrefs.GetInt("gamesWon");
		GameStats.gamesLost = PlayerPrefs.GetInt("gamesLost");
		GameStats.gamesPlayed = PlayerPrefs.GetInt("gamesPlayed");
		GameStats.planetsCaptured = PlayerPrefs.GetInt("planetsCaptured");
		GameStats.planetsDestroyed = PlayerPrefs.GetInt("planetsDestroyed");
		GameStats.planetsUpgraded = PlayerPrefs.GetInt("planetsUpgraded");
		GameStats.planetsDowngraded = PlayerPrefs.GetInt("planetsDegraded");
		// Any nonzero stored value reads back as true.
		GamePreferences.allow2P = Convert.ToBoolean(PlayerPrefs.GetInt("allow2P"));
		GamePreferences.allow3P = Convert.ToBoolean(PlayerPrefs.GetInt("allow3P"));
		GamePreferences.allow4P = Convert.ToBoolean(PlayerPrefs.GetInt("allow4P"));
		GamePreferences.musicVolume = PlayerPrefs.GetFloat("musicVolume");
		GamePreferences.playerName = PlayerPrefs.GetString("playerName");
		
		// Only levels present in levelsArrayTest are read; keys for higher indices are left alone.
		for(int i = 0; i < GameStats.levelsArrayTest.Length; i++){
			Level level = GameStats.levelsArrayTest[i];
			level.saveData.isCompleted = Convert.ToBoolean(PlayerPrefs.GetInt("LevelCompleted" + i));
			level.saveData.isUnlocked = Convert.ToBoolean(PlayerPrefs.GetInt("LevelUnlocked" + i));
			// The stored float is truncated, so 12.7 loads as 12.
			level.saveData.levelDuration = (int)PlayerPrefs.GetFloat("LevelDuration" + i);
		}

	}
}
