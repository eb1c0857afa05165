// The start (does Unity's part): the two developer scenes, "Performance" and "Explosions".
using UnityEngine;

static class DevScenes
{
    public static void Register()
    {
        Engine.AddScene("Performance", BuildPerformance);
        Engine.AddScene("Explosions", BuildExplosions);
    }

    static GameObject MainCamera(float size)
    {
        GameObject mainCamera = Build.Node("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0, 0, -10);
        Camera camera = mainCamera.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = size;
        return mainCamera;
    }

    static void BuildPerformance()
    {
        // Over the middle of the spawner's grid: 51 units a row from x 0 to 50, rows from y 0 up.
        MainCamera(30).transform.position = new Vector3(25, 9.5f, -10);
        Build.Node("ActiveUnits");
        Build.Node("UnitManager").AddComponent<UnitManager>();
        GameObject spawnerObject = Build.Node("Spawner");
        Spawner spawner = spawnerObject.AddComponent<Spawner>();
        spawner.soldierPrefab = Prefabs.PerformanceSoldier;
        spawnerObject.AddComponent<UnitMover>();
    }

    static void BuildExplosions()
    {
        MainCamera(5);
        ExplosionSpawner spawner = Build.Node("ExplosionSpawner").AddComponent<ExplosionSpawner>();
        spawner.team = new Teams { teamColor = Teams.TeamColors.blue };
        spawner.explosionPrefab = Prefabs.ExplosionPiece;
    }
}
