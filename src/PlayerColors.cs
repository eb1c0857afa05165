/*
 * Defines the team colours and maps a team number to one of them. GetColor returns blue, orange,
 * green or red for teams 1 to 4, each in a normal or a stronger highlight shade. Any other number,
 * including 0, falls through to neutral grey or its highlight. GetColor never returns
 * DefaultColor.
 */
using UnityEngine;

public static class PlayerColors 
{
	#region PLAYER COLORS
	/// <summary>
	/// These fields are public static and not readonly, so changing one changes every later
	/// GetColor result.
	/// </summary>
	public static Color BlueColor				= new Color(0.37f, 0.87f, 1.0f, 1.0f); 
	public static Color OrangeColor				= new Color(1.0f, 0.82f, 0.37f, 1.0f); 
	public static Color GreenColor				= new Color(0.54f, 1.0f, 0.37f, 1.0f); 
	public static Color RedColor				= new Color(0.9f, 0.0f, 0.0f, 1.0f); 
	public static Color NeutralColor			= new Color(0.74f, 0.74f, 0.74f, 1.0f); 
	public static Color DefaultColor			= new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public static Color HighlightBlueColor		= new Color(0.0f, 0.0f, 1.0f, 1.0f); 
	public static Color HighlightOrangeColor	= new Color(1.0f, 0.5f, 0.0f, 1.0f); 
	public static Color HighlightGreenColor		= new Color(0.0f, 0.8f, 0.0f, 1.0f); 
	public static Color HighlightRedColor		= new Color(1.0f, 0.0f, 0.0f, 1.0f); 
	public static Color HighlightNeutralColor	= new Color(0.9f, 0.9f, 0.9f, 1.0f);
	#endregion

	public static Color GetColor(int teamNumber, bool highlight = false)
	{
		//	blue get color
		if(teamNumber == 1)
		{
			if(highlight)
			{
				return HighlightBlueColor;
			}
			else
			{
				return BlueColor;
			}
		}

		//	orange get color
		if(teamNumber == 2)
		{
			if(highlight)
			{
				return HighlightOrangeColor;
			}
			else
			{
				return OrangeColor;
			}
		}

		//	green get color
		if(teamNumber == 3)
		{
			if(highlight)
			{
				return HighlightGreenColor;
			}
			else
			{
				return GreenColor;
			}
		}

		//	red get color	
		if(teamNumber == 4)
		{
			if(highlight)
			{
				return HighlightRedColor;
			}
			else
			{
				return RedColor;
			}
		}

		//	default get color
		if(highlight)
		{
			return HighlightNeutralColor;
		}
		else
		{
			return NeutralColor;
		}
	}
}
