/*
 * Runs the behaviour of an AI-held planet: it keeps a risk and a defence figure and periodically
 * orders nearby friendly soldiers. SetAI sets masks for friendly and enemy units, then starts a
 * coroutine and repeats CalcRisk once per second. Every 3 seconds the coroutine sends troops to
 * repair this planet. When the planet is safe enough, or the controller is at its soldier cap, it
 * randomly upgrades, reinforces the riskiest AI planet or attacks the AI's top capture target.
 * Orders go to the friendly soldiers within 1 unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlanetRisk : MonoBehaviour 
{
	private AI myAI;
	public LayerMask friendlyUnitMask;
	public LayerMask enemyUnitMask;

	public int risk;
	public int defence;

	public int minRisk;

	private Planet[] planetsInLevel;

	private Planet myPlanet;

	public void SetPlanets(Planet[] planets) 
	{
		planetsInLevel						= planets;
	}

	public void SetAI(AI mynewAI)
	{

		// With a null AI the masks keep their old values, and the null myAI ends the coroutine and
		// makes CalcRisk do nothing.
		if(mynewAI != null)
		{
			friendlyUnitMask			= Utilities.GetUnitMask(mynewAI.team.teamColor, true, true);
			enemyUnitMask				= Utilities.GetUnitMask(mynewAI.team.teamColor, false, false);
		}
		
		myPlanet							= GetComponent<Planet>();
		
		myAI								= mynewAI;
		StartCoroutine(UnitPriority());
		InvokeRepeating("CalcRisk", 0.0f, 1.0f);
	}

	private void CalcRisk()
	{
		if(myAI != null)
		{
			risk			= CalculateRisk();
		}
	}

	private IEnumerator UnitPriority()
	{
		while(myAI != null)
		{

			// A damaged planet pulls nearby friendly units in once defence is above 10.
			if(myPlanet.curHealth < myPlanet.maxHealth && defence > 10)
			{
				GiveOrder(myPlanet);
			}

			// && binds tighter than ||, so the branch runs when risk minus defence is below
			// minRisk with defence above 20, or when the soldier count equals the maximum.
			if( (risk - defence) < minRisk  && defence > 20 || myPlanet.controller.soldierAmount == myPlanet.controller.maxSoldierAmount)
			{
				// The split is about 30% upgrade, 30% reinforce and 40% attack. Once upgrading is
				// done, values below 0.3 also go to reinforcement, giving about 60%.
				float random		= Random.value;

				if(random < 0.3f && !myPlanet.isDoneUpgrading)
				{

					UpgradePlanet();
				}
				else if(random < 0.6f)
				{
					GoToHighestRiskPlanet();
				}
				else
				{


					GiveOrder(myAI.GetHighestPriority());	
				}

			}
			yield return new WaitForSeconds(3.0f);
		}
	}

	/// <summary>
	/// Upgrading is done by sending nearby units into this same planet.
	/// </summary>
	private void UpgradePlanet()
	{
		GiveOrder(myPlanet);
	}

	private void GoToHighestRiskPlanet()
	{
		float maxRisk		= float.NegativeInfinity;
		Planet riskyPlanet	= null;

		if(myAI.occupiedPlanets.Count > 0)
		{
			foreach(Planet p in myAI.occupiedPlanets)
			{
				if(p.GetComponent<PlanetRisk>().risk > maxRisk)
				{
					maxRisk = p.GetComponent<PlanetRisk>().risk;
					riskyPlanet = p;
				}
			}

			// Ties go to the first planet in the list because the comparison is strict. If the
			// riskiest planet is this one, the null target means no order is given.
			if(riskyPlanet == myPlanet)
			{
				riskyPlanet			= null;
			}

			GiveOrder(riskyPlanet);
		}

	}

	private void GiveOrder(Planet p)
	{

		if(p != null)
		{
			foreach(Soldier s in GetFriendlyUnitsAroundMe())
			{
				if(s != null)
				{
					s.EnterPlanet(p);
				}
			}
		}
	}

	public void RecapturePlanet()
	{
		GiveOrder(myPlanet);
	}

	private Soldier[] GetFriendlyUnitsAroundMe()
	{
		// Entries are null for colliders that have no Soldier component, and GiveOrder skips
		// those.
		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 1.0f, friendlyUnitMask);
		Soldier[] soldiers		= new Soldier[colliders.Length];

		for(int i=0; i<colliders.Length; i++)
		{
			Soldier s = colliders[i].GetComponent<Soldier>();
			soldiers[i] = s;
		}

		return soldiers;
	}

	/// <summary>
	/// Resets and recomputes defence as a side effect. The returned risk is the distance term plus
	/// the upgrade term.
	/// </summary>
	public int CalculateRisk()
	{
		int rating = 0;

		defence					= 0;

		defence += AssignUnitDefence();

		rating += AssignDistanceRisk();
		rating += AssignUpgradeRisk();

		return rating;
	}

	private int AssignUnitDefence()
	{
		int rating = 0;

		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 1.0f, enemyUnitMask);
		// Each enemy unit within 1 unit subtracts one and each friendly unit adds one; e.g. 3
		// friendly and 5 enemy units give -2.
		rating -= colliders.Length;

		Collider2D[] colliders2 = Physics2D.OverlapCircleAll(transform.position, 1.0f, friendlyUnitMask);
		rating += colliders2.Length;

		return rating;
	}

	private int AssignDistanceRisk()
	{
		int rating = 0;
		int n = 0;
		// Averages the rounded squared distance to occupied planets of other colours and negates
		// it, so closer planets mean higher risk. For example, 4 and 16 give -10. With none, the
		// result is 0.
		foreach(Planet p in planetsInLevel)
		{
			if(p.team.teamColor != myAI.team.teamColor && p.occupied)
			{
				rating		+= (int)Mathf.Round((transform.position - p.transform.position).sqrMagnitude);	
				n++;
			}	
		}

		if(n>0)
		{
			return -(rating/n);
		}
		else
		{
			return rating;
		}

	}

	private int AssignUpgradeRisk()
	{
		int rating = 0;

		// big adds 5 and biggest adds 10, the same values as the capture-priority upgrade score.
		if(GetComponent<Planet>().maxSize == Planet.planetSize.big)
		{
			rating = 5;
		}
		else if(GetComponent<Planet>().maxSize == Planet.planetSize.biggest)
		{
			rating = 10;
		}

		return rating;
	}
}
