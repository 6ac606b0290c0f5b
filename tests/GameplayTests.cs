using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each thing a player does, through the example's scene as a player plays it.
/// </summary>
public class GameplayTests
{
    /// <summary>
    /// Drops the height so that distances are measured in the x-z plane: (3, 5, 4) becomes (3, 0,
    /// 4), whose magnitude is 5.
    /// </summary>
    private static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0, v.z);
    }

    [Fact]
    public void AGameStartsWithOneTileAmongWorldsBornByZone()
    {
        Play.Start();
        Assert.Single(Game.player.tiles);
        Assert.True(Game.player.CompareTag("Player"));
        // There must be more than 30 worlds within 40 units, at least one with the custom start,
        // and at least one with a toxic tile that cannot hold life.
        var worlds = Play.WorldsNear(Vector3.zero, 40);
        Assert.True(worlds.Count > 30);
        Assert.Contains(worlds, w => w.GetComponent<CustomWorldInit>() != null);
        Assert.Contains(worlds, w => w.tiles.Any(t => t.toxic && !t.FavorableForLife()));
        // Exactly one star and one god must exist. The star lies 0.1 to 12 units from the origin
        // across the plane and the god lies 12.1 to 24 units out, so they sit in successive rings.
        Assert.InRange(Flat(Game.stars.Single().transform.position).magnitude, 0.1f, 12);
        Assert.InRange(Flat(Game.gods.Single().transform.position).magnitude, 12.1f, 24);
    }

    [Fact]
    public void EachSpawnCellHoldsOneWorldAndForcedEventsLandInTheirRing()
    {
        Scene.Load(3);
        var game = GameObject.Find("Game").GetComponent<Game>();
        game.multiverseRadius = 3;
        // Shrinks the setup so that every cell spawns an ordinary world: zone radii become 4, 8,
        // 12 and so on, with world frequency 1 and no special worlds.
        for (int i = 0; i < game.zones.Length; i++)
        {
            game.zones[i].radius = 4 * (i + 1);
            game.zones[i].worldFrequency = 1;
            game.zones[i].specialWorldFrequency = 0;
        }
        Play.Frames(0.1f);
        // The worlds plus the flattened star and god positions must number 47 with no position
        // repeated, so no two of them share a spot.
        var spots = Play.WorldsNear(Vector3.zero, 100).Select(w => w.transform.position)
            .Concat(Game.stars.Concat(Game.gods).Select(o => Flat(o.transform.position))).ToList();
        Assert.Equal(47, spots.Count);
        Assert.Equal(spots.Count, spots.Distinct().Count());
        // With the radii set above, the star falls in the first ring (up to 4) and the god in the
        // second (4 to 8).
        Assert.InRange(Flat(Game.stars[0].transform.position).magnitude, 0.1f, 4);
        Assert.InRange(Flat(Game.gods[0].transform.position).magnitude, 4.1f, 8);
    }

    [Fact]
    public void TilesLiveGrowAndSpreadLife()
    {
        Play.Start();
        // Three adjacent tiles on a world away from the player. The first is given 0.6 abundance,
        // and after 3 s it must have grown and both of its neighbours must hold some life.
        var tiles = Play.AddTiles(Play.FarWorld(), new Int2(0, 0), new Int2(1, 0), new Int2(0, 1));
        tiles[0].abundance = 0.6f;
        Play.Frames(3);
        Assert.True(tiles[0].abundance > 0.6f);
        Assert.All(tiles.Skip(1), t => Assert.True(t.abundance > 0));
        // The player's first tile must be named with one of five syllables, checked by its first
        // two letters.
        Assert.Contains(Game.player.tiles[0].name.Substring(0, 2), new[] { "Ka", "Mo", "Ta", "Ri", "Un" });

        // A tile 20 units from the player updates every 4 s, by all 4 s.
        var world = Play.FarWorld();
        world.transform.position = new Vector3(20, 0, 0);
        var distant = Play.AddTiles(world, new Int2(0, 0))[0];
        distant.isPlayerTile = false;
        distant.height = 1;
        // 4.5 s covers one 4 s update but not a second one, so the temperature must land in the
        // narrow band below.
        Play.Frames(4.5f);
        Assert.InRange(distant.temperature, -0.13f, -0.11f);
    }

    [Fact]
    public void WsadAndQeMoveTheWorldWhichIsPushedBackAtTheZoneEdge()
    {
        Play.Start();
        var player = Game.player.transform;
        // One second on w moves the player about 3 units forward along z.
        Play.Hold("w", 1);
        Assert.InRange(player.position.z, 2.9f, 3.2f);
        // One second on d turns the player by roughly 90 degrees about y.
        Play.Hold("d", 1);
        Assert.InRange(player.rotation.eulerAngles.y, 89, 95);
        Play.Hold("q", 1);
        Assert.True(player.position.z > 4.5f);
        // Pressing a turns back; five seconds on w at about 3 units a second would then carry the
        // player some 15 units further. It must instead end 10 to 12.2 units from the origin, with
        // the travel warning shown.
        Play.Hold("a", 1);
        Play.Hold("w", 5);
        Assert.InRange(player.position.magnitude, 10, 12.2f);
        Assert.Contains("Do not travel too far", Game.hints.errorField.text);
    }

    [Fact]
    public void TheCameraFollowsOrbitsWithTheMiddleButtonAndZooms()
    {
        Play.Start();
        Play.Hold("w", 1);
        Engine.Step();
        var camera = Camera.main.transform;
        Assert.Equal(Game.player.transform.position, GameObject.Find("camera rig").transform.position);
        // A middle-button drag from the origin to (1, 0, 1) must give the camera's grandparent 5
        // to 90 degrees of yaw and tilt its parent to 10 to 44 degrees of pitch.
        Play.Point(Vector3.zero);
        Input.SetKey("mouse2", true);
        Play.Point(new Vector3(1, 0, 1));
        Input.SetKey("mouse2", false);
        Assert.InRange(camera.parent.parent.localRotation.eulerAngles.y, 5, 90);
        Assert.InRange(camera.parent.localRotation.eulerAngles.x, 10, 44);
        var before = camera.localPosition;
        // Scrolling in by 0.1 must move the camera down and forward in its parent's space.
        Input.Scroll(0.1f);
        Engine.Step();
        Assert.True(camera.localPosition.y < before.y && camera.localPosition.z > before.z);
    }

    [Fact]
    public void AWorldDraggedBesideThePlayerJoinsIt()
    {
        Play.Start();
        // Takes the nearest world within 6 units. The search below looks for a hex offset that
        // keeps all its tiles off the player's cell (0, 0) while putting at least one tile right
        // beside it.
        var world = Play.WorldsNear(Vector3.zero, 6).OrderBy(w => w.transform.position.magnitude).First();
        var coords = world.tileCoords;
        var cell = Play.Ring(0, 18).First(c => !coords.Any(t => HexGrid.Distance(t + c, new Int2(0, 0)) < 1)
            && coords.Any(t => HexGrid.Distance(t + c, new Int2(0, 0)) == 1));
        // HexGrid.Position gives a 2D point whose y is used as the world z for the drop.
        var drop = HexGrid.Position(cell);
        // The grab point is raised by the first tile's height above the world's position.
        Play.Drag(world.transform.position + new Vector3(0, world.tiles[0].height, 0), new Vector3(drop.x, 0, drop.y));
        // The player keeps its own tile and gains every tile of the dragged world.
        Assert.Equal(1 + coords.Length, Game.player.tiles.Length);
        Assert.All(Game.player.tiles.Skip(1), t => Assert.True(t.isPlayerTile));
    }

    [Fact]
    public void HoldingTheLeftButtonPullsNearWorldsIn()
    {
        // Unturned, a world is caught on a tile that joined in the frame before; turned, worlds
        // are caught at an angle.
        foreach (var turn in new[] { 0, 1f })
        {
            Play.Start();
            Play.Hold("d", turn);
            var worlds = Play.WorldsNear(Vector3.zero, 4);
            // The player's own tile plus every tile of the worlds within 4 units; the flood fill
            // below must reach exactly this count.
            var pulled = 1 + worlds.Sum(w => w.tiles.Length);
            Play.Point(new Vector3(0, 0, 60));
            Input.SetKey("mouse0", true);
            Play.Frames(0.1f);
            // The gravity ring must show while the left button is held and hide one frame after it
            // is released.
            Assert.True(Game.player.GetComponent<Gravity>().UIring.activeSelf);
            Play.Frames(4);
            Input.SetKey("mouse0", false);
            Engine.Step();
            Assert.False(Game.player.GetComponent<Gravity>().UIring.activeSelf);
            Assert.All(worlds, w => Assert.Empty(w.tiles));
            // No tile is lost under another, and every world joins beside the others.
            var joined = new HashSet<Int2> { new Int2(0, 0) };
            for (int i = 0; i < 10; i++)
            {
                // ToList fills a list before UnionWith runs, since adding to the set while the
                // query still reads it would throw. Ten rounds reach occupied cells up to ten
                // steps from (0, 0), so a tile lying off that connected patch leaves the count
                // short.
                joined.UnionWith(joined.SelectMany(HexGrid.Neighbors).Where(Game.player.grid.IsOccupied).ToList());
            }
            Assert.Equal(pulled, joined.Count);
        }
        // A world dragged onto the player's own tile is pulled in beside it.
        Play.Start();
        var world = Play.WorldsNear(Vector3.zero, 6).First(w => w.tiles.Length == 1);
        var own = Game.player.tiles[0];
        Play.Drag(world.tiles[0].transform.position, Vector3.zero);
        // Holding the left button for a tenth of a second pulls the world in. The player's tile
        // must survive, and the world must become a child of the player.
        Play.Hold("mouse0", 0.1f);
        Assert.Contains(own, Game.player.tiles);
        Assert.Contains(world.transform, Game.player.transform.Cast<Transform>());
    }

    [Fact]
    public void RightClickRemovesABarrenPlayerTileButNotLifeNorTheLast()
    {
        Play.Start();
        // Adds two barren neighbours at (1, 0) and (-1, 0), and the second is then given life, so
        // the player holds 3 tiles.
        var tiles = Play.AddTiles(Game.player, new Int2(1, 0), new Int2(-1, 0));
        tiles[1].abundance = 0.5f;
        // Right-clicking the barren tile leaves 2 tiles; right-clicking the living one also leaves
        // 2 and shows the life warning.
        Play.Click("mouse1", tiles[0].transform.position);
        Assert.Equal(2, Game.player.tiles.Length);
        Play.Click("mouse1", tiles[1].transform.position);
        Assert.Equal(2, Game.player.tiles.Length);
        Assert.Contains("Life is precious", Game.hints.errorField.text);
        // Removing the living tile through the grid leaves one tile, and right-clicking that last
        // tile must keep it.
        Game.player.grid.Remove(tiles[1]);
        Play.Click("mouse1", Game.player.tiles[0].transform.position);
        Assert.Single(Game.player.tiles);
        Assert.Contains("Do not destroy all you have.", Game.hints.errorField.text);
    }

    [Fact]
    public void ASunAndAGodDroppedNearThePlayerOrbitItAndTheSunWarms()
    {
        Play.Start();
        var tile = Game.player.tiles[0];
        // Lets stars be taken; the god part further down switches this to gods.
        Sun.gettable = Sun.Orbiter.sun;
        var sun = Game.stars[0].transform;
        Play.Frames(0.1f);
        Play.Point(sun.position);
        Input.SetKey("mouse0", true);
        Engine.Step();
        Play.Point(new Vector3(12, 1, 0));
        Assert.True(Vector3.Distance(sun.position, Vector3.zero) < 10);
        // The sun is dropped 2 units out at height 1. After a second it must be in the player's
        // list and circle (0, 1, 0) at radius 2, within 0.1. An x below 1.5 shows it has moved
        // round from x = 2.
        Play.Drag(sun.position, new Vector3(2, 1, 0));
        Play.Frames(1);
        Assert.Contains(sun.gameObject, Game.player.suns);
        Assert.InRange(Vector3.Distance(sun.position, new Vector3(0, 1, 0)), 1.9f, 2.1f);
        Assert.True(sun.position.x < 1.5f);
        Play.Frames(4);
        // Four more seconds of the sun's warmth must lift the tile above -1.
        Assert.True(tile.temperature > -1);

        Sun.gettable = Sun.Orbiter.god;
        // Makes the second zone current and sets the player at 0.8 of the god's flat position, so
        // the god lies nearby.
        Game.zone = GameObject.Find("Game").GetComponent<Game>().zones[1];
        var god = Game.gods[0].transform;
        Game.player.transform.position = Flat(god.position) * 0.8f;
        Play.Frames(0.1f);
        Play.Drag(god.position, Game.player.transform.position + new Vector3(0, 1, 3));
        Play.Frames(1);
        Assert.Contains(god.gameObject, Game.player.gods);
    }

    [Fact]
    public void HintsLeadThroughEveryStageToTheEndScreen()
    {
        Play.Start();
        var hints = Game.hints;
        var arrow = Game.player.GetComponentInChildren<PointAtTarget>();
        Play.Frames(11);
        Assert.Equal("You are World.\nAttract ground.", hints.textField.text);
        Assert.Equal(PointAtTarget.Target.tile, arrow.target);
        // Grows the player by the tiles on Play.Ring(0, 30), each with temperatureConstant set;
        // this size moves the hint from attracting ground to acquiring life.
        var tiles = Play.AddTiles(Game.player, Play.Ring(0, 30));
        foreach (var tile in tiles)
        {
            tile.temperatureConstant = true;
        }
        Play.Frames(1);
        Assert.Equal("You are ready.\nAcquire Life.", hints.textField.text);
        Assert.True(HideLife.unhide);
        Assert.Equal(PointAtTarget.Target.life, arrow.target);
        // Life on one tile brings the cooling hint. 41 s later the sun stage opens, with
        // Sun.gettable set to sun.
        tiles[0].abundance = 0.5f;
        Play.Frames(1);
        Assert.Equal("Worlds cool. Keep a totem of heat around.\nWater flows downhill.", hints.textField.text);
        Play.Frames(41);
        Assert.Equal("You are living.\nGet sun.", hints.textField.text);
        Assert.Equal(Sun.Orbiter.sun, Sun.gettable);
        // The sun is attached directly. The next stage allows feral life and widens the zone
        // radius to 24.
        Game.player.AttachSun(Game.stars[0], Sun.Orbiter.sun);
        Play.Frames(1);
        Assert.Equal("You are stronger.\nTravel further. Grow larger.", hints.textField.text);
        Assert.Equal(Tile.Intelligence.Feral, Game.player.allowedIntelligence);
        Assert.Equal(24, Game.zone.radius);
        Play.Frames(11);
        // Four feral tiles open the god stage. After the god, one primitive tile leads on, and the
        // zone grows to 36.
        foreach (var tile in tiles.Take(4))
        {
            tile.intelligence = Tile.Intelligence.Feral;
        }
        Play.Frames(1);
        Assert.Equal("You are thriving.\nGet god.", hints.textField.text);
        Game.player.AttachSun(Game.gods[0], Sun.Orbiter.god);
        Play.Frames(1);
        Assert.Equal("Uplift your life.\nGrow in prosperity.", hints.textField.text);
        tiles[0].intelligence = Tile.Intelligence.Primitive;
        Play.Frames(11);
        Assert.Equal("Grow in prosperity.\nReach further.\nProceed to greatness.", hints.textField.text);
        Assert.Equal(36, Game.zone.radius);
        Play.Frames(11);
        Assert.Equal(Tile.Intelligence.Advanced, Game.player.allowedIntelligence);
        // 25 advanced tiles bring the final prompt, and Space starts the ending. 13 s later the
        // end screen must be shown with the thanks text at full alpha, the turtle sunk below -10,
        // the music faded and stopped, and movement off.
        foreach (var tile in tiles.Take(25))
        {
            tile.intelligence = Tile.Intelligence.Advanced;
        }
        Play.Frames(41);
        Assert.Equal("Destroy it.\nPress Space.", hints.textField.text);
        Assert.False(hints.endscreen.activeSelf);
        Play.Hold("space", 0.05f);
        Program.Show();
        Play.Frames(13);
        var end = hints.endscreen.GetComponent<FadeIn>();
        Assert.True(hints.endscreen.activeSelf);
        Assert.Equal(1, end.thanksForPlaying.canvasRenderer.GetAlpha());
        Assert.True(end.turtle.transform.position.y < -10);
        Assert.True(end.music.volume < 0.1f && !end.music.isPlaying);
        Assert.False(Game.player.GetComponent<Movement>().enabled);
    }

    [Fact]
    public void HoveringATileShowsItsPanelAndItsWorld()
    {
        Play.Start();
        var tile = Game.player.tiles[0];
        // The panel fills with the tile's details one frame after the pointer rests on the tile;
        // pointing off to (0, 0, 60) hides it.
        Play.Point(tile.transform.position);
        var info = GameObject.Find("Tile Info").GetComponent<TileInfo>();
        Engine.Step();
        Assert.True(info.panel.activeSelf);
        Assert.Equal(tile.name, info.nameDisplay.text);
        Assert.Equal("-60°C", info.temperatureDisplay.text);
        Assert.Equal("Arid.", info.humidityDisplay.text);
        Assert.Equal("Life: None.", info.lifeDisplay.text);
        Assert.Equal("~  " + Game.player.name + "  ~\nDead World. Average -60°C", info.worldInfo.text.text);
        Play.Point(new Vector3(0, 0, 60));
        Assert.False(info.panel.activeSelf);
    }

    [Fact]
    public void PlayerTilesShowLifeInfrastructureIceAndWaterWhileLifeStaysHiddenUntilUnlocked()
    {
        Play.Start();
        Play.Frames(0.5f);
        // Takes the first living world within 20 units. Its life models exist but stay inactive
        // until HideLife.unhide is set, and they show one frame after that.
        var hidden = Play.WorldsNear(Vector3.zero, 20).First(w => w.tiles.Any(t => t.abundance > 0)).tiles[0].lifeObj.transform;
        Assert.True(hidden.childCount > 0);
        Assert.All(hidden.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        HideLife.unhide = true;
        Engine.Step();
        Assert.All(hidden.Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));

        var tile = Play.AddTiles(Play.FarWorld(), new Int2(0, 0))[0];
        // Abundance 0.45 gives CeilToInt(4.5) = 5 primitive life models. At -0.8 the ice cover
        // must be on, and humidity 2 must put the water at 0.05.
        tile.abundance = 0.45f;
        tile.intelligence = Tile.Intelligence.Primitive;
        tile.temperature = -0.8f;
        tile.humidity = 2;
        Play.Frames(0.2f);
        var life = tile.lifeObj.transform.Cast<Transform>().Select(t => t.name).ToList();
        Assert.Equal(Mathf.CeilToInt(tile.abundance * 10), life.Count(n => n == "primitive life(Clone)"));
        Assert.Contains("hut(Clone)", life);
        Assert.True(tile.GetComponentInChildren<IceCover>().mr.enabled);
        Assert.Equal(0.05f, tile.GetComponentInChildren<WaterLevel>().transform.localPosition.y);
        // Warming the tile to 0 must turn the ice off, and raising intelligence to Advanced must
        // add a city.
        tile.temperature = 0;
        tile.intelligence = Tile.Intelligence.Advanced;
        Play.Frames(0.2f);
        Assert.False(tile.GetComponentInChildren<IceCover>().mr.enabled);
        Assert.Contains("city(Clone)", tile.lifeObj.transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void ASproutIsHalfGrownHalfwayThroughItsAnimation()
    {
        Play.Start();
        // With a 2 s animation, the sprout must be 45 to 55 percent of its final size along x one
        // second in.
        var sprout = Object.Instantiate(Play.Prefab("feral life")).GetComponent<Sprout>();
        sprout.animLength = 2;
        Play.Frames(1);
        Assert.InRange(sprout.transform.localScale.x / sprout.finalSize.x, 0.45f, 0.55f);
    }

    [Fact]
    public void TheBackgroundSpritesAreSpreadAroundAndTurn()
    {
        Play.Start();
        var background = GameObject.Find("background").transform;
        // Expects 20 to 39 spinners, each holding a sprite 60 to 90 units from the origin. Two
        // seconds later the first spinner's rotation must have changed.
        Assert.InRange(background.childCount, 20, 39);
        var spinner = background.GetChild(0);
        var sprite = spinner.GetChild(0);
        Assert.NotNull(sprite.GetComponent<SpriteRenderer>().sprite);
        Assert.InRange(sprite.position.magnitude, 60, 90);
        var turned = spinner.localRotation;
        Play.Frames(2);
        Assert.NotEqual(turned, spinner.localRotation);
    }

    [Fact]
    public void EscapeQuits()
    {
        Play.Start();
        Assert.False(Application.quitRequested);
        // Holding Escape for 0.05 s must set the quit request.
        Play.Hold("escape", 0.05f);
        Assert.True(Application.quitRequested);
    }
}
