/*
 * Shared helpers for facing angles on the XY plane and for building soldier layer masks for each
 * team.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public static class Utilities {

	/// <summary>
	/// Ignores z and returns a rotation about z that points from source to target; a target
	/// straight above gives 90 degrees.
	/// </summary>
	public static Quaternion GetAngleToTarget(Vector3 source, Vector3 targetPos) {
		source.z = 0;
		targetPos.z = 0;
		Quaternion wantedRotation = GetRotation(source, targetPos);
		return wantedRotation;
	}

	/// <summary>
	/// Gives the same angle as a plain float in degrees, from -180 to 180.
	/// </summary>
	public static float GetAngleToTarget2(Vector3 source, Vector3 targetPos) {
		source.z = 0;
		targetPos.z = 0;
		float wantedRotation = GetRotation2(source, targetPos);
		return wantedRotation;
	}

	static float GetRotation2(Vector3 source, Vector3 targetPos) {
		Vector2 direction = targetPos - source;
		float angle = Mathf.Atan2(direction.y, direction.x);
		float deg = angle * Mathf.Rad2Deg;
		return deg;
	}

	static Quaternion GetRotation(Vector3 source, Vector3 targetPos) {
		Quaternion wantedRotation;
		Vector2 direction = targetPos - source;
		float angle = Mathf.Atan2(direction.y, direction.x);
		float deg = angle * Mathf.Rad2Deg;
		wantedRotation = Quaternion.Euler(new Vector3(0, 0, deg));
		return wantedRotation;
	}

	public static void TidyUpBeforeExit() {

	}

	/// <summary>
	/// Friendly masks hold only the team's own soldier layer, and hostile masks hold the other
	/// three soldier layers OR-ed together. Neutral, or any other colour, falls through to -1,
	/// which is every layer.
	/// </summary>
	public static LayerMask GetUnitMask(Teams.TeamColors teamColor, bool giveFriendly = true, bool friendlyToBit = false) {
		LayerMask mask = -1;
		LayerMask Blue = 1 << LayerMask.NameToLayer ("Soldier/Blue");
		LayerMask Yellow = 1 << LayerMask.NameToLayer ("Soldier/Yellow");
		LayerMask Green = 1 << LayerMask.NameToLayer ("Soldier/Green");
		LayerMask Red = 1 << LayerMask.NameToLayer ("Soldier/Red");
		
		if (teamColor == Teams.TeamColors.blue) {
			if (giveFriendly) {
				if (friendlyToBit) {
					mask = 1 << LayerMask.NameToLayer ("Soldier/Blue");
				}
				else {
					// Without friendlyToBit the value is the layer index itself, not a shifted
					// bit: if Soldier/Blue were layer 9, this gives 9, while the bit form gives
					// 512.
					mask = LayerMask.NameToLayer ("Soldier/Blue");
				}
			}
			else {
				// Hostile masks ignore friendlyToBit and are always in bit form.
				mask = Yellow | Green | Red;
			}
		}
		
		if (teamColor == Teams.TeamColors.yellow) {
			if (giveFriendly) {
				if (friendlyToBit) {
					mask = 1 << LayerMask.NameToLayer ("Soldier/Yellow");
				}
				else {
					mask = LayerMask.NameToLayer ("Soldier/Yellow");
				}
			}
			else {
				mask = Blue | Green | Red;
			}
		}
		
		if (teamColor == Teams.TeamColors.green) {
			if (giveFriendly) {
				if (friendlyToBit) {
					mask = 1 << LayerMask.NameToLayer ("Soldier/Green");
				}
				else {
					mask = LayerMask.NameToLayer ("Soldier/Green");
				}
			}
			else {
				mask = Yellow | Blue | Red;
			}
		}
		
		if (teamColor == Teams.TeamColors.red) {
			if (giveFriendly) {
				if (friendlyToBit) {
					mask = 1 << LayerMask.NameToLayer ("Soldier/Red");
				}
				else {
					mask = LayerMask.NameToLayer ("Soldier/Red");
				}
			}
			else {
				mask = Yellow | Green | Blue;
			}
		}
		return mask;
	}
}
