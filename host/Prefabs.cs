// The start (does Unity's part): the prefabs, built in code with the components, children and
// inspector values that the scripts use. Art and sounds are blank placeholders named for what they show.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the prefabs in code. Register hands each builder to Engine.Prefab under a name, and it
/// keeps three of the results in static fields that the scene builders read. The planet, soldier
/// and projectile builders attach the networking, physics and game scripts and fill their sound and
/// sprite fields. Team art is chosen by indexing TeamNames. Layer names must already be registered
/// by Program.Setup when a planet is built.
/// </summary>
static class Prefabs
{
    /// <summary>
    /// Index 0 is neutral and 1 to 4 are the teams in the same order as the soldier layers; the
    /// soldier and projectile lists skip index 0, so list index = team - 1.
    /// </summary>
    public static readonly string[] TeamNames = { "neutral", "blue", "yellow", "green", "red" };

    /// <summary>
    /// These three fields stay null until Register has run, and the dev and main menu scenes read
    /// them when they are built.
    /// </summary>
    public static GameObject LevelSlot;
    public static GameObject ExplosionPiece;
    public static GameObject PerformanceSoldier;

    public static void Register()
    {
        Engine.Prefab("Planet", BuildPlanet);
        Engine.Prefab("Soldier", BuildSoldier);
        Engine.Prefab("projectile", BuildProjectile);
        // The planet UI marker is a 40 by 40 sprite that starts with the "neutral" sprite.
        Engine.Prefab("PlanetGUI", go =>
        {
            UISprite sprite = go.AddComponent<UISprite>();
            sprite.spriteName = "neutral";
            sprite.width = 40;
            sprite.height = 40;
        });
        LevelSlot = Engine.Prefab("LevelSlot", BuildLevelSlot);
        ExplosionPiece = Engine.Prefab("ExplosionPiece", go =>
        {
            go.AddComponent<SpriteRenderer>().sprite = Build.Art("explosion");
            // A piece starts small and grows to its size (0.2 to 0.7).
            go.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        });
        PerformanceSoldier = Engine.Prefab("PerformanceSoldier", go =>
        {
            go.AddComponent<SpriteRenderer>().sprite = Build.Art("soldier-blue");
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<PerformanceTest>();
        });
    }

    static void BuildPlanet(GameObject go)
    {
        // This relies on Program.Setup having named layer 8 "Planet", which the cursor's
        // planetMask also selects.
        go.layer = LayerMask.NameToLayer("Planet");
        go.AddComponent<PhotonView>();
        go.AddComponent<CircleCollider2D>().radius = 1f;
        Planet planet = go.AddComponent<Planet>();
        go.AddComponent<PlanetCapturePriority>();
        go.AddComponent<PlanetRisk>();
        planet.deathSound = Build.Clip("planet-death");
        planet.upgradeSound = Build.Clip("planet-upgrade");
        planet.downgradeSound = Build.Clip("planet-downgrade");
        planet.occupySound = Build.Clip("planet-occupy");
        planet.damageSound = Build.Clip("planet-damage");
        planet.healSound = Build.Clip("planet-heal");

        GameObject gfx = Build.Node("Graphics", go);
        gfx.AddComponent<Animation>();
        PlanetGraphics graphics = gfx.AddComponent<PlanetGraphics>();
        // The planet and its graphics are linked both ways, so each can reach the other.
        graphics.myPlanet = planet;
        planet.planetGraphics = graphics;
        // These renderers start with no sprite, so show does not count them until a sprite is
        // assigned.
        graphics.planet = Build.WorldSprite("Planet", gfx, null);
        // The fade copy is only seen while the die animation plays; the placeholder keeps it clear.
        Build.WorldSprite("PlanetFade", gfx, null).color = new Color(1, 1, 1, 0);
        graphics.UIElement = Build.WorldSprite("Ring", gfx, null);
        graphics.dot1 = Build.WorldSprite("Dot1", gfx, null);
        graphics.dot2 = Build.WorldSprite("Dot2", gfx, null);
        graphics.dot3 = Build.WorldSprite("Dot3", gfx, null);
        // Both bars have a child named "Bar", so a lookup by path such as "HealthBar/Bar" tells
        // them apart.
        graphics.healthBar = Build.Node("HealthBar", gfx).transform;
        graphics.healthBarGfx = Build.WorldSprite("Bar", graphics.healthBar.gameObject, null);
        graphics.upgradeBar = Build.Node("UpgradeBar", gfx).transform;
        graphics.upgradeBarGfx = Build.WorldSprite("Bar", graphics.upgradeBar.gameObject, null);

        // Each team's art is built by TeamArt from the matching TeamNames index.
        graphics.neutralSprites = TeamArt(0);
        graphics.blueSprites = TeamArt(1);
        graphics.yellowSprites = TeamArt(2);
        graphics.greenSprites = TeamArt(3);
        graphics.redSprites = TeamArt(4);
    }

    static TeamSprites TeamArt(int team)
    {
        // For team 2 the name is "yellow", giving "planet-yellow", the three rings
        // "ring-normal-yellow", "ring-big-yellow" and "ring-biggest-yellow", then "dot-yellow" and
        // "healthbar-yellow".
        string color = TeamNames[team];
        TeamSprites sprites = new TeamSprites();
        sprites.planetSprite = Build.Art("planet-" + color);
        sprites.UIElements = new List<Sprite>
        {
            Build.Art("ring-normal-" + color), Build.Art("ring-big-" + color), Build.Art("ring-biggest-" + color)
        };
        sprites.Dot = Build.Art("dot-" + color);
        sprites.Healthbar = Build.Art("healthbar-" + color);
        return sprites;
    }

    static void BuildSoldier(GameObject go)
    {
        go.AddComponent<PhotonView>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = 0.15f;
        go.AddComponent<TrailRenderer>().material = new Material(new Shader("trail"));
        go.AddComponent<Animation>();
        Soldier soldier = go.AddComponent<Soldier>();
        // The soldier shows neutral art until a team sprite from soldierSprites is assigned.
        soldier.gfx = Build.WorldSprite("Gfx", go, "soldier-neutral");
        soldier.gunTop = Build.Node("GunTop", go).transform;
        soldier.gunBot = Build.Node("GunBot", go).transform;
        soldier.explosion = Build.Node("Explosion", go);
        soldier.fireRate = 1f;
        soldier.shootRange = 1;
        soldier.fireSound = Build.Clip("soldier-fire");
        soldier.deathSound = Build.Clip("soldier-death");
        // The loop adds blue, yellow, green and red, so soldierSprites[0] is blue and
        // soldierSprites[3] is red.
        for (int team = 1; team <= 4; team++)
        {
            soldier.soldierSprites.Add(Build.Art("soldier-" + TeamNames[team]));
        }
    }

    static void BuildProjectile(GameObject go)
    {
        go.AddComponent<PhotonView>();
        Projectile projectile = go.AddComponent<Projectile>();
        // The projectile's drawn sprite lives on its "Gfx" child, while the team sprites, blue
        // first, go into projectileSprites.
        Build.WorldSprite("Gfx", go, "projectile-neutral");
        for (int team = 1; team <= 4; team++)
        {
            projectile.projectileSprites.Add(Build.Art("projectile-" + TeamNames[team]));
        }
    }

    static void BuildLevelSlot(GameObject go)
    {
        UISprite frame = go.AddComponent<UISprite>();
        frame.spriteName = "level-slot";
        // The frame is 300 by 400, and UIDragScrollView lets a drag that starts on a slot move the
        // scroll view it sits in.
        frame.width = 300;
        frame.height = 400;
        go.AddComponent<UIDragScrollView>();
        LevelButton button = go.AddComponent<LevelButton>();
        button.lvlName = Build.Label("Name", go);
        button.levelImage = Build.Node("Image", go).AddComponent<UITexture>();
        button.lockSprite = Build.Sprite("Lock", go, "lock");
        button.completeSprite = Build.Sprite("Complete", go, "complete");
        // The four team sprites are handed to the LevelButton for its own use.
        button.blueSprite = Build.Art("blue");
        button.yellowSprite = Build.Art("yellow");
        button.greenSprite = Build.Art("green");
        button.redSprite = Build.Art("red");
    }
}
