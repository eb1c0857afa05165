/*
 * The two developer scenes are checked in two ways. Two tests run the built host and read what
 * each show command printed, where HostRun.Screen(output, n) gives the n-th show. The other two
 * load the scene in this process and check unit positions, colours and scales directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The developer scenes: Performance (1000 wandering units) and Explosions.
public class DevSceneTests : InProcess
{
    [Fact]
    public void PerformanceShowsAThousandUnitsThatStayOnScreen()
    {
        using HostRun host = new HostRun();
        string output = host.Run("show; wait 10; show", "Performance");
        // Both shows, 10 seconds apart, must list all 1000 blue soldiers and the units label.
        for (int n = 1; n <= 2; n++)
        {
            Assert.Contains("world: soldier-blue 1000", HostRun.Screen(output, n));
            Assert.Contains("gui: \"Units: 1000\"", HostRun.Screen(output, n));
        }
    }

    [Fact]
    public void PerformanceUnitsWanderNearTheirOwnPointOfTheSpawnGrid()
    {
        Engine.LoadScene("Performance");
        Engine.RunFrame();
        Assert.Equal(1000, UnitManager.instance.soldiers.Count);
        Engine.Run(5f);
        Transform units = GameObject.Find("ActiveUnits").transform;
        int moved = 0;
        for (int i = 0; i < units.childCount; i++)
        {
            // 51 a row: the i-th unit spawned at (i % 51, i / 51).
            float distance = Vector3.Distance(units.GetChild(i).position, new Vector3(i % 51, i / 51, 0));
            // Each unit may wander at most 1 from its grid point; unit 52, for example, stays near
            // (1, 1). At least 900 units must have moved more than 0.05 in the 5 seconds.
            Assert.InRange(distance, 0f, 1f);
            moved += distance > 0.05f ? 1 : 0;
        }
        Assert.InRange(moved, 900, 1000);
    }

    [Fact]
    public void ExplosionShowsFivePiecesGoneWithinPointSevenSeconds()
    {
        using HostRun host = new HostRun();
        // The second show, 0.7 seconds after spawning, must find no explosion pieces left.
        string output = host.Run("click spawn; show; wait 0.7; show", "Explosions");
        Assert.Contains("world: explosion (tinted) 5", HostRun.Screen(output, 1));
        Assert.Contains("world: none", HostRun.Screen(output, 2));
    }

    [Fact]
    public void ExplosionPiecesTakeTheTeamColourGrowAndFade()
    {
        Engine.LoadScene("Explosions");
        Engine.ClickGUIButton("spawn");
        Engine.RunFrame();
        GameObject[] pieces = Engine.SceneRoots().Where(go => go.name.StartsWith("ExplosionPiece")).ToArray();
        Assert.Equal(5, pieces.Length);
        // Starting sizes are taken after one frame, and growth is measured against them.
        float[] sizes = pieces.Select(piece => piece.transform.localScale.x).ToArray();
        Color blue = PlayerColors.GetColor(1);
        Engine.Run(0.38f);
        for (int i = 0; i < 5; i++)
        {
            Color color = pieces[i].GetComponent<SpriteRenderer>().color;
            // At 0.38 seconds each piece must have blue's RGB, alpha below 0.99, and a scale at
            // least 0.05 above its start but no more than 0.7.
            Assert.Equal((blue.r, blue.g, blue.b), (color.r, color.g, color.b));
            Assert.InRange(color.a, 0f, 0.99f);
            Assert.InRange(pieces[i].transform.localScale.x, sizes[i] + 0.05f, 0.7f);
        }
    }
}
