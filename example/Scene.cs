/*
 * Builds the whole scene in code for a fresh run. Load first resets the engine and the scripts'
 * static state. It then makes template objects under one inactive root, the Game with its zones,
 * the hint and tile-info UI, the camera rig and the background. Tile, World, SpecialWorld,
 * PlayerWorld and Orbiter build the templates, and all worlds share one tile template. Nothing
 * starts until the host runs a frame, and several names given here are looked up by Program.Show.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects and prefabs that the game's scene holds, with blank art: each model
/// is a GameObject with a Renderer, each sprite a blank Sprite.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Root of every template. It is inactive, so Engine.Step skips Start and Update on all its
    /// descendants. A clone keeps each object's own activeSelf, so it runs once it is placed
    /// outside this root.
    /// </summary>
    public static GameObject prefabs;

    /// <summary>
    /// Ends any running scene, seeds Random, clears the scripts' static state as a fresh start of
    /// the program would, and builds the scene. The first frame has not run yet.
    /// </summary>
    public static void Load(int seed)
    {
        // Reset comes first, so objects from an earlier Load are marked destroyed and time, input
        // and the quit flag start from zero.
        Engine.Reset();
        // Seeded before anything is built, so the same seed gives Random the same sequence from
        // here on.
        Random.InitState(seed);
        // Static lists and flags outlive a scene, so they are set back here as a new process would
        // have them.
        Game.stars.Clear();
        Game.gods.Clear();
        Game.lifeContainingTiles.Clear();
        Sun.gettable = Sun.Orbiter.none;
        HideLife.unhide = false;
        // The field is private and static, so it is reached by reflection and set with no
        // instance.
        typeof(MouseDragAndAttach).GetField("OnFailedConnect", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

        prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        // One tile template, shared by the ordinary, special and player worlds.
        var tile = Tile();
        var world = World("world", tile);
        // A second, separate tile built the same way and then given fixed toxic values. It is the
        // ordinary world's only special tile, with a 0.05 spawn chance.
        var toxic = Tile().GetComponent<Tile>();
        toxic.name = "toxic tile";
        toxic.toxic = true;
        toxic.height = 0.2f;
        toxic.temperature = -0.75f;
        toxic.humidity = 1;
        world.GetComponent<World>().specialTiles = new[] { new SpecialWeight { prefab = toxic.gameObject, weight = 1 } };
        world.GetComponent<World>().specialTileSpawnChance = 0.05f;
        var sun = Orbiter("sun", Sun.Orbiter.sun);
        sun.AddComponent<Warm>().tmpPerSecTimesDistance = 0.05f;
        var god = Orbiter("god", Sun.Orbiter.god);

        // Four tiles whose spawn data forces height, abundance, temperature and humidity. Height
        // is forced but not set here, so it keeps the value TileSpawnData starts with.
        var life = SpecialWorld("life world", tile, new[] { new Int2(0, 0), new Int2(1, 0), new Int2(0, 1), new Int2(1, -1) });
        foreach (var spawn in life.GetComponent<CustomWorldInit>().tileSpawnData)
        {
            spawn.forceHeight = spawn.forceAbundance = spawn.forceTemperature = spawn.forceHumidity = true;
            spawn.abundance = 0.5f;
            spawn.temperature = 0.1f;
            spawn.humidity = 1;
        }
        var totem = SpecialWorld("heat totem", tile, new[] { new Int2(0, 0) });
        var heat = totem.GetComponent<CustomWorldInit>().tileSpawnData[0];
        // The single tile's temperature is forced to 0.3 and marked constant.
        heat.forceTemperature = heat.constantTemp = true;
        heat.temperature = 0.3f;
        var water = SpecialWorld("water world", tile, new[] { new Int2(0, 0) });
        var spring = water.GetComponent<CustomWorldInit>().tileSpawnData[0];
        spring.forceHeight = spring.forceHumidity = true;
        spring.height = 1;
        spring.humidity = 3;
        // The three weights add up to 1: 0.4 + 0.35 + 0.25.
        var specials = new[]
        {
            new SpecialWeight { prefab = life, weight = 0.4f },
            new SpecialWeight { prefab = totem, weight = 0.35f },
            new SpecialWeight { prefab = water, weight = 0.25f },
        };

        var game = new GameObject("Game").AddComponent<Game>();
        game.playerWorldPrefab = PlayerWorld(tile);
        game.worldPrefab = world;
        // Three zones of growing radius (12, 24, 36), with more allowed tiles and larger worlds
        // outward. The first zone forces the sun, the second the god, and the third nothing,
        // through an empty params array.
        game.zones = new[]
        {
            Zone(12, 12, 2, 5, 0.5f, specials, 0.35f, sun),
            Zone(24, 30, 3, 7, 0.4f, specials, 0.3f, god),
            Zone(36, 80, 4, 9, 0.4f, specials, 0.3f),
        };
        game.gridSpacing = 4;
        game.multiverseRadius = 9;

        var canvas = new GameObject("canvas").transform;
        // Hints, its labels and the end screen hang under one canvas; the music source sits at the
        // root because its parent is null.
        var hints = Child("Hints", canvas).AddComponent<Hints>();
        hints.textField = Label("hint", canvas, "");
        hints.errorField = Label("error", canvas, "");
        hints.maxErrors = 3;
        hints.errorDisplayTime = 3;
        hints.activeColor = new Color(1, 0.9f, 0.6f);
        hints.audioSource = Child("music", null).AddComponent<AudioSource>();
        hints.endscreen = Child("end screen", canvas);
        // The end screen starts inactive, so FadeIn on it gets no Start or Update until something
        // activates it, and Show reports it only while it is active.
        hints.endscreen.SetActive(false);
        var fadeIn = hints.endscreen.AddComponent<FadeIn>();
        fadeIn.image = hints.endscreen.AddComponent<Image>();
        fadeIn.wereWorld = Label("we're world", hints.endscreen.transform, "We're World.");
        fadeIn.thanksForPlaying = Label("thanks", hints.endscreen.transform, "Thanks for playing.");
        // FadeIn and Hints share one AudioSource, so the volume Show prints belongs to the music
        // Hints holds.
        fadeIn.music = hints.audioSource;

        var tileInfo = Child("Tile Info", canvas).AddComponent<TileInfo>();
        // Named "tile panel" because Show finds it by that name and reads TileInfo from its
        // parent.
        tileInfo.panel = Child("tile panel", tileInfo.transform);
        tileInfo.nameDisplay = Label("name", tileInfo.panel.transform, "");
        tileInfo.temperatureDisplay = Label("temperature", tileInfo.panel.transform, "");
        tileInfo.humidityDisplay = Label("humidity", tileInfo.panel.transform, "");
        tileInfo.lifeDisplay = Label("life", tileInfo.panel.transform, "");
        tileInfo.humidityText = new[] { "Arid.", "Dry.", "Moist.", "Ocean." };
        tileInfo.worldInfo = Child("world info", tileInfo.panel.transform).AddComponent<WorldInfo>();
        tileInfo.worldInfo.text = tileInfo.worldInfo.gameObject.AddComponent<Text>();

        // Rig, pivot, hinge and camera nest in that order. Chase moves the rig, RotateCamera turns
        // the hinge (pitched 45 degrees to start), and the camera sits 14 units back along the
        // hinge's local -z.
        var rig = new GameObject("camera rig").AddComponent<Chase>();
        rig.turnSpeed = 90;
        var hinge = Child("hinge", Child("pivot", rig.transform).transform).AddComponent<RotateCamera>();
        hinge.minVert = 10;
        hinge.transform.localRotation = Quaternion.Euler(45, 0, 0);
        var camera = Child("camera", hinge.transform);
        // Camera.main finds the camera by this tag; Program uses it both to aim the mouse and in
        // Show.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<Zoom>();
        camera.transform.localPosition = new Vector3(0, 0, -14);

        var background = new GameObject("background").AddComponent<GenerateBackground>();
        background.minRadius = 60;
        background.maxRadius = 90;
        background.minSize = 1;
        background.maxSize = 4;
        background.minItems = 20;
        background.maxItems = 40;
        background.sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
    }

    private static GameObject Child(string name, Transform parent)
    {
        // With a null parent the object stays at the root.
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    private static Renderer Model(string name, Transform parent)
    {
        // A bare Renderer stands in for each model's mesh.
        return Child(name, parent).AddComponent<Renderer>();
    }

    private static Text Label(string name, Transform parent, string text)
    {
        var label = Child(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The tile model: ground, a collider that passes clicks on, life, ice and water.
    /// </summary>
    private static GameObject Tile()
    {
        // Each call builds a fresh tile with its own life, hut and city templates, all under the
        // prefabs root.
        var tile = Child("tile", prefabs.transform).AddComponent<Tile>();
        tile.temperatureChangePerSec = 2;
        tile.coolingPerSecPerHeight = 0.03f;
        tile.temperatureRange = new Vector2(-0.375f, 0.375f);
        tile.humidityRange = new Vector2(1, 2);
        tile.abundanceGrowthPerSec = 0.1f;
        tile.abundanceShrinkPerSec = 0.05f;
        tile.minAbundanceForMigration = 0.5f;
        tile.migratedAbundancePerSec = 0.2f;
        tile.prefixes = new[] { "Ka", "Mo", "Ta", "Ri", "Un" };
        tile.middles = new[] { "ra", "lo", "ven", "mi", "" };
        tile.suffixes = new[] { "th", "ia", "os", "und", "ar" };
        tile.groundObj = Model("ground", tile.transform).gameObject;
        var collider = Child("collider", tile.transform);
        // The click collider is a child object, so the raycast hits the child, and PassMouseClick
        // there receives the mouse messages.
        collider.AddComponent<SphereCollider>().radius = 0.43f;
        collider.AddComponent<PassMouseClick>();

        tile.lifeObj = Child("life", tile.transform);
        var lifeView = tile.lifeObj.AddComponent<LifeView>();
        lifeView.dumbPrefab = Sprout("primordial life");
        lifeView.feralPrefab = Sprout("feral life");
        lifeView.primitivePrefab = Sprout("primitive life");
        lifeView.advancedPrefab = Sprout("advanced life");
        // The hut and city templates keep names starting with "hut" and "city"; Show uses those
        // prefixes to tell them from life units.
        lifeView.hutPrefab = Model("hut", prefabs.transform).gameObject;
        lifeView.cityPrefab = Model("city", prefabs.transform).gameObject;
        tile.lifeObj.AddComponent<HideLife>();

        var ice = Model("ice", tile.transform).gameObject.AddComponent<IceCover>();
        ice.tile = tile;
        // mr is the renderer Show checks to report ice.
        ice.mr = ice.GetComponent<Renderer>();
        var water = Model("water", tile.transform).gameObject.AddComponent<WaterLevel>();
        water.tile = tile;
        water.heightPerHumidity = new[] { -0.1f, 0, 0.05f, 0.1f };
        // Each shown part gets its own ActivateIfPlayer: the life view, the ice and the water, all
        // tied to the same tile.
        foreach (Behaviour shown in new Behaviour[] { lifeView, ice, water })
        {
            var activate = tile.gameObject.AddComponent<ActivateIfPlayer>();
            activate.tile = tile;
            activate.component = shown;
        }
        return tile.gameObject;
    }

    private static GameObject Sprout(string name)
    {
        var sprout = Model(name, prefabs.transform).gameObject.AddComponent<Sprout>();
        sprout.animLength = 1;
        sprout.finalSize = new Vector3(0.1f, 0.1f, 0.1f);
        return sprout.gameObject;
    }

    private static GameObject World(string name, GameObject tile)
    {
        // Ordinary worlds get FollowGravity, switched off, and MouseDragAndAttach; the player
        // world is built separately without either.
        var world = Child(name, prefabs.transform).AddComponent<World>();
        world.tilePrefab = tile;
        var gravity = world.gameObject.AddComponent<FollowGravity>();
        gravity.enabled = false;
        gravity.acceleration = 2;
        gravity.snapRange = 0.5f;
        gravity.ourWorld = world;
        world.gameObject.AddComponent<MouseDragAndAttach>();
        return world.gameObject;
    }

    private static GameObject SpecialWorld(string name, GameObject tile, Int2[] coordinates)
    {
        var world = World(name, tile);
        var init = world.AddComponent<CustomWorldInit>();
        // Every spawn entry uses the shared tile template; only the coordinates differ, one entry
        // per coordinate given.
        init.world = world.GetComponent<World>();
        init.tileSpawnData = new CustomWorldInit.TileSpawnData[coordinates.Length];
        for (int i = 0; i < coordinates.Length; i++)
        {
            init.tileSpawnData[i] = new CustomWorldInit.TileSpawnData { prefab = tile, coordinates = coordinates[i] };
        }
        return world;
    }

    /// <summary>
    /// The player's world: movement, gravity with its ring, the arrow, and the turtle beneath.
    /// </summary>
    private static GameObject PlayerWorld(GameObject tile)
    {
        var world = Child("player world", prefabs.transform).AddComponent<World>();
        world.tilePrefab = tile;
        var movement = world.gameObject.AddComponent<Movement>();
        movement.movementSpeed = 3;
        movement.strafeSpeed = 2;
        movement.turnSpeed = 90;
        var gravity = world.gameObject.AddComponent<Gravity>();
        gravity.reach = 4;
        gravity.ourWorld = world;
        // The ring starts inactive, and Show prints "ring shown" once it is active.
        gravity.UIring = Model("ring", world.transform).gameObject;
        gravity.UIring.SetActive(false);

        var arrow = Child("arrow", world.transform).AddComponent<PointAtTarget>();
        arrow.maxArrowDistanceFromPlayer = 3;
        arrow.minArrowDistanceFromTarget = 1;
        // Show reads mr.enabled to decide whether to print the arrow's direction.
        arrow.mr = Model("arrow head", arrow.transform);
        arrow.arrowTransform = arrow.mr.transform;
        var reach = Model("reach", world.transform);
        reach.gameObject.AddComponent<ShowOnMouseDown>().mr = reach;
        // The turtle sits 2 units below the player world's centre, and Show finds it by name.
        Model("turtle", world.transform).transform.localPosition = new Vector3(0, -2, 0);
        return world.gameObject;
    }

    private static GameObject Orbiter(string name, Sun.Orbiter orbiter)
    {
        var model = Model(name, prefabs.transform).gameObject;
        model.transform.localPosition = new Vector3(0, 1, 0);
        // God is stored where a Sun is expected, so both kinds carry orbiter and collider.
        var body = orbiter == Sun.Orbiter.god ? model.AddComponent<God>() : model.AddComponent<Sun>();
        body.orbiter = orbiter;
        body.collider = model.AddComponent<SphereCollider>();
        // Only the god's collider starts enabled; Show marks a body "can be taken" while its
        // collider is on.
        body.collider.enabled = orbiter == Sun.Orbiter.god;
        return model;
    }

    private static ZoneData Zone(int radius, int allowedTiles, int minWorldSize, int maxWorldSize, float worldFrequency,
        SpecialWeight[] specials, float specialWorldFrequency, params GameObject[] forcedEvents)
    {
        // The border is made at the root, outside the inactive prefabs, so it is live in the
        // scene, scaled to the radius in x and z.
        var border = Model("border " + radius, null).gameObject;
        border.transform.localScale = new Vector3(radius, 1, radius);
        return new ZoneData
        {
            radius = radius,
            allowedTiles = allowedTiles,
            minWorldSize = minWorldSize,
            maxWorldSize = maxWorldSize,
            worldFrequency = worldFrequency,
            border = border,
            specialWorlds = specials,
            specialWorldFrequency = specialWorldFrequency,
            forcedEvents = forcedEvents,
        };
    }
}
