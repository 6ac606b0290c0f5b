/*
 * Drives the game from the console. Main loads the scene with a seed, runs one frame, then reads
 * one command per line until input ends or the game quits. Run turns each command into state on
 * Input and advances the engine by one frame, or by many frames for wait. A line Run cannot match
 * is echoed back with the command list. Show never steps a frame; it reads the live objects,
 * several of them found by the names Scene gives them, and prints them as text.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scene, then runs frames at the engine's fixed step, taking
/// keys and mouse as typed commands, one a line, and printing what the screen shows on "show".
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Invariant culture makes float.TryParse expect a dot, as in "mouse 1.5 0 2", and makes
        // printed numbers use one too, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The first argument, when present, seeds Random, and int.Parse throws if it is not a
        // number; without arguments the tick count gives a new seed each run.
        Scene.Load(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        // One frame runs before the first command, so each behaviour built by Scene has had Start
        // and an Update.
        Engine.Step();
        Console.WriteLine("You are a world. Commands: down K, up K, wait S, mouse X Y Z, scroll V, show.");
        string line;
        // Stops at end of input, where ReadLine gives null, or once Application.Quit has set the
        // flag during any frame.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // A blank line becomes no words at all, and Run rejects it.
            if (!Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Console.WriteLine("Can't read \"" + line + "\": try down K, up K, wait S, mouse X Y Z, scroll V or show.");
            }
        }
    }

    private static readonly string[] keys = { "w", "a", "s", "d", "q", "e", "space", "escape", "mouse0", "mouse1", "mouse2" };

    /// <summary>
    /// Returns false for any line it cannot match. Every command but show ends with at least one
    /// Engine.Step. Input.EndFrame copies the buttons at the end of that frame, so "down mouse0"
    /// counts as a fresh press only in the frame stepped right after it.
    /// </summary>
    private static bool Run(string[] words)
    {
        // Key commands are matched first because their argument is a word, which the number parse
        // below would reject.
        if (words.Length == 2 && (words[0] == "down" || words[0] == "up") && keys.Contains(words[1]))
        {
            Input.SetKey(words[1], words[0] == "down");
            Engine.Step();
            return true;
        }
        // Each word after the command must parse as a float. A failure becomes NaN, so one bad
        // word rejects the line, and so does a literal "NaN".
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, out var n) ? n : float.NaN).ToArray();
        // A blank line yields no numbers, so this length check is what keeps words[0] from being
        // read on an empty array.
        if (numbers.Any(float.IsNaN) || words.Length == 0)
        {
            return false;
        }
        switch (words[0])
        {
            case "wait" when numbers.Length == 1:
                // Runs round(S / 0.05) frames: "wait 1" gives 20 frames, while "wait 0.01" rounds
                // to none but is still accepted.
                for (int i = 0; i < Mathf.RoundToInt(numbers[0] / Engine.step) && !Application.quitRequested; i++)
                {
                    Engine.Step();
                }
                return true;
            case "mouse" when numbers.Length == 3:
                // Stores the world point's screen position under the current camera, so the next
                // frame's raycast aims at it; if the camera moves later, the screen position stays
                // and the point under it changes.
                Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(numbers[0], numbers[1], numbers[2]));
                Engine.Step();
                return true;
            case "scroll" when numbers.Length == 1:
                // Input.EndFrame clears the wheel value, so a scroll acts for this one frame.
                Input.Scroll(numbers[0]);
                Engine.Step();
                return true;
            case "show" when numbers.Length == 0:
                Show();
                return true;
        }
        return false;
    }

    private static string Lines(Text text)
    {
        // Drops newlines at both ends and joins the rest with slashes, so a label with lines A and
        // B prints as "A / B".
        return text.text.Trim('\n').Replace("\n", " / ");
    }

    public static void Show()
    {
        var hints = Game.hints;
        Console.WriteLine("time {0:F1} s", Time.time);
        Console.WriteLine("hint: " + Lines(hints.textField));
        Console.WriteLine("error: " + Lines(hints.errorField));
        var panel = GameObject.Find("tile panel");
        if (panel != null)
        {
            // Scene makes "tile panel" a child of the object holding TileInfo, so its parent holds
            // the labels.
            var info = panel.transform.parent.GetComponent<TileInfo>();
            Console.WriteLine("tile panel: {0} | {1} | {2} | {3}", Lines(info.nameDisplay), Lines(info.temperatureDisplay), Lines(info.humidityDisplay), Lines(info.lifeDisplay));
            Console.WriteLine("world info: " + Lines(info.worldInfo.text));
        }
        if (hints.endscreen.activeInHierarchy)
        {
            var end = hints.endscreen.GetComponent<FadeIn>();
            Console.WriteLine("end screen: image alpha {0:F1}; \"{1}\" alpha {2:F1}; \"{3}\" alpha {4:F1}; music volume {5:F2}{6}; turtle at {7}",
                end.image.canvasRenderer.GetAlpha(), end.wereWorld.text, end.wereWorld.canvasRenderer.GetAlpha(),
                end.thanksForPlaying.text, end.thanksForPlaying.canvasRenderer.GetAlpha(), end.music.volume,
                end.music.isPlaying ? "" : ", stopped", GameObject.Find("turtle").transform.position);
        }
        var camera = Camera.main.transform;
        // Pitch is the local x rotation of the camera's parent, the hinge that RotateCamera turns;
        // heading is the camera's world yaw.
        Console.WriteLine("camera: at {0}, pitch {1:F0}, heading {2:F0}", camera.position, camera.parent.localRotation.eulerAngles.x, camera.rotation.eulerAngles.y);
        var background = GameObject.Find("background").transform;
        if (background.childCount > 0)
        {
            // Each background child counts as one sprite. The position printed is that of the
            // first child's own first child, and the turn is the first child's local rotation.
            var first = background.GetChild(0).GetChild(0);
            Console.WriteLine("background: {0} sprites, the first at {1} turned {2}", background.childCount, first.position, first.parent.localRotation.eulerAngles);
        }

        var player = Game.player;
        var arrow = player.GetComponentInChildren<PointAtTarget>();
        Console.WriteLine("player world: at {0}, heading {1:F0}, {2} tiles{3}{4}", player.transform.position, player.transform.rotation.eulerAngles.y,
            player.tiles.Length, player.GetComponent<Gravity>().UIring.activeSelf ? ", ring shown" : "",
            arrow.mr.enabled ? ", arrow points at " + arrow.transform.rotation * Vector3.forward : "");
        foreach (var coords in player.tileCoords.OrderBy(c => c.r).ThenBy(c => c.q))
        {
            var tile = player.grid.grid[coords];
            var life = tile.lifeObj.GetComponent<LifeView>();
            // Units are active children of the life view other than huts and cities, told apart by
            // name prefix; clones keep that prefix because they only gain "(Clone)" at the end.
            int units = life.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && !t.name.StartsWith("hut") && !t.name.StartsWith("city"));
            var infrastructure = life.transform.Cast<Transform>().FirstOrDefault(t => t.name.StartsWith("hut") || t.name.StartsWith("city"));
            Console.WriteLine("  tile {0}: {1}, {2}, humidity {3}, height {4:F2}, life {5:F2} {6} ({7} units shown{8}), {9}{10}{11}, water at {12:F2}",
                coords, tile.name, Tile.TempToString(tile.temperature), tile.humidity, tile.height, tile.abundance, tile.intelligence,
                units, infrastructure != null ? ", " + infrastructure.name : "", tile.infrastructure,
                tile.GetComponentInChildren<IceCover>().mr.enabled ? ", ice" : "", tile.toxic ? ", toxic" : "",
                tile.GetComponentInChildren<WaterLevel>().transform.localPosition.y);
        }
        // Null entries are skipped. A body is listed when it is within 15 units of the player or
        // is held in the player's suns or gods.
        foreach (var body in Game.stars.Concat(Game.gods).Where(b => b != null))
        {
            var sun = body.GetComponent<Sun>();
            bool near = Vector3.Distance(body.transform.position, player.transform.position) < 15;
            bool ours = player.suns.Contains(body) || player.gods.Contains(body);
            if (near || ours)
            {
                Console.WriteLine("{0} {1} at {2}{3}", ours ? "our" : "a", sun.orbiter, body.transform.position, sun.collider.enabled ? ", can be taken" : "");
            }
        }
        // Maps each collider within 15 units up to its Tile and then to that tile's world. The
        // player's own world and duplicates are left out, and the rest is listed nearest first.
        var worlds = Physics.OverlapSphere(player.transform.position, 15).Select(c => c.GetComponentInParent<Tile>())
            .Where(t => t != null && t.world != player).Select(t => t.world).Distinct();
        foreach (var world in worlds.OrderBy(w => Vector3.Distance(w.transform.position, player.transform.position)))
        {
            // Only Scene's special prefabs carry CustomWorldInit, so a clone named "heat
            // totem(Clone)" prints as "heat totem", and all other worlds print as "world".
            var kind = world.GetComponent<CustomWorldInit>() != null ? world.name.Replace("(Clone)", "") : "world";
            Console.WriteLine("a {0} at {1}, {2} tiles{3}", kind, world.transform.position, world.tiles.Length,
                world.tiles.Any(t => t.abundance > 0) ? ", with life" : "");
        }
    }
}
