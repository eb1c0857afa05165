/*
 * Scores a level's planets as capture targets, seen from the planet this component sits on, for
 * the AI that owns that planet. SetPlanets supplies the level's planets, and SetAI links or
 * unlinks the AI. GetPlanetPriority rebuilds the table from every non-null planet the AI does not
 * occupy. To each it adds half the negated squared distance, an occupation bonus, an upgrade bonus
 * and minus the count of enemy units nearby. AI.GetHighestPriority sums these tables across all of
 * its planets.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlanetCapturePriority : MonoBehaviour 
{
	private AI myAI;
	public LayerMask unitMask;

	private Planet[] planetsinLevel;

	public Dictionary<Planet, int> ratedPlanets		= new Dictionary<Planet,int>();

	public void SetPlanets(Planet[] planets) 
	{
		planetsinLevel = planets;
	}

	public void SetAI(AI mynewAI)
	{
		myAI		= mynewAI;
		// Clearing drops scores left from a previous owner. With a non-null AI, the enemy unit
		// mask is rebuilt for that AI's colour.
		ratedPlanets.Clear();

		if(myAI != null)
		{
			myAI.GetHighestPriority();
			unitMask	= Utilities.GetUnitMask(mynewAI.team.teamColor, false, false);
		}
	}

	public Dictionary<Planet, int> GetPlanetPriority()
	{
		// With no AI linked, the new table is empty, so the loop does nothing and an empty table
		// is returned.
		ratedPlanets			= CreateNewRatedPlanets();

		List<Planet> planets	= new List<Planet> ( ratedPlanets.Keys );

		foreach(Planet planetToRate in planets)
		{
			if(!myAI.occupiedPlanets.Contains(planetToRate))
			{
				int rating = 0;

				// Example: a free neutral big planet 4 units away with 2 enemy units near it
				// scores -16/2 + 20 + 5 - 2 = 15.
				rating += AssignDistanceScore(GetComponent<Planet>(), planetToRate)/2;
				rating += AssignOccupyScore(planetToRate);
				rating += AssignUpgradeScore(planetToRate);
				rating += AssignUnitScore(planetToRate);
				
				ratedPlanets[planetToRate] += rating;
			}

		}

		return ratedPlanets;
	}

	private Dictionary<Planet, int> CreateNewRatedPlanets()
	{
		Dictionary<Planet, int> newDict = new Dictionary<Planet, int>();

		foreach(Planet p in planetsinLevel)
		{
			if(p != null)
			{
				if(myAI != null)
				{
					if(!myAI.occupiedPlanets.Contains(p))
					{
						newDict.Add(p, 0);
					}
				}
			}
		}

		return newDict;
	}
	
	#region SCORES
	
	private int AssignDistanceScore(Planet source, Planet planetToRate)
	{
		int rating = 0;
		
		// The squared distance is rounded to an int and negated, so nearer planets lose fewer
		// points.
		rating		= (int)Mathf.Round((planetToRate.transform.position - source.transform.position).sqrMagnitude);	
		
		return -rating;
	}
	
	/// <summary>
	/// A planet of the AI's own colour that it has not yet occupied (one it is capturing) scores 30,
	/// any other unoccupied planet 20 and an occupied one 0.
	/// </summary>
	private int AssignOccupyScore(Planet planetToRate)
	{
		int rating = 0;
		
		if(planetToRate.team.teamColor == myAI.team.teamColor && planetToRate.occupied == false)
		{
			rating = 30;
		}
		
		else if(!planetToRate.occupied)
		{
			rating = 20;
		}

		return rating;
	}
	
	private int AssignUpgradeScore(Planet planetToRate)
	{
		int rating = 0;
		
		// Only big and biggest planets add points; other sizes add 0.
		if(planetToRate.maxSize == Planet.planetSize.big)
		{
			rating = 5;
		}
		else if(planetToRate.maxSize == Planet.planetSize.biggest)
		{
			rating = 10;
		}
		
		return rating;
	}
	
	private int AssignUnitScore(Planet planetToRate)
	{
		int rating											= 0;
		
		// Each collider on unitMask within 1 unit of the target costs one point.
		Collider2D[] nrUnits			= Physics2D.OverlapCircleAll(planetToRate.transform.position, 1.0f, unitMask);
		
		rating	= -nrUnits.Length;
		
		return rating;
	}
	#endregion
}
