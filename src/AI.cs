/*
 * Keeps the list of planets held by an AI-controlled team and picks a target by summing the
 * capture scores that each held planet reports. SetPlanet adds a planet only when its team colour
 * matches the AI's and hands this AI to the planet's PlanetCapturePriority and PlanetRisk
 * components. RemoveMyPlanets drops a matching planet and hands those components null.
 * GetHighestPriority merges the per-planet score tables and returns a top-scoring planet.
 */
using UnityEngine;
using System.Collections.Generic;

public class AI : Controller 
{
	public List<Planet> occupiedPlanets				= new List<Planet>();

	public override void SetTeam(int teamNumber) 
	{
		base.SetTeam(teamNumber);
		isAI	= true;
	}

	public void SetPlanet(Planet p)
	{
		if(p.team.teamColor == this.team.teamColor)
		{
			occupiedPlanets.Add(p);
			p.GetComponent<PlanetCapturePriority>().SetAI(this);
			p.GetComponent<PlanetRisk>().SetAI(this);
		}
	}

	public void RemoveMyPlanets(Planet p)
	{
		if(p.team.teamColor == this.team.teamColor)
		{
			occupiedPlanets.Remove(p);
			p.GetComponent<PlanetCapturePriority>().SetAI(null);
			p.GetComponent<PlanetRisk>().SetAI(null);
		}
	}

	public Planet GetHighestPriority()
	{
		Dictionary<Planet, int> planetsPriority = new Dictionary<Planet, int>();

		foreach(Planet planet in occupiedPlanets)
		{
			Dictionary<Planet, int> priority = planet.GetComponent<PlanetCapturePriority>().GetPlanetPriority();

			foreach(Planet p in priority.Keys)
			{
				if(!planetsPriority.ContainsKey(p))
				{
					planetsPriority.Add(p, 0);
				}
				// A planet rated by several held planets gets the sum of their scores, e.g. 12 and
				// -4 give 8.
				planetsPriority[p] += priority[p];
			}
		}

		return SortPlanets(planetsPriority);
	}

	private Planet SortPlanets(Dictionary<Planet, int> dict)
	{
		List<int> scores = new List<int>(dict.Values);
		scores.Sort();

		// Ties go to whichever maximum-score entry the dictionary enumerates first. An empty table
		// skips the loop and returns null.
		foreach(KeyValuePair<Planet, int> kvp in dict)
		{
			int maxValue = scores[scores.Count-1];
			if(maxValue.Equals( kvp.Value))
			{
				return kvp.Key;
			}
		}

		return null;
	}
}
