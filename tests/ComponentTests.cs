/*
 * Single game components are tested inside this process, on the fresh engine that InProcess sets
 * up for each test. Each test builds only the objects it needs, drives frames with Engine.RunFrame
 * or Engine.Run, and then reads the component's fields or the objects it changed. Helpers build a
 * main camera tagged MainCamera, a networked unit carrying SyncMovement, and a soldier on a given
 * layer and team. Private members are reached by reflection wherever the test itself makes the
 * call that Photon's network layer would make.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Teams.TeamColors;

// The components that no scene uses, each through its own code.
public class ComponentTests : InProcess
{
    static Camera MainCamera() => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

    /// <summary>
    /// The owner gets PhotonNetwork.player.ID and the copy gets 99, so ownerId alone decides which
    /// unit writes and which reads.
    /// </summary>
    static Transform Synced(int ownerId)
    {
        GameObject go = new GameObject("Unit");
        go.AddComponent<PhotonView>().ownerId = ownerId;
        go.AddComponent<SyncMovement>();
        return go.transform;
    }

    /// <summary>
    /// OnPhotonSerializeView is not public, so it is invoked by reflection, with null passed for
    /// the message info.
    /// </summary>
    static void Serialize(Transform unit, PhotonStream stream) =>
        typeof(SyncMovement).GetMethod("OnPhotonSerializeView", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(unit.GetComponent<SyncMovement>(), new object[] { stream, null });

    [Fact]
    public void SyncMovementOwnerWritesItsPoseAndAnotherPlayersCopyMovesTowardIt()
    {
        Transform owner = Synced(PhotonNetwork.player.ID), remote = Synced(99);
        // A first frame lets both components run their start-up before any pose is sent.
        Engine.RunFrame();
        owner.position = new Vector3(3, 4, 0);
        owner.rotation = Quaternion.Euler(0, 0, 90);
        PhotonStream written = new PhotonStream(true);
        Serialize(owner, written);
        // The remote copy reads exactly the bytes the owner wrote.
        Serialize(remote, new PhotonStream(false, written.ToArray()));
        Engine.RunFrame();
        // After one frame the copy must be on its way but not yet there: the target (3, 4, 0) has
        // magnitude 5, so the range 0.1 to 4.9 rules out both standing still and an instant jump.
        Assert.InRange(remote.position.magnitude, 0.1f, 4.9f);
        Engine.Run(2f);
        Assert.True(Vector3.Distance(remote.position, new Vector3(3, 4, 0)) < 0.01f);
        Assert.InRange(remote.eulerAngles.z, 89f, 91f);
        // Sending the pose must not move the owner itself.
        Assert.Equal(new Vector3(3, 4, 0), owner.position);
    }

    static Soldier SoldierAt(float x, Teams.TeamColors color, int layer)
    {
        GameObject go = new GameObject("Soldier");
        go.layer = layer;
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<CircleCollider2D>().radius = 0.15f;
        Soldier soldier = go.AddComponent<Soldier>();
        soldier.team.teamColor = color;
        return soldier;
    }

    [Fact]
    public void GetEnemyInRangeSkipsFriendsAndEnemiesOutOfRange()
    {
        // The mask covers layers 9 and 12, which hold the blue and red soldiers. The blue friend
        // at 0.2 is nearest but must be skipped, and the red one at 1.5 is too far, so only the
        // red soldier added at 0.5 may be returned.
        SoldierCombat combat = SoldierAt(0, blue, 9).gameObject.AddComponent<SoldierCombat>();
        combat.unitMask = (1 << 9) | (1 << 12);
        SoldierAt(0.2f, blue, 9);
        SoldierAt(1.5f, red, 12);
        Assert.Null(combat.GetEnemyInRange());
        Soldier near = SoldierAt(0.5f, red, 12);
        Assert.Same(near.transform, combat.GetEnemyInRange());
    }

    [Fact]
    public void ASelectedGreenSoldierIsTintedGreen()
    {
        Soldier soldier = SoldierAt(0, green, 11);
        soldier.gfx = soldier.gameObject.AddComponent<SpriteRenderer>();
        soldier.IsSelected();
        Color color = soldier.gfx.color;
        Assert.True(color.g > color.r && color.g > color.b, color.ToString());
    }

    [Fact]
    public void ParticleDepthGivesTheRendererItsOwnMaterialWithTheRenderQueue()
    {
        GameObject go = new GameObject("Particles");
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        Material shared = renderer.sharedMaterial = new Material(new Shader("particles"));
        // The queue of 3100 must land on a new material while the shared one stays at 2000, so
        // other users of the shared material keep their order.
        go.AddComponent<ParticleDepth>().renderQueue = 3100;
        Engine.RunFrame();
        Assert.NotSame(shared, renderer.sharedMaterial);
        Assert.Equal(3100, renderer.sharedMaterial.renderQueue);
        Assert.Equal(2000, shared.renderQueue);
    }

    [Fact]
    public void GetColorTintsTheSpriteInTheTeamsColour()
    {
        GameObject go = new GameObject("Badge");
        UISprite sprite = go.AddComponent<UISprite>();
        // The test expects red to map to player colour index 4.
        go.AddComponent<GetColor>().team.teamColor = red;
        Engine.RunFrame();
        Assert.Equal(PlayerColors.GetColor(4), sprite.color);
    }

    [Fact]
    public void CameraSetupKeepsTheWidthOn2By3AndNarrowerScreens()
    {
        Camera camera = MainCamera();
        // Height stays 960 throughout. At 640 wide (2:3) the size is 480; at 540 wide it is 480 ×
        // 640 / 540 ≈ 568.9. Both keep the visible width, 2 × size × width / height, at 640.
        foreach ((int width, float size) in new[] { (640, 480f), (540, 568.9f) })
        {
            Engine.SetScreen(width, 960);
            // A new CameraSetup is added on each pass, so the size is computed after the new
            // SetScreen.
            new GameObject("Setup").AddComponent<CameraSetup>();
            Engine.RunFrame();
            Assert.Equal(size, camera.orthographicSize, 0.1f);
        }
    }

    // Two fingers, each moved by its delta, held for two frames.
    static void Pinch(float x0, float dx0, float x1, float dx1)
    {
        Engine.SetTouches(new Touch { position = new Vector2(x0, 320), deltaPosition = new Vector2(dx0, 0) },
            new Touch { position = new Vector2(x1, 320), deltaPosition = new Vector2(dx1, 0) });
        Engine.Run(0.04f);
    }

    [Fact]
    public void PinchZoomOnceEnabledZoomsWithinRangeAndCompletesTheTutorialZoomStep()
    {
        Camera camera = MainCamera();
        GameObject level = new GameObject("Level");
        // The singletons sit on an inactive object and are wired by hand through their instance
        // fields. The tutorial starts on its zoom-only step, at currentZoom 12 and level 0.
        level.SetActive(false);
        Cursor.instance = level.AddComponent<Cursor>();
        Cursor.instance.allowControls = true;
        Tutorial tutorial = Tutorial.instance = level.AddComponent<Tutorial>();
        tutorial.zoomControlOnly = true;
        tutorial.tutorialEventLabel = level.AddComponent<UILabel>();
        RTSCamera.instance = level.AddComponent<RTSCamera>();
        RTSCamera.instance.currentZoom = 12f;
        LevelGenerator.instance = level.AddComponent<LevelGenerator>();
        LevelGenerator.instance.currentLevel.levelID = 0;
        PinchZoom pinch = new GameObject("Pinch").AddComponent<PinchZoom>();
        Engine.RunFrame();
        // PinchZoom is switched on explicitly after the first frame, and the test expects it to
        // react to the pinches from here on.
        pinch.enabled = true;
        // Fingers at 400 and 560 move apart by 50 each, zooming in to size 10 while the tutorial
        // stays on its zoom step. Fingers at 450 and 510 then close by 50 each, zooming back out
        // to 12, and only that moves the tutorial on to panControlOnly.
        Pinch(400, -50, 560, 50);
        Assert.Equal(10f, camera.orthographicSize);
        Assert.True(tutorial.zoomControlOnly);
        Pinch(450, 50, 510, -50);
        Assert.Equal(12f, camera.orthographicSize);
        Assert.True(tutorial.panControlOnly);
    }

    /// <summary>
    /// Flattens a level into one line of players, distance and each planet's five fields, so any
    /// field lost on load shows up as a text difference.
    /// </summary>
    static string Planets(PlanetContainer level) => level.requiredPlayers + " " + level.maxDist + ": "
        + string.Join("; ", level.Planets.Select(p => $"{p.posX} {p.posY} {p.teamColor} {p.startSize} {p.maxSize}"));

    [Fact]
    public void PlanetContainerLoadsWhatItSavedAndRefusesADtd()
    {
        // The second planet sets only posX, so fields left at their defaults must round-trip too.
        PlanetContainer level = new PlanetContainer { requiredPlayers = 3, maxDist = 8.5f, Planets = new List<PlanetData>
            { new PlanetData { posX = -3.5f, posY = 2, teamColor = 1, startSize = 1, maxSize = 2 }, new PlanetData { posX = 4 } } };
        // The level goes through a real temporary file, which is deleted once its text has been
        // read.
        string path = Path.GetTempFileName();
        level.Save(path);
        string text = File.ReadAllText(path);
        File.Delete(path);
        Assert.Equal(Planets(level), Planets(PlanetContainer.Load(new TextAsset("level", text))));
        Assert.Equal(Planets(level), Planets(PlanetContainer.LoadFromText(text)));
        // A DOCTYPE with an internal entity is put before the root element. Both loaders must
        // refuse it, and the message naming DTD arrives as the inner exception.
        string dtd = text.Replace("<PlanetCollection", "<!DOCTYPE PlanetCollection [<!ENTITY n \"3\">]><PlanetCollection");
        Assert.Contains("DTD", Assert.ThrowsAny<Exception>(() => PlanetContainer.LoadFromText(dtd)).InnerException.Message);
        Assert.Contains("DTD", Assert.ThrowsAny<Exception>(() => PlanetContainer.Load(new TextAsset("dtd", dtd))).InnerException.Message);
    }
}
