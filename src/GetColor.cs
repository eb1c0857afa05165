/*
 * On Start, also in edit mode, tints this object's UISprite with its team's normal colour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GetColor : MonoBehaviour 
{
	public Teams team;

	void Start () 
	{
		GetComponent<UISprite>().color = PlayerColors.GetColor((int)team.teamColor, false);
	}
}
