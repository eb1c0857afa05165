/*
 * Serializable record of one level: its data file, preview image, save state, ID, multiplayer
 * flag, difficulty and player count. In the player-count enum, vs2, vs3 and vs4 are 0 to 2.
 */
using UnityEngine;
using System;

[Serializable]

public class Level
{
	public TextAsset levelFile;
	public Texture levelSnapShot;

	public LevelSaveData saveData;


	public int levelID									= -1;
	public bool allowInMultiplayer						= true;

	public enum Difficulties
	{
		easy											= 0,
		medium											= 1,
		hard											= 2
	};

	public enum GameTypes
	{
		vs2												= 0,
		vs3												= 1,
		vs4												= 2
	};

	public Difficulties difficulty								= Difficulties.easy;
	public GameTypes type										= GameTypes.vs2;
}
