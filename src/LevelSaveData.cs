/*
 * Serializable per-level progress: whether it is unlocked or completed and its duration, all off
 * or zero by default.
 */
using UnityEngine;
using System;

[Serializable]

public class LevelSaveData
{
	public bool isUnlocked									= false;
	public bool isCompleted									= false;
	public int levelDuration								= 0;
}
