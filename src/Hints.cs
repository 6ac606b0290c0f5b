/*
 * Drives the tutorial text, the guide arrow and the stage changes of play. Update checks a chain
 * of one-shot stages each frame and records shown stages as bits in displayedFlags. Most stages
 * require earlier bits and a quiet gap since lastMessageTime, which UpdateText sets. Errors arrive
 * through ShowError and through the static failed-connection event of MouseDragAndAttach, and
 * DisplayError coroutines show and clear them. Reaching the last stage starts Finale, which ends
 * with the end screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Hints : MonoBehaviour
{
    private PointAtTarget _arrow;
    /// <summary>
    /// Found lazily among the player's children on first use, so Game.player must exist by then.
    /// </summary>
    public PointAtTarget arrow {
        get {
            if (_arrow == null) {
                _arrow = Game.player.GetComponentInChildren<PointAtTarget>();
            }
            return _arrow;
        }
    }
    public PointAtTarget.Target target {
        get { return arrow.target; }
        set { arrow.target = value; }
    }

    public Text textField;
    public Text errorField;
    public int maxErrors;
    public float errorDisplayTime;
    public Color activeColor;
    public GameObject endscreen;
    public AudioSource audioSource;

    private int errorCount;
    private float lastErrorTime;

    private int displayedFlags;
    private float lastMessageTime;

    private void Start()
    {
        textField.color = activeColor;
        // The event is static, so OnDestroy must remove the handler or the event would keep
        // calling a destroyed component.
        MouseDragAndAttach.OnFailedConnect += OnFailedWorldConnection;
    }

    private void OnDestroy()
    {
        MouseDragAndAttach.OnFailedConnect -= OnFailedWorldConnection;
    }

    private void OnFailedWorldConnection(MouseDragAndAttach.ConnectionFailedReason reason) {
        if (reason == MouseDragAndAttach.ConnectionFailedReason.distance) {
            StartCoroutine(DisplayError("A world prospers only in unity. Bring the new closer."));
        }
        if (reason == MouseDragAndAttach.ConnectionFailedReason.overlap) {
            StartCoroutine(DisplayError("Life needs space to thrive. Overlapping worlds will not connect."));
        }
    }
   
    public void ShowError(string error) {
        StartCoroutine(DisplayError(error));
    }

    private IEnumerator DisplayError(string error) {
        // Fades out and appends the error as a new line. Once errorCount exceeds maxErrors, the
        // text up to and including its first line break is cut. errorCount is never lowered, so
        // after that point every new error trims.
        errorField.CrossFadeAlpha(0, 0.1f, true);
        errorField.text += "\n" + error;
        if (++errorCount > maxErrors) {
            int firstlinefeed = errorField.text.IndexOf('\n');
            errorField.text = errorField.text.Substring(firstlinefeed + 1);
        }
        errorField.CrossFadeAlpha(1, 0.1f, true);
        // Real time is used, so showing and clearing still run when the time scale changes.
        lastErrorTime = Time.realtimeSinceStartup;
        yield return new WaitForSecondsRealtime(errorDisplayTime);
        // Only the coroutine of the latest error clears the field; older ones find lastErrorTime
        // moved on and do nothing.
        if (Time.realtimeSinceStartup - lastErrorTime > errorDisplayTime) {
            errorField.CrossFadeAlpha(0, 0.1f, true);
            errorField.text = string.Empty;
        }
    }

    private IEnumerator UpdateText(string newText) {
        // Set when the fade starts, so the gaps measured in Update count from the start of the
        // previous message. The 0.5 s wait lets the 0.4 s fade-out finish before the text is
        // swapped.
        lastMessageTime = Time.time;
        textField.CrossFadeAlpha(0, 0.4f, true);
        yield return new WaitForSeconds(0.5f);
        textField.text = newText;
        textField.CrossFadeAlpha(1, 0.4f, true);
    }

    void Update()
    {
        // Each stage tests its bit with a hex mask and sets it with a shift (0x4 is 1 << 2), so it
        // runs only once. This first stage fires 10 s after load while the player still has a
        // single tile, and it points the arrow at loose ground.
        if ((displayedFlags & 0x1) == 0 && 
            Time.timeSinceLevelLoad > 10 && 
            Game.player.tiles.Length == 1) {
            displayedFlags |= 1 << 0;
            StartCoroutine(UpdateText("You are World.\nAttract ground."));
            target = PointAtTarget.Target.tile;
        }

        // Needs stage 0x1 and 15 s with still only one tile, then adds the control hint.
        if ((displayedFlags & 0x4) == 0 && 
            (displayedFlags & 0x1) != 0 &&
            Time.timeSinceLevelLoad > 15 && 
            Game.player.tiles.Length == 1) {
            displayedFlags |= 1 << 2;
            StartCoroutine(UpdateText("You are World. Move with WASD.\nAttract ground. Click and drag.\n"));
        }
        
        // Fires as soon as the player has a second tile, whatever earlier stages did, and clears
        // the arrow.
        if ((displayedFlags & 0x2) == 0 
            && Game.player.tiles.Length > 1) {
            displayedFlags |= 1 << 1;
            StartCoroutine(UpdateText("Life requires care.\nGather heat and water."));
            target = PointAtTarget.Target.none;
        }
        
        if ((displayedFlags & 0x8) == 0 
            && (displayedFlags & 0x2) != 0 ) {
            // Waits 30 s after the last message, or goes at once if life was already acquired
            // (0x40).
            if (Time.time - lastMessageTime > 30 || (displayedFlags & 0x40) != 0) {
                displayedFlags |= 1 << 3;
                StartCoroutine(UpdateText("Worlds cool. Keep a totem of heat around.\nWater flows downhill."));
            }
        }
        
        // Runs 30 s after the cooling hint; its bit is one condition of the sun stage.
        if ((displayedFlags & 0x10) == 0 && 
            (displayedFlags & 0x8) != 0 && 
            Time.time - lastMessageTime > 30
        ) {
            displayedFlags |= 1 << 4;
            StartCoroutine(UpdateText("Temperatures between -10 and 50 are ideal.\nAvoid oceans and arid deserts."));
        }
        
        if ((displayedFlags & 0x20) == 0) {
            // Not gated on earlier stages: three tiles for which FavorableForLife holds are enough
            // to reveal life and point the arrow at it.
            if (Game.player.tiles.Where(t => t.FavorableForLife()).Count() >= 3) {
                displayedFlags |= 1 << 5;
                StartCoroutine(UpdateText("You are ready.\nAcquire Life."));
                target = PointAtTarget.Target.life;
                HideLife.unhide = true;
            }
        }
        
        if ((displayedFlags & 0x40) == 0 
            && (displayedFlags & 0x20) != 0
        ) {
            // life has been acquired once
            if (Game.player.tiles.Where(t => t.abundance > 0).Any() && target == PointAtTarget.Target.life) {
                // This stage only clears the arrow and shows no message, so lastMessageTime stays
                // unchanged.
                displayedFlags |= 1 << 6;
                target = PointAtTarget.Target.none;
            }
        }

        // Needs both life (0x40) and the temperature hint (0x10) plus 10 s of quiet, and then
        // makes the sun obtainable.
        if (
            (displayedFlags & 0x80) == 0 && 
            (displayedFlags & 0x40) != 0 && 
            (displayedFlags & 0x10) != 0 && 
            Time.time - lastMessageTime > 10
        ) {
            displayedFlags |= 1 << 7;
            StartCoroutine(UpdateText("You are living.\nGet sun."));
            Sun.gettable = Sun.Orbiter.sun;
            target = PointAtTarget.Target.star; 
        }

        if ((displayedFlags & 0x100) == 0
            && (displayedFlags & 0x80) != 0 
            && Game.player.suns.Count() > 0
        ) {
            // Owning any sun opens the second zone: allowedIntelligence rises by one, the old
            // border is hidden, Game.zone becomes zones[1], and the object named turtle, if found,
            // is scaled to 3.
            Game.player.allowedIntelligence += 1;
            displayedFlags |= 1 << 8;
            target = PointAtTarget.Target.none;
            Game.zone.border.SetActive(false);
            Game.zone = Game.instance.zones[1];
            var turtle = GameObject.Find("turtle");
            if (turtle != null) {
                turtle.transform.localScale = new Vector3(3, 3, 3);
            }
            StartCoroutine(UpdateText("You are stronger.\nTravel further. Grow larger."));
        }

        if ((displayedFlags & 0x200) == 0
            && (displayedFlags & 0x100) != 0 
            && Time.time - lastMessageTime > 10
        ) {
            // has a tile evolved?
            if (Game.player.tiles.Where(t => t.intelligence >= Tile.Intelligence.Feral).Count() > 3) {
                // More than three tiles at Feral or above are needed, so at least four.
                displayedFlags |= 1 << 9;
                StartCoroutine(UpdateText("You are thriving.\nGet god."));
                Sun.gettable = Sun.Orbiter.god;
                target = PointAtTarget.Target.god; 
            }
        }

        // Not gated on earlier bits: owning any god sets the intelligence cap to Primitive.
        if ((displayedFlags & 0x400) == 0 && 
            Game.player.gods.Any()
        ) {
            target = PointAtTarget.Target.none;
            displayedFlags |= 1 << 10;
            StartCoroutine(UpdateText("Uplift your life.\nGrow in prosperity."));
            Game.player.allowedIntelligence = Tile.Intelligence.Primitive;
        }

        if ((displayedFlags & 0x1000) == 0 &&
            (displayedFlags & 0x400) != 0
        ) {
            // Needs a tile at Primitive or above and 10 s of quiet, then moves play to zones[2]
            // and scales turtle to 4.
            if (Game.player.tiles.Any(t => t.intelligence >= Tile.Intelligence.Primitive)
                && Time.time - lastMessageTime > 10
            ) {
                displayedFlags |= 1 << 12;
                // As in the sun stage, the old zone's border is hidden before switching.
                Game.zone.border.SetActive(false);
                Game.zone = Game.instance.zones[2];
                var turtle = GameObject.Find("turtle");
                if (turtle != null) {
                    turtle.transform.localScale = new Vector3(4,4,4);
                }
                StartCoroutine(UpdateText("Grow in prosperity.\nReach further.\nProceed to greatness."));
            }
        }

        // Follows 10 s after the third zone opens and raises the cap to Advanced.
        if ((displayedFlags & 0x2000) == 0 && 
            (displayedFlags & 0x1000) != 0 &&
            Time.time - lastMessageTime > 10
        ) {
            displayedFlags |= 1 << 13;
            StartCoroutine(UpdateText("Advance.\nProgress."));
            Game.player.allowedIntelligence = Tile.Intelligence.Advanced;
        }

        // CITIES
        if ((displayedFlags & 0x4000) == 0) {
            // Ends the game when more than 24 tiles are Advanced.
            if (Game.player.tiles.Where(t => t.intelligence >= Tile.Intelligence.Advanced).Count() > 24) {
                // The bit is set before Finale starts, so the coroutine is started only once.
                displayedFlags |= 1 << 14;
                StartCoroutine(Finale());
            }
        }
    }

    /// <summary>
    /// Steps through five messages 10 real seconds apart, then polls for Space once per frame, and
    /// only then shows the end screen and stops the music. The UpdateText calls it starts still
    /// wait in scaled time.
    /// </summary>
    private IEnumerator Finale() {
        StartCoroutine(UpdateText("You have grown far."));
        yield return new WaitForSecondsRealtime(10);
        StartCoroutine(UpdateText("You have grown.\nYou are great."));
        yield return new WaitForSecondsRealtime(10);
        StartCoroutine(UpdateText("You are great.\nYou need not god."));
        yield return new WaitForSecondsRealtime(10);
        StartCoroutine(UpdateText("You have no need for a god.\nDestroy it."));
        yield return new WaitForSecondsRealtime(10);
        StartCoroutine(UpdateText("Destroy it.\nPress Space."));
        while (!Input.GetKey("space")) {
            yield return new WaitForEndOfFrame();
        }
        endscreen.SetActive(true);
        audioSource.Stop();
    }
}
