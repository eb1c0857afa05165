/*
 * Holds the sprites for one team's planet, UI elements, dot and health bar.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TeamSprites {
	public Sprite planetSprite;
	public List<Sprite> UIElements;
	public Sprite Dot;
	public Sprite Healthbar;
}
