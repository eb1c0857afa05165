/*
 * Runs the match rules directly in this process instead of through the host. Each match test first
 * builds an offline Level2 match with StartMatch, then finds planets and soldiers by team colour
 * and calls Planet, AI, NetworkManager and Utilities members, checking their fields. Planets and
 * SoldierOf search the loaded scene and the ActiveUnits object, so they only work after StartMatch
 * has run the level. GameStats counters are static, so tests read them before acting and compare
 * the differences, which makes values left by earlier tests harmless.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules under a match: planet status arithmetic, AI scores, unit masks, final sounds.
public class MatchRuleTests : InProcess
{
    // An offline match on Level2 as the level select starts it, run in this process until it has begun.
    static void StartMatch()
    {
        // Replaces every entry of levelsArrayTest with a fresh Level holding new save data, so
        // each match starts from blank progress whatever an earlier test in this process saved.
        for (int i = 0; i < GameStats.levelsArrayTest.Length; i++)
        {
            GameStats.levelsArrayTest[i] = new Level { saveData = new LevelSaveData() };
        }
        // Offline mode lets CreateRoom work without a server. The inRoom check stops a second room
        // being created when an earlier test in this process already made one.
        PhotonNetwork.offlineMode = true;
        if (!PhotonNetwork.inRoom)
        {
            PhotonNetwork.CreateRoom(null, new RoomOptions { maxPlayers = 2 }, null);
        }
        // The generator is created on its own object, and SetLevel is given Level2, before the
        // Default scene is loaded.
        GameObject kept = new GameObject("_LevelGenerator");
        kept.AddComponent<AudioSource>();
        LevelGenerator generator = kept.AddComponent<LevelGenerator>();
        generator.currentLevel = new Level { levelID = 1 };
        generator.SetLevel("Level2");
        Engine.LoadScene("Default");
        // Eight seconds of game time covers the start countdown (GO! after 5.5 seconds and play
        // 2.5 seconds later), so the level's planets and soldiers exist when the test looks for
        // them.
        Engine.Run(8f);
    }

    /// <summary>
    /// Returns every Planet in the loaded scene, whatever its team.
    /// </summary>
    static Planet[] Planets() => (Planet[])Object.FindObjectsOfType(typeof(Planet));

    /// <summary>
    /// First throws if that team has no soldier under ActiveUnits, so this needs the match to have
    /// spawned units.
    /// </summary>
    static Soldier SoldierOf(Teams.TeamColors team) =>
        GameObject.Find("ActiveUnits").GetComponentsInChildren<Soldier>().First(s => s.team.teamColor == team);

    [Fact]
    public void EnemiesDrainUpgradeBeforeHealthAndAtZeroAGrownPlanetShrinksElseItDies()
    {
        StartMatch();
        Planet home = Planets().Single(p => p.team.teamColor == Teams.TeamColors.blue);
        Soldier friend = SoldierOf(Teams.TeamColors.blue), enemy = SoldierOf(Teams.TeamColors.yellow);
        int downgraded = GameStats.planetsDowngraded, destroyed = GameStats.planetsDestroyed;

        // Friendly input at full health goes into the upgrade: health stays at 50 and the upgrade
        // goes from 0 to 1. The next enemy hit removes that upgrade before touching health. Only a
        // second enemy hit lowers health to 49, and one friendly point brings it back to 50.
        home.AdjustStatus(1, friend);
        Assert.Equal((1f, 50f), (home.curUpgrade, home.curHealth));
        home.AdjustStatus(1, enemy);
        Assert.Equal((0f, 50f), (home.curUpgrade, home.curHealth));
        home.AdjustStatus(1, enemy);
        Assert.Equal(49f, home.curHealth);
        home.AdjustStatus(1, friend);
        Assert.Equal(50f, home.curHealth);

        // UpgradePlanet takes the big home planet to biggest. At 1 health an enemy hit shrinks it
        // back to big and refills health to 50, instead of destroying it.
        home.UpgradePlanet();
        Assert.Equal(Planet.planetSize.biggest, home.currentSize);
        home.curHealth = 1;
        home.AdjustStatus(1, enemy);
        Assert.Equal((Planet.planetSize.big, 50f), (home.currentSize, home.curHealth));

        // At big size the same hit leaves the planet neutral and unoccupied. Each counter rises by
        // exactly one: planetsDowngraded for the earlier shrink and planetsDestroyed for this
        // loss.
        home.curHealth = 1;
        home.AdjustStatus(1, enemy);
        Assert.Equal((Teams.TeamColors.neutral, false), (home.team.teamColor, home.occupied));
        Assert.Equal((downgraded + 1, destroyed + 1), (GameStats.planetsDowngraded, GameStats.planetsDestroyed));
    }

    [Fact]
    public void SoldiersFillingANeutralPlanetsHealthCaptureIt()
    {
        StartMatch();
        // Picks a neutral planet with no health yet. One friendly point turns it blue at 1 health,
        // but it stays unoccupied until its health is full.
        Planet neutral = Planets().First(p => p.team.teamColor == Teams.TeamColors.neutral && p.curHealth == 0);
        Soldier friend = SoldierOf(Teams.TeamColors.blue);
        neutral.AdjustStatus(1, friend);
        Assert.Equal((Teams.TeamColors.blue, 1f, false), (neutral.team.teamColor, neutral.curHealth, neutral.occupied));
        int captured = GameStats.planetsCaptured;
        // Health is set one below maxHealth, so the next friendly point fills it, occupies the
        // planet and raises planetsCaptured by one.
        neutral.curHealth = neutral.maxHealth - 1;
        neutral.AdjustStatus(1, friend);
        Assert.True(neutral.occupied);
        Assert.Equal(captured + 1, GameStats.planetsCaptured);
    }

    [Fact]
    public void TheAIRatesAPlanetItIsCapturingAboveANeutralOneAndRisesRiskWithNearEnemies()
    {
        StartMatch();
        // Single fails unless the AI owns exactly one planet at this point, its start planet.
        AI ai = GameManager.instance.AIList[0];
        Planet aiPlanet = ai.occupiedPlanets.Single();
        Planet target = Planets().First(p => !p.occupied && p.team.teamColor == Teams.TeamColors.neutral);
        PlanetCapturePriority priority = aiPlanet.GetComponent<PlanetCapturePriority>();

        // Scoring the same target before and after recolouring it to the AI's team isolates the
        // bonus: a planet in the AI's own colour scores exactly 10 above the neutral score.
        int neutralScore = priority.GetPlanetPriority()[target];
        target.team.teamColor = ai.team.teamColor;
        Assert.Equal(neutralScore + 10, priority.GetPlanetPriority()[target]);

        // The player's planet at (-4,-1) lies 68 squared units from the AI's at (4,1), which may grow big (5).
        Assert.Equal(-68 + 5, aiPlanet.GetComponent<PlanetRisk>().CalculateRisk());
    }

    [Fact]
    public void ASoldierSentOnFromWhereItHoveredHoversAtItsNewDestination()
    {
        StartMatch();
        Soldier soldier = SoldierOf(Teams.TeamColors.blue);
        Engine.Run(8f);
        // The order goes through NetworkManager as a bulk order for one soldier ID. destination is
        // read after the call, so the test compares against the point the order stored.
        NetworkManager.instance.SendSoldierInBulk((int)Soldier.orders.goToPos, new[] { soldier.soldierID }, new Vector3(-4, -3, 0));
        Vector3 destination = soldier.destination;
        Engine.Run(30f);
        // After 30 more seconds the soldier must be within 0.2 units of that point, hovering at
        // the new destination.
        Assert.InRange(Vector3.Distance(soldier.transform.position, destination), 0f, 0.2f);
    }

    [Fact]
    public void UnitMasksGiveTheOwnLayerOrTheOtherTeamsLayers()
    {
        // The expected values are the masks the code returns for these argument combinations. With
        // false as the second argument, green's mask sets three bits. For neutral every bit is
        // set, which is the int -1.
        Assert.Equal(9, Utilities.GetUnitMask(Teams.TeamColors.blue).value);
        Assert.Equal(1 << 10, Utilities.GetUnitMask(Teams.TeamColors.yellow, true, true).value);
        Assert.Equal((1 << 9) | (1 << 10) | (1 << 12), Utilities.GetUnitMask(Teams.TeamColors.green, false).value);
        Assert.Equal(-1, Utilities.GetUnitMask(Teams.TeamColors.neutral, false).value);
    }

    [Fact]
    public void TheFinalSoundBlocksLaterOnes()
    {
        // Built on a bare GameObject, so no match is needed. The win clip is played with both
        // trailing flags set, unlike the later PlaySound call.
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.PlaySound(new AudioClip("win"), true, false, 1f, true);
        audio.PlaySound(new AudioClip("later"), true);
        audio.PlayOneInstance(new AudioClip("heal"), 1f, audio.GetComponent<AudioSource>());
        // Only win may still be sounding afterwards: neither the later PlaySound nor
        // PlayOneInstance starts its clip.
        Assert.Equal(new[] { "win" }, Engine.Sounding());
    }
}
