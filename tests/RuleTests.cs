/*
 * Facts pinning the rules the game rests on, in three groups. The grid tests call HexGrid's pure
 * functions directly. The tile tests load the scene, build tiles in a far-off world through Play,
 * run frames and check what the tile rules did. The last group covers weighted picking, zones,
 * dropping worlds, hints, the life view and the camera. Every fact that touches the scene calls
 * Play.Start first, so each begins from the same freshly loaded scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on, related cases grouped.
/// </summary>
public class HexGridTests
{
    [Fact]
    public void PositionAndCoordinatesAreInverseOnBothRowParitiesAndNegativeRows()
    {
        // The cells cover even and odd rows and negative rows, the cases where parity and rounding
        // of negative numbers could send a position back to the wrong cell.
        foreach (var c in new[] { new Int2(0, 0), new Int2(2, 1), new Int2(-3, -1), new Int2(1, -2), new Int2(-2, 3) })
        {
            Assert.Equal(c, HexGrid.Coordinates(HexGrid.Position(c)));
        }
    }

    [Fact]
    public void NeighborsAreTheSixCellsOneStepAway()
    {
        var cell = new Int2(2, -1);
        var neighbors = HexGrid.Neighbors(cell);
        Assert.Equal(6, neighbors.Distinct().Count());
        Assert.All(neighbors, n => Assert.Equal(1, HexGrid.Distance(cell, n)));
        // The neighbours' world spacing is about √3/2, so 0.86 to 0.87 accepts it.
        Assert.All(neighbors, n => Assert.InRange(Vector3.Distance(Position(cell), Position(n)), 0.86f, 0.87f));
    }

    private static Vector3 Position(Int2 c)
    {
        // The 2D position's y becomes world z, matching how Play.AddTiles places tiles.
        var p = HexGrid.Position(c);
        return new Vector3(p.x, 0, p.y);
    }

    [Fact]
    public void RotateTurnsBySixtyDegreeStepsAndIgnoresNegativeAngles()
    {
        Assert.Equal(new Int2(0, 1), HexGrid.Rotate(new Int2(1, 0), 60));
        Assert.Equal(new Int2(-1, 1), HexGrid.Rotate(new Int2(1, 0), 120));
        Assert.Equal(new Int2(2, -1), HexGrid.Rotate(new Int2(2, -1), 360));
        // A negative angle leaves the cell as it was, the same result a full 360 gives.
        Assert.Equal(new Int2(2, -1), HexGrid.Rotate(new Int2(2, -1), -60));
    }

    [Fact]
    public void DistanceCountsSteps()
    {
        Assert.Equal(2, HexGrid.Distance(new Int2(0, 0), new Int2(2, -1)));
        // The array form is checked on two cells and gives the same step count as the pair form.
        Assert.Equal(2, HexGrid.Distance(new[] { new Int2(1, 1), new Int2(-1, 2) }));
        Assert.Equal(0, HexGrid.Distance(new Int2(3, 3), new Int2(3, 3)));
    }

    [Fact]
    public void DirectionGivesOneStepInLineAndTwoStepsBetweenLines()
    {
        var zero = new Int2(0, 0);
        // Equal cells give an empty result.
        Assert.Empty(HexGrid.Direction(zero, zero));
        for (int i = 0; i < 6; i++)
        {
            var d = HexGrid.directions2[i];
            var next = HexGrid.directions2[(i + 1) % 6];
            Assert.Equal(new[] { d }, HexGrid.Direction(d * 2, zero));
            // Both sides are sorted by text because only the pair of directions is checked, not
            // their order.
            Assert.Equal(new[] { d, next }.OrderBy(c => c.ToString()), HexGrid.Direction(d + next, zero).OrderBy(c => c.ToString()));
        }
    }

    [Fact]
    public void OverlapAndMinDistancePair()
    {
        var a = new[] { new Int2(0, 0), new Int2(5, 0) };
        var b = new[] { new Int2(3, 0), new Int2(9, 9) };
        Assert.False(HexGrid.Overlap(a, b));
        Assert.True(HexGrid.Overlap(a, new[] { new Int2(5, 0) }));
        // The nearest pair comes back as [cell of a, cell of b], here (5,0) and (3,0), two steps
        // apart. An empty second array gives two default cells.
        Assert.Equal(new[] { new Int2(5, 0), new Int2(3, 0) }, HexGrid.minDistancePair(a, b));
        Assert.Equal(new Int2[2], HexGrid.minDistancePair(a, new Int2[0]));
    }
}

public class TileTests
{
    private static Tile[] Flower(int neighbours)
    {
        // Index 0 is the centre, and index i is the neighbour along directions2[i - 1].
        return Play.AddTiles(Play.FarWorld(), new[] { new Int2(0, 0) }.Concat(HexGrid.directions2.Take(neighbours)).ToArray());
    }

    [Fact]
    public void FavorableForLifeNeedsTemperatureAndHumidityInRangeAndNoToxicity()
    {
        Play.Start();
        var tile = Play.AddTiles(Play.FarWorld(), new Int2(0, 0))[0];
        // The bounds show temperature -0.375 passes and 0.376 fails, humidity 2 passes while 3 and
        // 0 fail, and toxicity fails a tile that is otherwise in range.
        tile.temperature = -0.375f;
        Assert.True(tile.FavorableForLife());
        tile.temperature = 0.376f;
        Assert.False(tile.FavorableForLife());
        tile.temperature = 0;
        tile.humidity = 2;
        Assert.True(tile.FavorableForLife());
        tile.humidity = 3;
        Assert.False(tile.FavorableForLife());
        tile.humidity = 0;
        Assert.False(tile.FavorableForLife());
        tile.humidity = 1;
        tile.toxic = true;
        Assert.False(tile.FavorableForLife());
    }

    [Fact]
    public void TempToStringMapsOneToOneHundredDegrees()
    {
        Assert.Equal("60°C", Tile.TempToString(0.5f));
        Assert.Equal("-60°C", Tile.TempToString(-1));
        Assert.Equal("100°C", Tile.TempToString(1));
        // The mapping is not a single straight line: -1 gives -60, 0.5 gives 60 and 1 gives 100.
        Assert.Equal("20°C", Tile.TempToString(0.00625f));
    }

    [Fact]
    public void GenerateSetsTheStartingTileALoneTileAndATileAmongNeighbours()
    {
        Play.Start();
        var tiles = Flower(2);
        // The starting-tile flag gives fixed values and keeps the tile a player tile. Later calls
        // without it clear that flag.
        tiles[0].Generate(new Tile[0], true);
        Assert.Equal(-1, tiles[0].temperature);
        Assert.Equal(0, tiles[0].humidity);
        Assert.Equal(0.1f, tiles[0].height);
        Assert.True(tiles[0].isPlayerTile);
        tiles[1].temperature = 0.2f;
        tiles[2].temperature = 0.4f;
        tiles[1].height = 0.3f;
        tiles[2].height = 0.5f;
        int loneWettest = 0, neighbourWettest = 0;
        // Generate is random, so 200 runs check that the ranges always hold and that the wettest
        // result reaches 2 for a lone tile and 3 for a tile among the two neighbours.
        for (int i = 0; i < 200; i++)
        {
            tiles[0].Generate(new Tile[0]);
            Assert.InRange(tiles[0].temperature, -1, -0.5f);
            Assert.InRange(tiles[0].height, 0.1f, 1);
            Assert.False(tiles[0].isPlayerTile);
            loneWettest = Mathf.Max(loneWettest, tiles[0].humidity);
            tiles[0].Generate(new[] { tiles[1], tiles[2] });
            Assert.InRange(tiles[0].temperature, 0.1f, 0.5f);
            Assert.InRange(tiles[0].height, 0.42f, 0.6f);
            neighbourWettest = Mathf.Max(neighbourWettest, tiles[0].humidity);
        }
        Assert.Equal(2, loneWettest);
        Assert.Equal(3, neighbourWettest);
    }

    [Fact]
    public void TilesCoolWithHeightUnlessConstant()
    {
        Play.Start();
        // Cell (5,5) keeps the second tile well away from the first, so only height and the
        // constant flag differ between them.
        var tiles = Play.AddTiles(Play.FarWorld(), new Int2(0, 0), new Int2(5, 5));
        tiles[0].height = tiles[1].height = 0.5f;
        tiles[1].temperatureConstant = true;
        Play.Frames(2);
        Assert.InRange(tiles[0].temperature, -0.032f, -0.028f);
        Assert.Equal(0, tiles[1].temperature);
    }

    [Fact]
    public void NeighboursPullTemperatureAndWaterRunsDownFromHigherTiles()
    {
        Play.Start();
        // The centre starts dry between a high, wet tile and a tile held at 0.4. After one second
        // the centre has drawn water to 2 and warmed above 0.05, and the high tile still holds 3.
        var tiles = Play.AddTiles(Play.FarWorld(), new Int2(0, 0), new Int2(1, 0), new Int2(-1, 0));
        tiles[0].humidity = 0;
        tiles[1].height = 0.5f;
        tiles[1].humidity = 3;
        tiles[2].temperature = 0.4f;
        tiles[2].temperatureConstant = true;
        Play.Frames(1);
        Assert.Equal(2, tiles[0].humidity);
        Assert.Equal(3, tiles[1].humidity);
        Assert.Equal(1, tiles[2].humidity);
        Assert.True(tiles[0].temperature > 0.05f);
    }

    [Fact]
    public void ToxicityNeedsAllSixNeighboursToxic()
    {
        Play.Start();
        var six = Flower(6);
        var five = Flower(6);
        // Skip(2) leaves the first neighbour of the second flower clean, so its centre has five
        // toxic neighbours and stays clean.
        foreach (var tile in six.Skip(1).Concat(five.Skip(2)))
        {
            tile.toxic = true;
        }
        Play.Frames(0.2f);
        Assert.True(six[0].toxic);
        Assert.False(five[0].toxic);
    }

    [Fact]
    public void AbundantLifeMigratesToFavourableEmptyTilesAndUpliftsFullLesserOnes()
    {
        Play.Start();
        var tiles = Flower(3);
        tiles[0].abundance = 0.8f;
        tiles[0].intelligence = Tile.Intelligence.Feral;
        // Humidity 0 makes the tile unfavourable, so no life moves there. The full neighbour at
        // 0.95 becomes Feral and its abundance falls below 0.5.
        tiles[2].humidity = 0;
        tiles[3].abundance = 0.95f;
        Play.Frames(0.5f);
        Assert.True(tiles[1].abundance > 0);
        Assert.Equal(0, tiles[2].abundance);
        Assert.Equal(Tile.Intelligence.Feral, tiles[3].intelligence);
        Assert.True(tiles[3].abundance < 0.5f);
    }

    [Fact]
    public void IntelligenceRisesOneLevelAboveLivingNeighboursAndBelowTheAllowance()
    {
        Play.Start();
        var allowed = Flower(6);
        var forbidden = Flower(6);
        var few = Flower(3);
        allowed[0].world.allowedIntelligence = few[0].world.allowedIntelligence = Tile.Intelligence.Advanced;
        forbidden[0].world.allowedIntelligence = Tile.Intelligence.Feral;
        foreach (var tile in allowed.Concat(forbidden).Concat(few))
        {
            tile.abundance = 0.5f;
            tile.intelligence = Tile.Intelligence.Feral;
            // Temperature is pinned on every tile, so only the allowance and the number of living
            // neighbours differ between the three flowers.
            tile.temperatureConstant = true;
        }
        allowed[0].intelligence = forbidden[0].intelligence = few[0].intelligence = Tile.Intelligence.Primordial;
        Play.Frames(1);
        Assert.Equal(Tile.Intelligence.Primitive, allowed[0].intelligence);
        Assert.Equal(Tile.Infrastructure.Farm, allowed[0].infrastructure);
        Assert.Equal(Tile.Intelligence.Primordial, forbidden[0].intelligence);
        // The flower with three neighbours stays Primordial even with the Advanced allowance.
        Assert.Equal(Tile.Intelligence.Primordial, few[0].intelligence);
    }

    [Fact]
    public void OnClickRemovesOnlyABarrenTileOfThePlayersWorldWithTheRightButton()
    {
        Play.Start();
        var other = Play.AddTiles(Play.FarWorld(), new Int2(0, 0), new Int2(1, 0));
        var ours = Play.AddTiles(Game.player, new Int2(1, 0))[0];
        // This click comes before the right button is held and removes nothing.
        ours.OnClick();
        Input.SetKey("mouse1", true);
        other[0].OnClick();
        Engine.Step();
        // A tile of another world stays even with the right button held.
        Assert.Equal(2, other[0].world.tiles.Length);
        Assert.Equal(2, Game.player.tiles.Length);
        ours.OnClick();
        Engine.Step();
        Assert.Single(Game.player.tiles);
        // The removed tile is destroyed, and Unity's overloaded equality reports a destroyed
        // object as equal to null.
        Assert.True(ours == null);
    }
}

public class RuleTests
{
    [Fact]
    public void WeightedRandomPicksInProportionAndNothingFromAnEmptyList()
    {
        // A fixed seed makes the count repeatable. Weights 0.2 and 0.6 give the first item a
        // quarter of 4000 picks, about 1000, and the check accepts 900 to 1100.
        Random.InitState(5);
        var first = new GameObject("first");
        var items = new[] { new SpecialWeight { prefab = first, weight = 0.2f }, new SpecialWeight { prefab = new GameObject(), weight = 0.6f } };
        int picked = Enumerable.Range(0, 4000).Count(i => SpecialWeight.weightedRandom(items) == first);
        Assert.InRange(picked, 900, 1100);
        Assert.Null(SpecialWeight.weightedRandom(new SpecialWeight[0]));
    }

    [Fact]
    public void ZoneAtTakesTheFirstZoneCoveringThePointAndTheLastBeyondAll()
    {
        Play.Start();
        var game = GameObject.Find("Game").GetComponent<Game>();
        // A point exactly at radius 12 still counts as inside the first zone. At 12.1 it falls to
        // the 24 zone, and at 100 it is beyond every zone, so the last one, radius 36, is
        // returned.
        Assert.Equal(12, game.ZoneAt(new Vector3(12, 0, 0)).radius);
        Assert.Equal(24, game.ZoneAt(new Vector3(0, 0, 12.1f)).radius);
        Assert.Equal(24, game.ZoneAt(new Vector3(0, 0, -24)).radius);
        Assert.Equal(36, game.ZoneAt(new Vector3(100, 0, 0)).radius);
    }

    [Fact]
    public void ADroppedWorldIsRefusedWhenTooFarOverlappingOrOverTheAllowance()
    {
        Play.Start();
        // Only the single-tile world near the origin is used, and its snap distance is set to 5
        // for the drops below.
        var world = Play.WorldsNear(Vector3.zero, 6).First(w => w.tiles.Length == 1);
        var tile = world.tiles[0];
        world.GetComponent<MouseDragAndAttach>().snapDistance = 5;
        Game.player.GetComponent<Gravity>().enabled = false;
        // The three drops fail in turn: too far at (0,0,-1.5), on top of the player at the origin,
        // and one neighbour step away once the zone allows a single tile.
        Play.Drag(tile.transform.position, new Vector3(0, 0, -1.5f));
        Assert.Contains("Bring the new closer", Game.hints.errorField.text);
        Play.Drag(tile.transform.position, Vector3.zero);
        Assert.Contains("Overlapping worlds will not connect", Game.hints.errorField.text);
        Game.zone.allowedTiles = 1;
        Play.Drag(tile.transform.position, new Vector3(0.866f, 0, 0));
        Assert.Contains("You can only carry so much", Game.hints.errorField.text);
        Assert.Single(Game.player.tiles);
        // After all three refusals the player keeps one tile and the dropped world has no parent.
        Assert.Null(world.transform.parent);
    }

    [Fact]
    public void AHintStageWaitsForItsEarlierStageAndItsDelay()
    {
        Play.Start();
        // Frames add to Start's half second, so each check falls at a fixed point in time after
        // the load.
        Play.Frames(14);
        Assert.Equal("You are World.\nAttract ground.", Game.hints.textField.text);
        Play.Frames(2);
        Assert.StartsWith("You are World. Move with WASD.", Game.hints.textField.text);
        // A dry player tile is added so the care hints that follow can appear.
        Play.AddTiles(Game.player, new Int2(1, 0))[0].humidity = 0;
        Play.Frames(25);
        Assert.Equal("Life requires care.\nGather heat and water.", Game.hints.textField.text);
        Play.Frames(6);
        Assert.Equal("Worlds cool. Keep a totem of heat around.\nWater flows downhill.", Game.hints.textField.text);
    }

    [Fact]
    public void TheProsperityStageHidesTheSecondZonesBorderAndKeepsTheThirds()
    {
        Play.Start();
        var zones = GameObject.Find("Game").GetComponent<Game>().zones;
        Game.zone = zones[1];
        // The player is placed in the second zone with the first god's sun and a Primitive tile,
        // and eleven seconds later it has moved on to the 36 zone.
        Game.player.AttachSun(Game.gods[0], Sun.Orbiter.god);
        Play.AddTiles(Game.player, new Int2(1, 0))[0].intelligence = Tile.Intelligence.Primitive;
        Play.Frames(11);
        Assert.Equal(36, Game.zone.radius);
        Assert.False(zones[1].border.activeSelf);
        Assert.True(zones[2].border.activeSelf);
    }

    [Fact]
    public void LifeViewShowsAUnitATenthOfAbundanceAndKeepsItsInfrastructureWhenShrinking()
    {
        Play.Start();
        var tile = Play.AddTiles(Play.FarWorld(), new Int2(0, 0))[0];
        // Growth is zeroed so abundance stays where the test sets it.
        tile.abundanceGrowthPerSec = 0;
        tile.abundance = 0.25f;
        tile.intelligence = Tile.Intelligence.Primitive;
        Play.Frames(0.2f);
        var life = tile.lifeObj.transform;
        Assert.Equal(new[] { "hut(Clone)", "primitive life(Clone)" }, life.Cast<Transform>().Select(t => t.name).Distinct().OrderBy(n => n));
        // An abundance of 0.25 gives four children mixing huts and primitive life. Dropping to
        // 0.05 leaves two, and a hut is still among them.
        Assert.Equal(4, life.childCount);
        tile.abundance = 0.05f;
        Play.Frames(0.1f);
        Assert.Equal(2, life.childCount);
        Assert.Contains("hut(Clone)", life.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void TheCameraRigTurnsTheShorterWayWithoutOvershooting()
    {
        Play.Start();
        var rig = GameObject.Find("camera rig").transform;
        Game.player.transform.rotation = Quaternion.Euler(0, 10, 0);
        rig.rotation = Quaternion.Euler(0, 350, 0);
        Engine.Step();
        // From 350 toward 10 the rig moves up past 360 rather than back down, landing between 354
        // and 355 after one step.
        Assert.InRange(rig.rotation.eulerAngles.y, 354, 355);
        Game.player.transform.rotation = Quaternion.Euler(0, 356, 0);
        Engine.Step();
        // With the target only a few degrees ahead, one step ends at 356 within a tenth of a
        // degree and does not pass it.
        Assert.InRange(rig.rotation.eulerAngles.y, 355.9f, 356.1f);
    }
}
