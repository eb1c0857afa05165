/*
 * Wraps a team colour; neutral is 0, then blue 1 up to red 4.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Teams {
	public TeamColors teamColor;
	
	public enum TeamColors
	{
		neutral,
		blue,
		yellow,
		green,
		red
	}
}
