/*
 * Drives one lobby slot. It shows the occupant's name, lets only the local owner open the colour
 * picker, and claims a colour only when no used slot holds it before passing the choice to the
 * other clients.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfo : MonoBehaviour {

	public UILabel playerName;
	public UIButton colorPicker;
	public Teams team = new Teams();
	private Teams defaultTeam = new Teams();

	public bool used;
	public int slotNumber;

	public GameObject colorOptions;

	/// <summary>
	/// -1 marks a slot with no owner.
	/// </summary>
	public int ownerID = -1;

	public void SetEmpty() {
		playerName.text = "Empty slot";
		colorPicker.isEnabled = false;
		defaultTeam.teamColor = Teams.TeamColors.neutral;
		team = defaultTeam;
		used = false;
		ownerID = -1;
		GetComponent<UISprite>().spriteName = "emptySlot";
		colorPicker.GetComponent<UISprite>().enabled = false;
	}

	IEnumerator AnimateText() {
		while(true) {
			playerName.text = "empty slot";
			yield return new WaitForSeconds(2f);
			playerName.text = "waiting";
			yield return new WaitForSeconds(2f);
		}
	}

	public void SetActive(string player, int owner) {
		playerName.text = player;
		ownerID = owner;
		// The picker is enabled only on the local player's own slot.
		if(PhotonNetwork.player.ID == owner) {
			colorPicker.isEnabled = true;
		}
		used = true;
	}

	public void EnableColorPicker() {
		if(!colorOptions.activeSelf) {
			colorOptions.SetActive(true);
		} else {
			colorOptions.SetActive(false);
		}
	}

	public void ChooseColor() {
		// Button names map to TeamColors values 1 to 4: Blue, Yellow, Green, Red.
		if(UIEventTrigger.current.name == "Blue") {
			team.teamColor = RequestTeamColor(1);
		}

		if(UIEventTrigger.current.name == "Yellow") {
			team.teamColor = RequestTeamColor(2);
		}

		if(UIEventTrigger.current.name == "Green") {
			team.teamColor = RequestTeamColor(3);
		}

		if(UIEventTrigger.current.name == "Red") {
			team.teamColor = RequestTeamColor(4);
		}

		colorOptions.SetActive(false);
		SetColor();
		MainMenu.instance.SetColorOtherClients(PhotonNetwork.player, (int)team.teamColor);
	}

	Teams.TeamColors RequestTeamColor(int teamColor) {
		// Checks every sibling slot, this one included; if any used slot already has the colour,
		// the current colour is kept. Asking for 3 while another used slot is green returns this
		// slot's old colour.
		PlayerInfo[] infoList = transform.parent.GetComponentsInChildren<PlayerInfo>();
		foreach(PlayerInfo info in infoList) {
			if(info.used && teamColor == (int)info.team.teamColor) {
				return team.teamColor;
			}
		}
		return (Teams.TeamColors)teamColor;
	}

	public void SetColor() {
		GetComponent<UISprite>().spriteName = "player-border";
		colorPicker.GetComponent<UISprite>().enabled = true;
		// The sprite name is built from the enum name, for example color-blue-highlight.
		colorPicker.GetComponent<UISprite>().spriteName = "color-" + team.teamColor + "-highlight";
	}
}
